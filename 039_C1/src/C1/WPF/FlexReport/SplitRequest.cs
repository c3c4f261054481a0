/*
 * Describes one split attempt. Length is the room available along the split axis and Position is
 * passed down to child splits. Source is the break point the request came from, or null when the
 * split position may be chosen freely.
 */
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
  internal struct SplitRequest
  {
    public double Length;
    public double Position;
    public BreakPoint Source;

    public SplitRequest(BreakPoint source, double position)
    {
      Source = source;
      Length = Source.Position;
      Position = position;
    }

    public SplitRequest(double length, double position)
    {
      Length = length;
      Source = null;
      Position = position;
    }
  }
}
