/*
 * Process-wide counter: Next and GetTicks increment it atomically and return the new value, while
 * Current and CurrentTicks read it without advancing it.
 */
using System.Threading;

internal class Clock
{
    private static long _current;

    internal static long Current
    {
        get { return _current; }
    }

    internal static long CurrentTicks
    {
        get { return Current; }
    }

    internal static long GetTicks()
    {
        return Next();
    }

    internal static long Next()
    {
        return Interlocked.Increment(ref _current);
    }
}
