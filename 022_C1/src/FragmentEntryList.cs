/*
 * Turns each entry's offset into a position along one axis and binary-searches those positions. A
 * Compute method must run before FindIndex, and the list must then be in ascending Position order
 * for the search to work.
 */
using C1.C1Preview;
using static C1.C1Preview.Utils;
using System;
using System.Collections.Generic;

internal class FragmentEntryList : List<FragmentEntry>
{
    public void ComputeVerticalPositions()
    {
        foreach (FragmentEntry fl in this)
        {
            RenderFragment rf = fl.Fragment;
            // Walks up the parents. For example, Offset 2, own location 10, Bounds.Top 5 and a
            // parent at location 100 with no parent of its own gives 2+10+5+100 = 117.
            fl.Position = fl.Offset + rf.GeneratedLocationVertical;
            while (rf.Parent != null)
            {
                fl.Position += rf.Bounds.Top;
                rf = rf.Parent;
                fl.Position += rf.GeneratedLocationVertical;
            }
        }
    }

    public void ComputeHorizontalPositions()
    {
        foreach (FragmentEntry fl in this)
        {
            RenderFragment rf = fl.Fragment;
            // Uses Bounds.Left in place of Bounds.Top and overwrites the same Position, so only
            // one axis is held at a time.
            fl.Position = fl.Offset + rf.GeneratedLocationHorizontal;
            while (rf.Parent != null)
            {
                fl.Position += rf.Bounds.Left;
                rf = rf.Parent;
                fl.Position += rf.GeneratedLocationHorizontal;
            }
        }
    }

    /// <summary>
    /// Matches use fc.EQ, so a difference within its tolerance counts as found. On a miss, index is
    /// the insertion point: with positions 10, 20, 30 and a search for 25, l ends at 2. An empty
    /// list gives index 0 and false.
    /// </summary>
    public bool FindIndex(FC fc, double position, out int index)
    {
        if (this.Count == 0)
        {
            index = 0;
            return false;
        }

        int l = 0; int r = this.Count - 1;
        do
        {
            index = (r - l) / 2 + l;

            if (fc.EQ(this[index].Position, position))
                return true;

            if (Math.Sign(this[index].Position - position) < 0)
            {
                l = index + 1;
            }
            else
            {
                r = index - 1;
            }
        } while (l <= r);
        index = l;
        return false;
    }

    public FragmentEntryList Clone()
    {
        FragmentEntryList ret = new FragmentEntryList();
        foreach (FragmentEntry fl in this)
        {
            // Each entry is cloned, so the new list holds new FragmentEntry objects.
            ret.Add(fl.Clone());
        }
        return ret;
    }
}
