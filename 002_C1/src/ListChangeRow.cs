/*
 * Extends a change record with the SourceInfo of the listener it came from; FromSnapshot builds
 * one from a cache entry's row, kind, ordinal, value and source.
 */
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Metadata;

internal class ListChangeRow<T> : ChangeRecord<T>
{
	public readonly SourceInfo Metadata;

	public ListChangeRow(Row<T> row, ChangeKind type, int ordinal, object value, SourceInfo listener)
		: base(row, type, ordinal, value)
	{
		Metadata = listener;
	}

	public static ListChangeRow<T> FromSnapshot(CacheEntry<T> entry)
	{
		return new ListChangeRow<T>(entry.Store, entry.Kind, entry.Ordinal, entry.Value, entry.Source);
	}
}
