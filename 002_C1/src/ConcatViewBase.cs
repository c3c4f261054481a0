/*
 * Concatenation: both the query and the expected values enumerate the first input's items followed
 * by the second's. The count is the sum of the input counts, so inputs with 3 and 4 rows give 7.
 */
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.TypeExtensions;

internal abstract class ConcatViewBase<T> : BinaryViewBase<T>
{
	protected ConcatViewBase(ViewState2<T, T> args)
		:
		base(args)
	{
	}

	public override OperatorType OpType
	{
		get { return OperatorType.Concat; }
	}

	protected override IEnumerable<T> CreateQuery()
	{
		return FirstArg.View.AsItems().Concat(SecondArg.View.AsItems());
	}

	internal override IEnumerable<T> ExpectedValues
	{
		get { return FirstArg.View.AsItems().Concat(SecondArg.View.AsItems()); }
	}

	protected override int GetCount()
	{
		return FirstArg.View.Count + SecondArg.View.Count;
	}
}
