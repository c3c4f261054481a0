/*
 * Keeps the rows of a source view that pass a predicate, reusing the source rows rather than
 * making new ones. Subclasses own the row storage and decide how additions, removals and edits of
 * inactive rows change membership. This base rebuilds the set from scratch, routes each logged
 * change to those handlers, and forwards changes to rows it already holds. It also answers the
 * optimizer's IWhereNode queries, exposing the predicate expression and cloning itself onto a new
 * source or predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Selection;
using C1.LiveLinq.Optimization.LogicalOperators;

internal abstract class FilterViewBase<T> : UnaryView<T, T>, IWhereNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
	private static readonly bool Trace = C1.LiveLinq.Trace.IsEnabledFor(typeof(FilterViewBase<>));

	protected readonly Function<T, bool> OriginalPredicate;

	protected readonly Function<T, bool> Predicate;

	protected abstract ICollection<Row<T>> Rows { get; }

	public override OperatorType OpType
	{
		get { return OperatorType.Selection; }
	}

	internal override bool ProducesNewRows
	{
		get { return false; }
	}

	protected FilterViewBase(UnaryViewArguments<T> args, Function<T, bool> predicate)
		: base(args)
	{
		Predicate = predicate;
		OriginalPredicate = predicate;
	}

	/// <summary>
	/// Wraps any predicate failure in InvalidOperationException whose message is built from the
	/// original predicate, keeping the thrown exception as the inner one.
	/// </summary>
	/// <summary>
	/// Whether the item passes the filter.
	/// </summary>
	protected bool Matches(T item)
	{
		return EvaluatePredicate(item);
	}

	/// <summary>
	/// The wrapped exception's message is formatted from OriginalPredicate, which the constructor
	/// sets to the same function as Predicate.
	/// </summary>
	protected bool EvaluatePredicate(T item)
	{
		try
		{
			return Predicate.Invoke(item);
		}
		catch (Exception ex)
		{
			throw new InvalidOperationException(EMCommon.z.InvariantFormat(OriginalPredicate),
				ex);
		}
	}

	protected override bool HasRowsOfCore(ViewImpl<T> view)
	{
		return Entries.Source.HasRowsOf(view);
	}

	protected sealed override int GetCount()
	{
		return Rows.Count;
	}

	protected sealed override UnaryView<T, T> Clone(UnaryViewArguments<T> args)
	{
		return Clone(args, Predicate);
	}

	protected override IEnumerable<T> CreateQuery()
	{
		return Entries.Source.AsItems().Where(Predicate.AsDelegate());
	}

	LambdaExpression IWhereNode.Predicate
	{
		get { return Predicate.Expression; }
	}

	/// <summary>
	/// If the predicate is the same expression instance as the current one, the existing Function
	/// is reused instead of being wrapped again.
	/// </summary>
	IWhereNode IWhereNode.Clone(IOperatorNode view, LambdaExpression predicate)
	{
		var newPredicate = ReferenceEquals(predicate, Predicate.Expression)
			? Predicate
			: new Function<T, bool>(predicate);
		var newArgs = Arguments.Clone((ViewImpl<T>)view);
		return Clone(newArgs, newPredicate);
	}

	ViewOrderMode IWhereNode.Order
	{
		get { return ViewOrderMode.FromViewOrder(Order); }
	}

	bool IWhereNode.IsOrdered
	{
		get { return false; }
	}

	/// <summary>
	/// Only a null order is accepted. An unordered filter returns itself. Any other filter becomes
	/// a SelectionSetView when visible or a PartialWhereOperator when hidden, built on cloned
	/// arguments and the same predicate.
	/// </summary>
	IWhereNode IWhereNode.WithOrder(ViewOrderMode order)
	{
		if (order != null) { throw new NotSupportedException(); }
		if (Order == ViewOrder.Unordered) { return this; }
		var args = Arguments.Clone();
		return Type != Visibility.Hidden ? new SelectionSetView<T>(args, Predicate) : new PartialWhereOperator<T>(args, Predicate, false);
	}

	/// <summary>
	/// IsFlagged is held false while Rows is cleared and refilled. The finally block sets it to
	/// true even if a predicate throws partway through.
	/// </summary>
	protected override void RebuildCore()
	{
		var flaggable = Rows as IFlaggable;
		if (flaggable != null)
		{
			flaggable.IsFlagged = false;
		}

		try
		{
			Rows.Clear();

			foreach (Row<T> entry in Entries.Source)
			{
				if (EvaluatePredicate(entry.Item))
				{
					Rows.Add(entry);
				}
			}
		}
		finally
		{
			if (flaggable != null)
			{
				flaggable.IsFlagged = true;
			}
		}
	}

	protected sealed override IEnumerator<Row<T>> GetEnumeratorCore()
	{
		return Rows.GetEnumerator();
	}

	/// <summary>
	/// A None change is treated as an addition. For Added and Changed, an inactive row goes to the
	/// subclass, which settles membership; an active row is passed on only if this view holds it.
	/// Removed passes the old item and the ordinal. Any other kind is ignored.
	/// </summary>
	private void Process(ChangeRecord<T> change)
	{
		Row<T> row = change.Source;

		switch (change.ChangeType)
		{
			case ChangeKind.None:
				ProcessAddition(row, change.Ordinal);
				break;
			case ChangeKind.Added:
			case ChangeKind.Changed:
				if (!change.Source.IsActive)
				{
					ProcessEdit(change);
					break;
				}

				if (Contains(change.Source))
				{
					NormalizeIndex(ref change);
					OnChanged(change);
				}
				break;
			case ChangeKind.Removed:
				ProcessRemove(row, change.TypedValue, change.Ordinal);
				break;
		}
	}

	/// <summary>
	/// With item ordinals on, the source's ordinal is replaced by the row's index in this view. For
	/// example, a row at source position 5 with two earlier rows filtered out becomes 3.
	/// </summary>
	private void NormalizeIndex(ref ChangeRecord<T> change)
	{
		if (!_provideItemOrdinals) { return; }

		var index = IndexOf(change.Source);
		if (index != change.Ordinal)
		{
			change = change.WithOrdinal(index);
		}
	}

	protected override void ApplyLog(ChangeSet<T> changes)
	{
		foreach (ListChangeRow<T> change in changes)
		{
			Process(change);
		}
	}

	protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions()
	{
		var result = base.GetUsedExpressions();
		result.Add(0, Predicate.Expression);
		return result;
	}

	protected abstract void ProcessRemove(Row<T> row, T item, int ordinal);

	protected abstract void ProcessEdit(ChangeRecord<T> change);

	protected abstract void ProcessAddition(Row<T> row, int ordinal);

	protected abstract FilterViewBase<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate);
}
