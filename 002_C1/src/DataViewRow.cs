/*
 * A row made by a data view that acts as its own parent. Pinning and unpinning also call the
 * owning view's source updater after the base bookkeeping.
 */
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Relation;

internal sealed class DataViewRow<T> : Row<T>
{
  internal DataViewRow(T item, ViewImpl<T> owner)
    : base(item, owner)
  {
  }

  internal override ViewRow ParentRow()
  {
    return this;
  }

  private BaseDataView<T>.SourceUpdater Updater
  {
		get { return ((BaseDataView<T>)_view).Updater; }
  }

	internal override void Pin()
	{
		base.Pin();
		Updater.TryPin(this);
	}

	internal override void Unpin()
	{
		base.Unpin();
		Updater.TryUnpin(this);
	}
}
