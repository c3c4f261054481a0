using System;

namespace C1.Data.DataSource.Loaders
{
    /// <summary>
    /// Arguments of ClientViewSource.ItemsReleasing: handlers mark the rows they still show, and
    /// rows past the marked ranges are released.
    /// </summary>
    public class ItemsReleasingEventArgs : EventArgs
    {
        internal ItemsReleasingEventArgs()
        {
        }

        /// <summary>
        /// The end (exclusive) of the furthest range marked in use, 0 when none is.
        /// </summary>
        internal int InUseEnd { get; private set; }

        public void MarkRangeAsInUse(int first, int count)
        {
            InUseEnd = Math.Max(InUseEnd, first + count);
        }
    }
}
