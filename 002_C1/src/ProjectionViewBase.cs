/*
 * Base for views that map each source row through a transformer. The constructor links the
 * transformer back to this view. Each entry pairs a source row with its projected value, and
 * ChangeEntry has the transformer re-evaluate one entry. When the source can create items, new
 * items are source items passed through the same projection.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;

internal abstract class ProjectionViewBase<TSource, TResult> : UnaryView<TSource, TResult>, ISelectNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
  internal readonly FunctionView<TSource, TResult> Transformer;

  public abstract void RefreshValues();

  public override ViewBase<TResult> Transformation
  {
    get { return Transformer; }
  }

  public override OperatorType OpType
  {
    get { return OperatorType.Projection; }
  }

  internal override bool ProducesNewRows
  {
    get { return true; }
  }

  protected ProjectionViewBase(UnaryViewArguments<TSource> args, FunctionView<TSource, TResult> transformer)
    : base(args)
  {
    Transformer = transformer;
    Transformer.View = this;
  }

  protected void ChangeEntry(ChainedItem<TSource, TResult> entry, int ordinal, bool wasReplaced)
  {
    Transformer.ApplyRow(entry, ordinal, wasReplaced);
  }

  protected override IEnumerable<TResult> CreateQuery()
  {
    return Entries.Source.AsItems().Select(Transformer.GetColumns());
  }

  protected virtual ChainedItem<TSource, TResult> CreateEntry(Row<TSource> source, TResult item)
  {
    return new ChainedItem<TSource, TResult>(source, item, this);
  }

  protected ChainedItem<TSource, TResult> CreateEntryFromSource(Row<TSource> source)
  {
    return CreateEntry(source, Transformer.FindColumn(source.Item));
  }

  /// <summary>
  /// With no source factory, the base behaviour is used. Otherwise the returned function creates
  /// through the source. CreateNewItemFromSource checks again when called and throws
  /// InvalidOperationException if the source's factory has since become null.
  /// </summary>
  public override Func<TResult> CreateNewItem
  {
    get
    {
      if (Entries.Source.CreateNewItem == null)
      {
        return base.CreateNewItem;
      }
      return CreateNewItemFromSource;
    }
  }

  private TResult CreateNewItemFromSource()
  {
    if (Entries.Source.CreateNewItem == null)
    {
      throw new InvalidOperationException(EMCommon.s);
    }
    return Transformer.FindColumn(Entries.Source.CreateNewItem());
  }

  LambdaExpression ISelectNode.Selector
  {
    get { return Transformer.Function.Expression; }
  }
}
