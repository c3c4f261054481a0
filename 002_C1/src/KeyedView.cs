/*
 * Keeps one group-join row for each outer (left) row, in a dictionary keyed by that row, and
 * enumerates its rows from the dictionary. ApplyDeltas takes change batches from both sides in a
 * fixed order: left removals, then right removals, then left Added or Changed entries as updates,
 * then right Added or Changed entries, and last the entries of kind None on each side, which are
 * inserted as new rows or items. The two Clone overloads build a new KeyedView either from the
 * same group transformation's columns or from a new transformation built from a lambda over the
 * same operands.
 */
using C1.LiveLinq.Expressions;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.LiveViews;

internal sealed class KeyedView<TLeft, TRight, TKey, TResult> : GroupJoinView<TLeft, TRight, TKey, TResult>
{
	private Dictionary<Row<TLeft>, GroupJoinRow> mRows;

	protected override ICollection<GroupJoinRow> Rows { get { return mRows.Values; } }
	public override Visibility Type { get { return Visibility.Shown; } }

	public KeyedView( ViewSources<TLeft, TRight, TKey> sources, GroupJoinTransformation join )
		: base( sources, join )
	{
	}

	protected override void Initialize()
	{
		// A fresh dictionary replaces any earlier one before base initialization runs, so rows
		// added during it start from an empty map.
		mRows = new Dictionary<Row<TLeft>, GroupJoinRow>();
		base.Initialize();
	}

	protected override BinaryViewImpl<TLeft, TRight, TResult> Clone( ViewSources<TLeft, TRight, TKey> sources )
	{
		return new KeyedView<TLeft, TRight, TKey, TResult>( sources, GroupTransform.GetColumns() );
	}

	internal override ViewImpl<T2> Clone<T2>( LambdaExpression newTransformationExpression )
	{
		// The new lambda becomes the result function, while the existing left and right operands
		// are kept.
		var transformation = new GroupJoinView<TLeft, TRight, TKey, T2>.GroupJoinTransformation( new BinaryFunction<TLeft, GroupView<TKey, TRight>, T2>( newTransformationExpression ), GroupTransform.leftOperand, GroupTransform.rightOperand );
		return new KeyedView<TLeft, TRight, TKey, T2>( Options.Duplicate(), transformation );
	}

	protected override IEnumerator<Row<TResult>> GetEnumeratorCore()
	{
		foreach( var r in mRows.Values )
			yield return r;
	}

	private GroupJoinRow GetRow( Row<TLeft> row )
	{
		GroupJoinRow result;
		// The outer row must already have an entry, or a RowNotFound error is thrown.
		if( !mRows.TryGetValue( row, out result ) )
			throw ErrorFactory.RowNotFound( row );
		return result;
	}

	private void AddRow( Row<TLeft> item )
	{
		var row = CreateRow( item );
		// Dictionary.Add throws if this outer row is already mapped.
		mRows.Add( item, row );
		IndexRow( row );
		OnChanged( row, ChangeKind.None );
	}

	private void UpdateRow( Row<TLeft> item, bool isChanged, int index )
	{
		ReplaceRow( GetRow( item ), index, isChanged );
	}

	private void RemoveRow( Row<TLeft> row, PendingUpdate pending )
	{
		var data = GetRow( row );
		// When the outer source tracks deleted state and a pending update exists, the row is first
		// replaced at index -1, marked changed only when the pending update is not primary.
		if( OuterView.CachedData.IsDeletedStateAvailable && pending != null )
			ReplaceRow( data, -1, !pending.IsPrimary );

		// The entry leaves the dictionary before the base removal and the Removed notification.
		mRows.Remove( row );
		RemoveRow( data );
		OnChanged( data, ChangeKind.Removed );
	}

	protected override void ApplyDeltas( ChangeTracker<TLeft> leftChanges, ChangeTracker<TRight> rightChanges )
	{
		if( leftChanges != null )
		{
			foreach( var rowTuple in leftChanges )
			{
				// Removals on both sides run before any update or insertion in the batch.
				if( rowTuple.Value.ChangeType == ChangeKind.Removed )
					RemoveRow( rowTuple.Key, rowTuple.Value.Pending );
			}
		}

		if( rightChanges != null )
		{
			foreach( var rowTuple in rightChanges )
			{
				if( rowTuple.Value.ChangeType == ChangeKind.Removed )
					RemoveItem( rowTuple.Key, (TRight)rowTuple.Value.Value );
			}
		}

		if( leftChanges != null )
		{
			foreach( var tuple in leftChanges )
			{
				// Added entries are updated unchanged and Changed entries as changed, both at
				// index -1. GetRow throws unless the outer row is already in the dictionary.
				if( tuple.Value.ChangeType == ChangeKind.Added )
					UpdateRow( tuple.Key, false, -1 );
				else if( tuple.Value.ChangeType == ChangeKind.Changed )
					UpdateRow( tuple.Key, true, -1 );
			}
		}

		if( rightChanges != null )
		{
			foreach( var tuple in rightChanges )
			{
				var tupleValue = tuple.Value;
				var key = tuple.Key;
				if( tupleValue.ChangeType == ChangeKind.Added )
					ReplaceItem( key, true, false, key.Item );
				else if( tupleValue.ChangeType == ChangeKind.Changed )
					ReplaceItem( key, true, true, tupleValue.TypedValue );
			}
		}

		if( leftChanges != null )
		{
			foreach( var rowTuple in leftChanges )
			{
				// Entries of kind None are the ones added as new rows, after all removals and
				// updates.
				if( rowTuple.Value.ChangeType == ChangeKind.None )
					AddRow( rowTuple.Key );
			}
		}
		if( rightChanges != null )
		{
			foreach( var rowTuple in rightChanges )
			{
				if( rowTuple.Value.ChangeType == ChangeKind.None )
					InsertItem( rowTuple.Key, true );
			}
		}
	}

	protected override void OnRowCreated( GroupJoinRow newRow )
	{
		// Rows are keyed by their ParentItem, the same outer row that GetRow looks up.
		mRows.Add( newRow.ParentItem, newRow );
	}

	protected override void ClearRows()
	{
		mRows.Clear();
	}
}
