using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq
{
	internal abstract partial class GroupingView<TSource, TKey, TElement>
	{
		/// <summary>
		/// The same grouping over another source, by the given key (or this view's key when none
		/// is given).
		/// </summary>
		IKeyedNode IKeyedNode.Clone(IOperatorNode source, IEnumerable<IKeyComponent> keys, LambdaExpression selector)
		{
			var key = keys == null ? null : keys.FirstOrDefault();
			var keySelector = key == null ? this.keySelector : new Function<TSource, TKey>(key.KeySelector);
			return Clone(Arguments.Clone((ViewImpl<TSource>)source), keySelector);
		}
	}
}
