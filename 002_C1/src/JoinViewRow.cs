/*
 * Row of a two-input view that keeps the source row from each input next to its computed value.
 * Each assignment of a source row runs inside a SnapshotParentRows scope. SelectSourceRow maps the
 * owning view's Side to the input row that receives edits.
 */
using System;
using System.Linq;
using C1.LiveLinq.LiveViews;

internal class JoinViewRow<TFirst, TSecond, TResult> : Row<TResult>
{
	private Row<TFirst> first;
	private Row<TSecond> second;

	public Row<TFirst> First
	{
		get { return first; }
		set
		{
			using (SnapshotParentRows())
			{
				first = value;
			}
		}
	}

	public Row<TSecond> Second
	{
		get { return second; }
		set
		{
			using (SnapshotParentRows())
			{
				second = value;
			}
		}
	}

	internal sealed override object FirstValue
	{
		get { return First.ValueInternal; }
	}

	internal sealed override object SecondValue
	{
		get { return Second.ValueInternal; }
	}

	internal override bool IsEquivalentTo(ViewRow row)
	{
		if (base.IsEquivalentTo(row))
		{
			return true;
		}
		JoinViewRow<TFirst, TSecond, TResult> other = row as JoinViewRow<TFirst, TSecond, TResult>;
		// Rows count as equivalent only when they share both source rows.
		return other != null && First.IsEquivalentTo(other.First) && Second.IsEquivalentTo(other.Second);
	}

	/// <summary>
	/// Assigns through the properties so that construction uses the same SnapshotParentRows scope
	/// as later changes.
	/// </summary>
	internal JoinViewRow(Row<TFirst> first, Row<TSecond> second, TResult value, BinaryViewImpl<TFirst, TSecond, TResult> owner)
		: base(value, owner)
	{
		First = first;
		Second = second;
	}

	/// <summary>
	/// Returns the source row on the owning view's update side, or null when that view has none.
	/// </summary>
	internal override ViewRow SelectSourceRow()
	{
		switch ((_view as BinaryViewImpl<TFirst, TSecond, TResult>).Side)
		{
			case SortDirection2.Unsorted:
				return null;
			case SortDirection2.Ascending:
				return First;
			case SortDirection2.Descending:
				return Second;
			default:
				throw new ArgumentOutOfRangeException();
		}
	}
}
