/// <summary>
/// Carries a join's outer and inner key views and its update flag. FromOptions and ToOptions
/// convert to and from ViewState2, with FromOptions casting both arguments. Duplicate clones both
/// key views.
/// </summary>
internal struct ViewSources<X, I, K>
{
	internal ViewSources<X, I, K> Duplicate()
	{
		return new ViewSources<X, I, K>
		{
			OuterView = OuterView.CloneView(),
			InnerView = InnerView.CloneView(),
			IsUpdating = IsUpdating
		};
	}

	internal static ViewSources<X, I, K> FromOptions(ViewState2<X, I> options)
	{
		return new ViewSources<X, I, K>
		{
			OuterView = (FunctionView2<X, K>)options.firstArg,
			InnerView = (FunctionView2<I, K>)options.secondArg,
			IsUpdating = options.isUpdateTarget
		};
	}

	internal ViewState2<X, I> ToOptions()
	{
		return new ViewState2<X, I>
		{
			firstArg = OuterView,
			secondArg = InnerView,
			isUpdateTarget = IsUpdating
		};
	}

	internal FunctionView2<X, K> OuterView;
	internal FunctionView2<I, K> InnerView;
	internal bool IsUpdating;
}
