/*
 * An unordered, visible data view over a source. Its clone shares the same source and differs only
 * in whether it is an update target.
 */
namespace C1.LiveLinq.LiveViews.Relation
{
	internal sealed class BaseDataSetView<T> : BaseDataView<T>
	{
		public BaseDataSetView(IObservableSource<T> source, bool isUpdateTarget)
	    : base(source, null, isUpdateTarget)
	  {
	  }

	  public override Visibility Type
	  {
	    get { return Visibility.Shown; }
	  }

	  internal override ViewImpl<T> Clone(bool isUpdateTarget)
	  {
	    return new BaseDataSetView<T>(_source, isUpdateTarget);
	  }
	}
}
