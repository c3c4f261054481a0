namespace C1.LiveLinq
{
  using System;
  using System.ComponentModel;
  using System.Linq.Expressions;
  using C1.LiveLinq.LiveViews;
  using C1.LiveLinq.Optimization.LogicalOperators;

  /// <summary>
  ///   A view comprising a single item that is the result of a defined specific aggregation,
  ///   e.g. the sum of values of a property of the source view at a specific time.
  /// </summary>
  /// <typeparam name="TSource">Type of the items of the source view.</typeparam>
  /// <typeparam name="TResult">Type of the items of the result view.</typeparam>
  internal abstract class AggregationViewBase<TSource, TResult> : UnaryView<TSource, TResult>, ILazyValue<TResult>, IValueHolder
  {
    ///<summary>
    /// Initializes a new instance of the aggregation view.
    ///</summary>
    ///<param name="source">The source argument.</param>
    protected AggregationViewBase(ViewArgument<TSource> source)
      : base(new UnaryViewArguments<TSource>
      {
        Source = source
      })
    {
    }

    /// <summary>
    /// Factory and RawValue are stored only here; this class never reads them.
    /// </summary>
    private Func<object, TResult> factory;
    private object rawValue;

    public Func<object, TResult> Factory
    {
      get { return this.factory; }
      set { this.factory = value; }
    }

    public object RawValue
    {
      get { return this.rawValue; }
      set { this.rawValue = value; }
    }

    internal override View<TResult> CreateWrapper()
    {
      return new AggregationView<TSource, TResult>(this);
    }

    internal AggregationView<TSource, TResult> Wrapper
    {
      get { return (AggregationView<TSource, TResult>)base.Wrapper; }
    }

    /// <summary>
    /// Gets the single item managed by the view.
    /// </summary>
    public abstract TResult GetValue(bool allowExceptions = true);

    /// <summary>
    /// The query of an aggregation is its single value, read when the query is enumerated.
    /// </summary>
    protected override System.Collections.Generic.IEnumerable<TResult> CreateQuery()
    {
      yield return GetValue(false);
    }

    /// <summary>
    /// Calls GetValue with its default, so exceptions from the aggregation are allowed to
    /// propagate.
    /// </summary>
    public TResult Value
    {
      get { return GetValue(); }
    }

    object IValueHolder.Value
    {
      get { return Value; }
    }

    internal override bool ProducesNewRows
    {
      get { return true; }
    }

    public override OperatorType OpType
    {
      get { return OperatorType.Aggregation; }
    }

    #region Clone

    protected override UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> arguments)
    {
      // An aggregate has no rows that could be written back, so a clone that would act as an
      // update target is refused.
      if (arguments.IsUpdateTarget)
        throw new InvalidOperationException(EMLiveViews.AggregationViewCantBeUpdateTarget);
      return Clone(arguments.Source);
    }

    protected abstract UnaryView<TSource, TResult> Clone(ViewArgument<TSource> source);

    #endregion


    protected override PropertyDescriptorCollection CreateItemPropertyCollection()
    {
      // The result view has exactly one property, "Value", typed as TResult.
      return new PropertyDescriptorCollection(
        new PropertyDescriptor[]
        {
          new TrackedPropertyDescriptor(typeof (TResult), "Value")
        });
    }

    internal override ViewImpl UpdateTarget
    {
      get { return null; }
    }

    internal override bool MarkRowsAsDetachedBeforeRebuild
    {
      get { return false; }
    }
  }

}
