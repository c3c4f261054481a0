/*
 * Merges overlapping or touching ranges of a list in place, folding each run of later entries into
 * the earliest one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

#nullable disable
internal struct CodeRange
{
  public int Start;
  public int End;

  internal CodeRange(int start, int end)
  {
    this.Start = start;
    this.End = end;
  }

  internal static void MergeRanges(List<CodeRange> ranges)
  {
    for (int index = 0; index < ranges.Count; ++index)
    {
      CodeRange current = ranges[index];
      bool merged = false;
      for (int nextIndex = index + 1; nextIndex < ranges.Count; )
      {
        CodeRange next = ranges[nextIndex];
        // Touching counts: [1,3] then [4,6] gives 4 <= 3 + 1, so they become [1,6]; the first gap
        // ends the run.
        if (current.End + 1 >= next.Start)
        {
          current.End = Math.Max(next.End, current.End);
          ranges.RemoveAt(nextIndex);
          merged = true;
        }
        else
          break;
      }
      if (merged)
        ranges[index] = current;
    }
  }
}
