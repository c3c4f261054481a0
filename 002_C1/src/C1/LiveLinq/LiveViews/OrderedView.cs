using System;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews
{
	/// <summary>
	/// A live view sorted by one or more keys; ThenBy and ThenByDescending add keys that order
	/// the items with equal earlier keys.
	/// </summary>
	/// <typeparam name="T">The type of the items.</typeparam>
	public class OrderedView<T> : View<T>
	{
		internal OrderedView(ViewImpl<T> root)
			: base(root)
		{
		}

		public OrderedView<T> ThenBy<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return CreateThenBy(keySelector, true);
		}

		public OrderedView<T> ThenByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return CreateThenBy(keySelector, false);
		}

		/// <summary>
		/// A sorted view over the same source with the keys of this view and the new key.
		/// </summary>
		private OrderedView<T> CreateThenBy<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
		{
			Argument.NotNull(keySelector, "keySelector");
			var sorted = (SortedViewImpl<T>)RootOp;
			var keys = sorted.KeyComponents.Concat(new IKeyComparer<T>[] { new OrderKey2<T, TKey>(keySelector.ToFunc(), ascending) });
			return new SortedViewImpl<T>(sorted.Arguments, keys).Wrapper;
		}
	}
}
