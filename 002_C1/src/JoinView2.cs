/*
 * Joins the outer and inner views' cached rows on their key selectors, producing one JoinRow for
 * each matching pair through CreateRow. Each row stores the outer item's key and the result of the
 * join transformation's Combine on both items. The constructor links the transformation back to
 * this view. CreateQuery builds the matching join over plain items using the transformation's
 * columns. CreateNewItem offers a combined new item only when both sources can create one.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;

internal abstract class JoinView2<TLeft, TRight, TKey, TResult> : JoinViewBase<TLeft, TRight, TKey, TResult>
{
	public class JoinRow : JoinViewRow<TLeft, TRight, TResult>
	{
		/// <summary>
		/// True once the row's match has been counted in the join's entries.
		/// </summary>
		internal bool isAddedToStandAloneView;

		internal void SetMatchOnEntry()
		{
			isAddedToStandAloneView = true;
		}

		internal TResult Output;
		public readonly TKey Key;

		internal JoinRow( Row<TLeft> left, Row<TRight> right, TKey key, TResult result, JoinView2<TLeft, TRight, TKey, TResult> join )
			: base( left, right, result, join )
		{
			Key = key;
		}

		internal override void NotifyChanged()
		{
			base.NotifyChanged();
			// Owner is tested against JoinView, not this class, so only rows owned by a JoinView
			// whose RemoveEntry returns true raise a Removed change after the base notification.
			var joinView = Owner as JoinView<TLeft, TRight, TKey, TResult>;
			if( joinView != null && joinView.RemoveEntry( this ) )
				joinView.OnChanged( this, ChangeKind.Removed );
		}
	}

	protected readonly LiveQuery<TLeft, TRight, TResult> JoinTransformation;
	protected IEnumerable<JoinRow> JoinedRows;
	public override ViewBase<TResult> Transformation { get { return JoinTransformation; } }
	public override OperatorType OpType { get { return OperatorType.Join; } }

	protected JoinView2( ViewSources<TLeft, TRight, TKey> sources, LiveQuery<TLeft, TRight, TResult> join )
		: base( sources )
	{
		JoinTransformation = join;
		JoinTransformation.View = this;
	}


	protected override void Initialize()
	{
		// JoinedRows is assigned before base.Initialize runs.
		JoinedRows = OuterView.CachedData.Join( InnerView.CachedData, OuterView.KeySelector.AsDelegate(), InnerView.KeySelector.AsDelegate(), CreateRow );
		base.Initialize();
	}

	protected JoinRow CreateRow( Row<TLeft> left, Row<TRight> right )
	{
		// Only the outer item's key is stored, since the join pairs a left and right row only when
		// their keys match.
		return NewRow( left, right, OuterView.GetKey( left.Item ), JoinTransformation.Combine( left.Item, right.Item ) );
	}

	/// <summary>
	/// Virtual so a derived view can return its own JoinRow subtype.
	/// </summary>
	protected virtual JoinRow NewRow( Row<TLeft> left, Row<TRight> right, TKey key, TResult result )
	{
		return new JoinRow( left, right, key, result, this );
	}

	protected override IEnumerable<TResult> CreateQuery()
	{
		return OuterView.CachedData.AsItems().Join( InnerView.CachedData.AsItems(), OuterView.GetKeySelector(), InnerView.GetKeySelector(), JoinTransformation.GetColumns() );
	}

	public override Func<TResult> CreateNewItem
	{
		// Falls back to the base factory unless both sources expose a CreateNewItem delegate.
		get { return OuterView.CachedData.CreateNewItem == null || InnerView.CachedData.CreateNewItem == null ? base.CreateNewItem : CreateNewItemImpl; }
	}

	private TResult CreateNewItemImpl()
	{
		// Both factories are checked again at call time, and an InvalidOperationException is
		// thrown if either is missing.
		if( OuterView.CachedData.CreateNewItem == null || InnerView.CachedData.CreateNewItem == null )
			throw new InvalidOperationException( C1.EMCommon.ERR_CreateEmptyItemNotAvailable );
		return JoinTransformation.Combine( OuterView.CachedData.CreateNewItem(), InnerView.CachedData.CreateNewItem() );
	}
}
