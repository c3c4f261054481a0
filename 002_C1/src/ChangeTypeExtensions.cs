/*
 * Converts between ChangeKind and SourceChangeType, pairing None with Add, Removed with Remove and
 * Moved with Reset. Added and Changed both become Modify, and Modify comes back as Added, so
 * Changed does not survive a round trip. Also holds a generic swap helper.
 */
using System;
using C1.LiveLinq;
using C1.LiveLinq.Listeners;

internal static class ChangeTypeExtensions
{
	public static SourceChangeType ToSourceChangeType(this ChangeKind updateType)
	{
		switch (updateType)
		{
			case ChangeKind.None:
				return SourceChangeType.Add;
			case ChangeKind.Added:
			case ChangeKind.Changed:
				return SourceChangeType.Modify;
			case ChangeKind.Removed:
				return SourceChangeType.Remove;
			case ChangeKind.Moved:
				return SourceChangeType.Reset;
			default:
				throw new ArgumentOutOfRangeException("changeType");
		}
	}

	public static ChangeKind ToChangeType(this SourceChangeType changeType)
	{
		switch (changeType)
		{
			case SourceChangeType.Add:
				return ChangeKind.None;
			case SourceChangeType.Modify:
				return ChangeKind.Added;
			case SourceChangeType.Remove:
				return ChangeKind.Removed;
			case SourceChangeType.Reset:
				return ChangeKind.Moved;
			default:
				throw new ArgumentOutOfRangeException("changeType");
		}
	}

	public static void Swap<T>(ref T v1, ref T v2)
	{
		var temp = v1;
		v1 = v2;
		v2 = temp;
	}
}
