/*
 * Union base: the expected values are the LINQ Union of both inputs' items, which drops duplicates
 * and keeps the order in which values first occur. CreateQuery always throws
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;
using C1.LiveLinq.TypeExtensions;

internal abstract class UnionViewBase<T> : BinaryViewBase<T>
{
	protected UnionViewBase(ViewState2<T, T> args)
		: base(args.Detach())
	{
	}

	public override OperatorType OpType
	{
		get { return OperatorType.Union; }
	}

	protected override IEnumerable<T> CreateQuery()
	{
		throw new NotSupportedException();
	}

	internal override IEnumerable<T> ExpectedValues
	{
		get { return FirstArg.View.AsItems().Union(SecondArg.View.AsItems()); }
	}
}
