/*
 * An ordered, hidden data view whose rows sit in a MaterializedList, also held under its concrete
 * type for indexed access. Dropping the order yields an unordered BaseDataSetView on the same
 * source.
 */
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;

internal class OrderedDataView<TSource> : BaseDataView<TSource>
{
	private readonly ViewOrder _order;
	private readonly MaterializedList<TSource, Row<TSource>> _castedRows;

	internal OrderedDataView(IObservableSource<TSource> source, ViewOrder order, bool isUpdateTarget)
		: base(source, order, isUpdateTarget)
	{
		_castedRows = _rows as MaterializedList<TSource, Row<TSource>>;
		_order = order;
	}

	public override Visibility Type
	{
		get { return Visibility.Hidden; }
	}

	public override ViewOrder Order
	{
		get { return _order; }
	}

	internal override ViewImpl<TSource> DestroyOrder()
	{
		return new BaseDataSetView<TSource>(_source, IsUpdateTarget);
	}

	internal override ViewImpl<TSource> Clone(bool isUpdateTarget)
	{
		return new OrderedDataView<TSource>(_source, _order, isUpdateTarget);
	}

	/// <summary>
	/// The view is initialized first, then ordinals are enabled on its row list, then on the base.
	/// </summary>
	public override void EnableItemOrdinals()
	{
		EnsureInitialized();
		_rows.EnableItemOrdinals();
		base.EnableItemOrdinals();
	}

	public override bool SupportsItemOrdinals
	{
		get { return true; }
	}

	public override Row<TSource> this[int ordinal]
	{
		get { return _castedRows[ordinal]; }
	}
}
