/*
 * Wraps a source view with a key or transformation function and evaluates that function on items
 * or rows. Evaluation failures are rethrown as InvalidOperationException naming the item. The join
 * views reach these members under their own names, such as GetKey and KeySelector.
 */
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using System;

internal class FunctionView2<T, V> : ViewArgument<T>
{
	private ItemFunctionAdapter<T, V> _functionWrapper;

	public FunctionView2(ViewImpl<T> source, Function<T, V> function)
		: base(source.DestroyOrder())
	{
		Function = function;
	}

	public Function<T, V> Function { get; private set; }

	public Func<T, V> CreateDestroyOrder()
	{
		return Function.AsDelegate();
	}

	public ItemFunctionAdapter<T, V> FunctionWrapper
	{
		get
		{
			// The row-level adapter is built on first use and then reused.
			if (_functionWrapper == null)
			{
				_functionWrapper = new ItemFunctionAdapter<T, V>(Function);
			}
			return _functionWrapper;
		}
	}

	public V SetOwner(T item)
	{
		// A fresh delegate is taken from Function on each call. Any exception from the selector is
		// wrapped, with the original kept as the inner exception.
		Func<T, V> selector = CreateDestroyOrder();
		V result;
		try
		{
			result = selector(item);
		}
		catch (Exception ex)
		{
			throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.CannotEvaluateTransformationFunction, item), ex);
		}
		return result;
	}

	// The members under the names that the join views use: the source view, the key function
	// over rows and over items, and the key of an item.
	public ViewImpl<T> CachedData
	{
		get { return View2; }
	}

	public Function<Row<T>, V> KeySelector
	{
		get { return FunctionWrapper; }
	}

	public Func<T, V> GetKeySelector()
	{
		return CreateDestroyOrder();
	}

	public V GetKey(T item)
	{
		return SetOwner(item);
	}

	public V EvaluateWrapped(Row<T> row)
	{
		return SetOwner(row.Item);
	}

	public FunctionView2<T, V> CloneView()
	{
		return new FunctionView2<T, V>(View2, Function);
	}

	protected override ViewArgument<T> CreateClone(ViewImpl<T> source)
	{
		// A clone keeps the same Function but binds it to the given source view.
		return new FunctionView2<T, V>(source, Function);
	}

	public bool RequiresRefresh()
	{
		return LiveViewExtensions.EvaluateWith(Function, View2.ResultInfo);
	}
}
