/*
 * Presents a live, read-only query result whose items come from a typed row collection owned by
 * the root operation's front end. Row-level change, collection-change and property-change events
 * from that collection are re-raised with this view as sender and with rows unwrapped to their
 * values. Row subscriptions are installed once, lazily, when a Changed handler is added or
 * EnsureRowSubscriptions runs. Each query operator checks its arguments, calls EnumerateExisting,
 * builds an operator object from RootOp's arguments and returns that operator's Wrapper. Views
 * attached under a subquery key are stored in RootOp.UserAttachedObjects and returned again for
 * the same key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Utils;
using C1.LiveLinq.Utils.DataBinding;

namespace C1.LiveLinq.LiveViews
{
  [DebuggerDisplay("Count={Count}")]
  [DebuggerTypeProxy(typeof(CollectionDebugView))]
  public class View<T> : View, IList<T>, IObservableSource<T>, IListenerLifecycle, IIndexedSource<T>
  {
    /// <summary>
    /// Becomes true once the three row-collection handlers are attached and is never cleared in
    /// this class, so the handlers are attached at most once.
    /// </summary>
    private bool _rowTracking;
    /// <summary>
    /// Backing delegate for the Changed event; the custom accessors below add to and remove from
    /// it.
    /// </summary>
    private EventHandler<SourceChangeEventArgs<T>> _changed;

    /// <summary>
    /// The base class keeps the root untyped; the constructor only accepts a ViewImpl&lt;T&gt;, so
    /// this cast matches what was passed in.
    /// </summary>
    internal ViewImpl<T> RootOp { get { return (ViewImpl<T>)base.RootOp; } }
    internal ViewFrontEnd<T> FrontEnd { get { return RootOp.FrontEnd; } }

    /// <summary>
    /// When enumerateExisting is true, EnumerateExisting runs before subscribing. The Changed add
    /// accessor passes false.
    /// </summary>
    internal override void EnsureRowSubscriptions(bool enumerateExisting)
    {
      if (enumerateExisting)
        EnumerateExisting();

      // Without this guard a second call would attach each handler again, and every row event
      // would reach listeners more than once.
      if (!_rowTracking)
      {
        TypedRows._rows.Changed += HandleRowsChanged;
        TypedRows._rows.CollectionChanged += HandleRowsCollectionChanged;
        TypedRows._rows.PropertyChanged += HandleRowsPropertyChanged;
        _rowTracking = true;
      }
    }

    #region Rows

    internal ViewRowCollection<T> TypedRows { get { return (ViewRowCollection<T>)Rows; } }

    internal override ViewRowCollection GetRowCollection()
    {
      return FrontEnd.RowCollection;
    }

    /// <summary>
    /// Each row is cast to Row&lt;T&gt; as it is enumerated, so a row of another type throws
    /// InvalidCastException at that point rather than here.
    /// </summary>
    internal IEnumerable<Row<T>> EnumerableRows { get { return TypedRows.Cast<Row<T>>(); } }

    internal virtual ViewRowCollection<T> CreateRowCollection()
    {
      return new ViewRowCollection<T>(FrontEnd);
    }

    #region Events

    /// <summary>
    /// A Reset maps to the shared typed Reset instance. Any other change keeps its change type and
    /// ordinal and unwraps the row's ValueInternal cast to T.
    /// </summary>
    private static SourceChangeEventArgs<T> ToTypedSourceChangeEventArgs(SourceChangeEventArgs<ViewRow> args)
    {
      switch (args.ChangeType)
      {
        case SourceChangeType.Reset:
          return SourceChangeEventArgs<T>.Reset;

        default:
          return new SourceChangeEventArgs<T>((T)args.Item.ValueInternal, args.ChangeType, args.Ordinal);
      }
    }

    /// <summary>
    /// A row-change record of kind Changed is split into a Remove of the row's current typed value
    /// followed by an Add of its source item, both at the same ordinal, so typed listeners see the
    /// change as a replacement.
    /// </summary>
    private void HandleRowsChanged(object sender, SourceChangeEventArgs<ViewRow> args)
    {
      if (_changed != null)
      {
        if (args is ChangeRecord<T>.RowChangeEventArgs<ViewRow> move && move.Row.ChangeType == ChangeKind.Changed)
        {
          _changed.Invoke(this, new SourceChangeEventArgs<T>(move.Row.TypedValue, SourceChangeType.Remove, args.Ordinal));
          _changed.Invoke(this, new SourceChangeEventArgs<T>(move.Row.Source.Item, SourceChangeType.Add, args.Ordinal));
        }
        else
        {
          _changed.Invoke(this, ToTypedSourceChangeEventArgs(args));
        }
      }
      // Runs whether or not any Changed handler is registered.
      if (args.ChangeType == SourceChangeType.Reset && MoveToFirstOnReset)
        MoveCurrentToFirst();
    }

    /// <summary>
    /// Re-raises collection changes with this view as sender and each ViewRow replaced by its
    /// Value; returns early when nobody listens.
    /// </summary>
    private void HandleRowsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
    {
      var handler = _collectionChanged;
      if (handler == null)
        return;

      // Reads only the first element of the given list, so each rewritten event carries a single
      // item.
      Func<IList, object> selector = list => ((ViewRow)list[0]).Value;

      switch (args.Action)
      {
        case NotifyCollectionChangedAction.Add:
          args = new NotifyCollectionChangedEventArgs(args.Action, selector(args.NewItems), args.NewStartingIndex);
          break;

        case NotifyCollectionChangedAction.Remove:
          args = new NotifyCollectionChangedEventArgs(args.Action, selector(args.OldItems), args.OldStartingIndex);
          break;

        case NotifyCollectionChangedAction.Replace:
          args = new NotifyCollectionChangedEventArgs(args.Action, selector(args.NewItems), selector(args.OldItems), args.NewStartingIndex);
          break;

        case NotifyCollectionChangedAction.Move:
          args = new NotifyCollectionChangedEventArgs(args.Action, selector(args.NewItems), args.NewStartingIndex, args.OldStartingIndex);
          break;

        // A Reset carries no items, so the original arguments are passed on unchanged.
        case NotifyCollectionChangedAction.Reset:
          break;
      }

      handler.Invoke(this, args);
    }

    private void HandleRowsPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
      var handler = _propertyChanged;
      if (handler != null)
        handler.Invoke(this, args);
    }
    #endregion


    #endregion

    /// <summary>
    /// Adapts an untyped callback to the typed Changed event. Disposing the result removes the same
    /// handler; subscribing through Changed also installs the row subscriptions.
    /// </summary>
    internal override IDisposable Bind(Action<SourceChangeEventArgs<object>> action)
    {
      EventHandler<SourceChangeEventArgs<T>> handler =
        (sender, args) => action(new SourceChangeEventArgs<object>(args.Item, args.ChangeType, args.Ordinal));
      Changed += handler;
      return Disposable.Create(() => Changed -= handler);
    }

    /// <summary>
    /// Calls EnumerateExisting first, as the query operators do, before returning the front end's
    /// item indexes.
    /// </summary>
    public IndexCollection<T> Indexes
    {
      get
      {
        EnumerateExisting();
        return FrontEnd.ItemIndexes;
      }
    }

    ScannerCollection<T> IIndexedSource<T>.Indexes { get { return Indexes; } }

    #region Construction

    internal View(ViewImpl<T> root)
      : base(root)
    { }

    #endregion

    #region IEnumerable<T> members

    /// <summary>
    /// Yields lazily, one Row&lt;T&gt;.Item per row in row-collection order.
    /// </summary>
    public IEnumerator<T> GetEnumerator()
    {
      foreach (Row<T> el in EnumerableRows)
      {
        yield return el.Item;
      }
    }

    #endregion

    #region ICollection<T> members

    /// <summary>
    /// Add, Insert and the IList&lt;T&gt; setter throw the read-only exception; Remove, Clear and
    /// RemoveAt instead pass to the row collection or the non-generic IList members.
    /// </summary>
    void ICollection<T>.Add(T item)
    {
      throw NewLiveViewsAreReadOnlyException();
    }

    /// <summary>
    /// Linear scan that asks each row whether it contains the item, stopping at the first match.
    /// </summary>
    public bool Contains(T item)
    {
      foreach (Row<T> el in EnumerableRows)
      {
        if (el.Contains(item))
          return true;
      }
      return false;
    }

    /// <summary>
    /// Arguments are checked against Count first. Items are then written in row order starting at
    /// ordinal; for example ordinal 2 with three rows fills slots 2, 3 and 4.
    /// </summary>
    void ICollection<T>.CopyTo(T[] array, int ordinal)
    {
      array.CheckCopyToArgs(ordinal, Count);

      if (Count == 0)
        return;

      foreach (Row<T> el in EnumerableRows)
      {
        array[ordinal++] = el.Item;
      }
    }

    bool ICollection<T>.Remove(T item)
    {
      return RemoveByItem(item);
    }

    /// <summary>
    /// Finds the first matching row and removes it from the row collection; returns false when no
    /// row matches or the row collection reports failure.
    /// </summary>
    private bool RemoveByItem(T item)
    {
      ViewRow row = LiveViewExtensions.FindItem(EnumerableRows, item);

      return row != null && TypedRows.Remove(row);
    }

    void ICollection<T>.Clear()
    {
      ((IList)this).Clear();
    }

    #endregion

    #region IList<T> members

    void IList<T>.Insert(int ordinal, T item)
    {
      throw NewLiveViewsAreReadOnlyException();
    }

    /// <summary>
    /// Reads the row at ordinal and casts its ValueInternal to T.
    /// </summary>
    public T this[int ordinal]
    {
      get
      {
        return (T)TypedRows[ordinal].ValueInternal;
      }
    }

    T IList<T>.this[int index]
    {
      get { return this[index]; }
      set { throw NewLiveViewsAreReadOnlyException(); }
    }

    /// <summary>
    /// Returns whatever index the helper reports through its out parameter, including when no row
    /// matches.
    /// </summary>
    public int IndexOf(T item)
    {
      LiveViewExtensions.FindItemWithIndex(EnumerableRows, item, out var result);
      return result;
    }

    void IList<T>.RemoveAt(int ordinal)
    {
      ((IList)this).RemoveAt(ordinal);
    }

    #endregion

    #region IObservableSource<T> members

    /// <summary>
    /// The typed row collection viewed as a source of ViewRow; the deleted-state, ordinal-support
    /// and EnableItemOrdinals members delegate to it.
    /// </summary>
    private IObservableSource<ViewRow> _baseRows { get { return TypedRows; } }

    bool IObservableSource<T>.IsDeletedStateAvailable { get { return _baseRows.IsDeletedStateAvailable; } }

    /// <summary>
    /// Both accessors are synchronized on the instance. Adding a handler first installs the row
    /// subscriptions without enumerating existing rows, so events start flowing as soon as someone
    /// listens.
    /// </summary>
    public event EventHandler<SourceChangeEventArgs<T>> Changed
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      add
      {
        EnsureRowSubscriptions(false);
        CheckSetOriginalMemberInfo(value, true);
        _changed += value;
      }
      [MethodImpl(MethodImplOptions.Synchronized)]
      remove
      {
        // Removal runs the two steps of the add accessor in reverse order.
        _changed -= value;
        CheckSetOriginalMemberInfo(value, false);
      }
    }

    void IObservableSource<T>.EnableItemOrdinals() { EnableItemOrdinals(); }
    internal override void EnableItemOrdinals() { _baseRows.EnableItemOrdinals(); }
    bool IObservableSource<T>.SupportsItemOrdinals { get { return _baseRows.SupportsItemOrdinals; } }

    Func<T> IObservableSource<T>.CreateNew { get { return RootOp.CreateNewItem; } }

    #endregion

    internal ViewArgument<T> GetArgument()
    {
      return RootOp.ToArg();
    }

    internal UnaryViewArguments<T> MakeUnaryViewArgs()
    {
      return RootOp.MakeUnaryViewArgs();
    }

    /// <summary>
    /// The pair counts as an update target if this view's keys are updatable or the inner view is
    /// an update target.
    /// </summary>
    private ViewState2<T, TInner> MakeBinaryViewArgs<TInner>(ViewImpl<TInner> inner)
    {
      return new ViewState2<T, TInner>
      {
        firstArg = GetArgument(),
        secondArg = inner.ToArg(),
        isUpdateTarget = _areKeysUpdatable || inner.IsUpdateTarget
      };
    }

    /// <summary>
    /// Rejects the case where both sides are update targets, so the XOR below is true exactly when
    /// one side is. For example, updatable outer keys with an inner that is not an update target
    /// gives IsUpdating true.
    /// </summary>
    private ViewSources<T, TInner, TKey> MakeKeySelectorArgs<TInner, TKey>(
      Expression<Func<T, TKey>> outerKeySelector, ViewImpl<TInner> inner, Expression<Func<TInner, TKey>> innerKeySelector)
    {
      if (_areKeysUpdatable && inner.IsUpdateTarget)
        throw new InvalidOperationException(EMLiveViews.BinaryViewBothArgumentsAreUpdateTargets);

      return new ViewSources<T, TInner, TKey>
      {
        OuterView = new FunctionView2<T, TKey>(RootOp, outerKeySelector.ToFunc()),
        InnerView = new FunctionView2<TInner, TKey>(inner, innerKeySelector.ToFunc()),
        IsUpdating = _areKeysUpdatable ^ inner.IsUpdateTarget
      };
    }

    /// <summary>
    /// Compiles the selector and pairs it with this root's result info.
    /// </summary>
    private FunctionView<T, TResult> ConstructOuterSelector<TResult>(Expression<Func<T, TResult>> selector)
    {
      return new FunctionView<T, TResult>(selector.ToFunc(), RootOp.ResultInfo, true);
    }

    /// <summary>
    /// The inner view may be null; the selector then receives null inner result info.
    /// </summary>
    private LiveQuery<T, TInner, TResult> MakeInnerLiveViewCheckingSelector<TInner, TResult>(Expression<Func<T, TInner, TResult>> resultSelector, ViewImpl<TInner> innerViewOrNull)
    {
      var innerResultInfo = innerViewOrNull == null ? null : innerViewOrNull.ResultInfo;
      return new LiveQuery<T, TInner, TResult>(resultSelector.ToFunc(), RootOp.ResultInfo, innerResultInfo);
    }

    /// <summary>
    /// Projects each item. Order handling follows RootOp.OrderForNewOperators: NotPreserved yields
    /// an unordered projection, any other order an ordered one that carries that order.
    /// </summary>
    public View<TResult> Select<TResult>(Expression<Func<T, TResult>> selector)
    {
      Argument.NotNull(selector, "selector");

      // Shortcut for the identity transformation.
      if (ReferenceEquals(selector.Parameters[0], selector.Body))
        return this as View<TResult>;

      EnumerateExisting();

      if (RootOp.OrderForNewOperators == ViewOrder.NotPreserved)
        return new UnorderedProjectionView<T, TResult>(MakeUnaryViewArgs(), ConstructOuterSelector(selector)).Wrapper;

      return new OrderedProjectionView<T, TResult>(MakeUnaryViewArgs(), ConstructOuterSelector(selector),
        RootOp.OrderForNewOperators).Wrapper;
    }

    /// <summary>
    /// Filters items with an operator chosen by the order for new operators: Preserved,
    /// PartiallyPreserved or NotPreserved. Any other value reaches Ensure.Fail.
    /// </summary>
    public View<T> Where(Expression<Func<T, bool>> predicate)
    {
      Argument.NotNull(predicate, "predicate");

      EnumerateExisting();

      var order = RootOp.OrderForNewOperators;
      switch (order)
      {
        case ViewOrder.Preserved:
          return new PreservedWhereOperator<T>(MakeUnaryViewArgs(), predicate.ToFunc(),
            true).Wrapper;
        case ViewOrder.PartiallyPreserved:
          return new PartialWhereOperator<T>(MakeUnaryViewArgs(), predicate.ToFunc(),
                         order == ViewOrder.PartiallyPreserved).Wrapper;
        case ViewOrder.NotPreserved:
          return new LiveLinq.LiveViews.Selection.SelectionSetView<T>(MakeUnaryViewArgs(), predicate.ToFunc()).Wrapper;
      }

      Ensure.Fail();
      return null;
    }

    /// <summary>
    /// Joins on equal keys. The inner source is converted to a live view so the join can react to
    /// its changes; MakeKeySelectorArgs throws if both sides are update targets.
    /// </summary>
    public View<TResult> Join<TInner, TKey, TResult>(
      IObservableSource<TInner> inner
      , Expression<Func<T, TKey>> outerKeySelector
      , Expression<Func<TInner, TKey>> innerKeySelector
      , Expression<Func<T, TInner, TResult>> resultSelector)
    {
      Argument.NotNull(inner, "inner");
      Argument.NotNull(outerKeySelector, "outerKeySelector");
      Argument.NotNull(innerKeySelector, "innerKeySelector");
      Argument.NotNull(resultSelector, "resultSelector");

      EnumerateExisting();

      // The inner sources has to be asked to provide a live version.
      var innerViewOrNull = LiveViewExtensions.ToViewImpl(inner);

      var final = new JoinView<T, TInner, TKey, TResult>(
        MakeKeySelectorArgs(outerKeySelector, innerViewOrNull, innerKeySelector),
        MakeInnerLiveViewCheckingSelector(resultSelector, innerViewOrNull));

      return final.Wrapper;
    }

    /// <summary>
    /// Like Join, but each outer item is paired with a GroupView of the matching inner items and
    /// passed to resultSelector.
    /// </summary>
    public View<TResult> GroupJoin<TInner, TKey, TResult>(
      IObservableSource<TInner> inner
      , Expression<Func<T, TKey>> outerKeySelector
      , Expression<Func<TInner, TKey>> innerKeySelector
      , Expression<Func<T, GroupView<TKey, TInner>, TResult>> resultSelector)
    {
      Argument.NotNull(inner, "inner");
      Argument.NotNull(outerKeySelector, "outerKeySelector");
      Argument.NotNull(innerKeySelector, "innerKeySelector");
      Argument.NotNull(resultSelector, "resultSelector");

      EnumerateExisting();

      // The inner sources has to be asked to provide a live version.
      var innerViewOrNull = LiveViewExtensions.ToViewImpl(inner);

      var final = new KeyedView<T, TInner, TKey, TResult>(
        MakeKeySelectorArgs(outerKeySelector, innerViewOrNull, innerKeySelector),
        new GroupJoinView<T, TInner, TKey, TResult>.GroupJoinTransformation(
          resultSelector.ToFunc(),
          RootOp.ResultInfo,
          innerViewOrNull.ResultInfo)
        );

      return final.Wrapper;
    }

    public OrderedView<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector)
    {
      return CreateOrderedView(keySelector, true);
    }

    public OrderedView<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector)
    {
      return CreateOrderedView(keySelector, false);
    }

    /// <summary>
    /// The ascending flag is stored in the order key, so OrderBy passes true and OrderByDescending
    /// passes false.
    /// </summary>
    internal OrderedView<T> CreateOrderedView<TKey>(Expression<Func<T, TKey>> keySelector, bool ascending)
    {
      Argument.NotNull(keySelector, "keySelector");

      EnumerateExisting();

      var final = new SortedViewImpl<T>(MakeUnaryViewArgs(), new OrderKey2<T, TKey>(keySelector.ToFunc(), ascending));

      return final.Wrapper;
    }

    /// <summary>
    /// Groups the items themselves, using an identity element holder instead of a compiled element
    /// selector.
    /// </summary>
    public View<GroupView<TKey, T>> GroupBy<TKey>(Expression<Func<T, TKey>> keySelector)
    {
      Argument.NotNull(keySelector, "keySelector");

      EnumerateExisting();

      return new ListGroupView<T, TKey, T>(MakeUnaryViewArgs(),
        keySelector.ToFunc(), IdentityViewHolder<T>.Instance).Wrapper;
    }

    public View<GroupView<TKey, TElement>> GroupBy<TKey, TElement>(
      Expression<Func<T, TKey>> keySelector, Expression<Func<T, TElement>> elementSelector)
    {
      Argument.NotNull(keySelector, "keySelector");
      Argument.NotNull(elementSelector, "elementSelector");

      EnumerateExisting();

      var innerElemSelector = ConstructOuterSelector(elementSelector);
      return new ListGroupView<T, TKey, TElement>(
        MakeUnaryViewArgs(), keySelector.ToFunc(), innerElemSelector).Wrapper;
    }

    /// <summary>
    /// Builds on the two-selector GroupBy and a Select over its groups. keySelector and
    /// elementSelector are null-checked by that GroupBy.
    /// </summary>
    public View<TResult> GroupBy<TKey, TElement, TResult>(Expression<Func<T, TKey>> keySelector,
      Expression<Func<T, TElement>> elementSelector, Expression<Func<TKey, IEnumerable<TElement>, TResult>> resultSelector)
    {
      Argument.NotNull(resultSelector, "resultSelector");

      // Builds a lambda over a group parameter g so the two-parameter result selector can run as
      // an ordinary Select over groups.
      var xGrouping = System.Linq.Expressions.Expression.Parameter(typeof(GroupView<TKey, TElement>), "g");
      var xKeyProp = System.Linq.Expressions.Expression.Property(xGrouping, "Key");
      var xElements = System.Linq.Expressions.Expression.Convert(xGrouping, typeof(IEnumerable<TElement>));

      // The key parameter becomes g.Key and the element parameter becomes g converted to
      // IEnumerable<TElement>; for example (k, es) => es.Count() becomes g =>
      // ((IEnumerable<TElement>)g).Count(). Every other node gets ExpressionExtensions.Nothing
      // from the callback.
      var newResSelector = resultSelector.Body.Replace(n =>
        ReferenceEquals(n, resultSelector.Parameters[0]) ? xKeyProp :
        ReferenceEquals(n, resultSelector.Parameters[1]) ? xElements :
        ExpressionExtensions.Nothing);

      var conv = Lambda.Function<GroupView<TKey, TElement>, TResult>(newResSelector, xGrouping);

      return GroupBy(keySelector, elementSelector).Select(conv);
    }

    /// <summary>
    /// When the collection selector depends on its parameter, each outer item gets its own inner
    /// collection through a flat-map view. Otherwise one shared inner view is paired with every
    /// outer item as a Cartesian product.
    /// </summary>
    public View<TResult> SelectMany<TCollection, TResult>(
      Expression<Func<T, IObservableSource<TCollection>>> collectionSelector,
      Expression<Func<T, TCollection, TResult>> resultSelector)
    {
      Argument.NotNull(collectionSelector, "collectionSelector");
      Argument.NotNull(resultSelector, "resultSelector");

      EnumerateExisting();

      if (collectionSelector.IsDependentOnParameters())
      {
        var innerLiveViewSelector = MakeInnerLiveViewCheckingSelector(resultSelector, null);
        return new FlatMapView<T, TCollection, TResult>(MakeUnaryViewArgs(),
          collectionSelector.ToFunc(), innerLiveViewSelector).Wrapper;
      }

      // The selector's body is evaluated once, here, to obtain the single inner source.
      var innerViewOrNull = LiveViewExtensions.ToViewImpl(collectionSelector.Body.Eval<IObservableSource<TCollection>>());
      var selector = MakeInnerLiveViewCheckingSelector(resultSelector, innerViewOrNull);

      return new CartesianProductView<T, TCollection, TResult>(MakeBinaryViewArgs(innerViewOrNull), selector).Wrapper;
    }

    public View<TResult> SelectMany<TResult>(Expression<Func<T, IObservableSource<TResult>>> selector)
    {
      Argument.NotNull(selector, "selector");

      EnumerateExisting();

      // The identity provider makes each inner element the result, so no result selector is
      // compiled.
      LiveQuery<T, TResult, TResult> liveViewSelector = IdentityProvider<T, TResult>.Instance;
      if (selector.IsDependentOnParameters())
      {
        return new FlatMapView<T, TResult, TResult>(MakeUnaryViewArgs(),
          selector.ToFunc(), liveViewSelector).Wrapper;
      }

      // The inner sources has to be asked to provide a live version.
      var innerViewOrNull = LiveViewExtensions.ToViewImpl(selector.Body.Eval<IObservableSource<TResult>>());
      return new CartesianProductView<T, TResult, TResult>(MakeBinaryViewArgs(innerViewOrNull), liveViewSelector).Wrapper;
    }

    /// <summary>
    /// The second source is made live with preserved order. If either side does not preserve order
    /// for new operators, a streaming concatenation is built; otherwise an ordered one.
    /// </summary>
    public View<T> Concat(IObservableSource<T> second)
    {
      Argument.NotNull(second, "second");

      EnumerateExisting();

      var secondView = second.AsLive(ViewOrder.Preserved);
      if (RootOp.OrderForNewOperators == ViewOrder.NotPreserved
        || secondView.RootOp.OrderForNewOperators == ViewOrder.NotPreserved)
      {
        return new StreamingConcatView<T>(MakeBinaryViewArgs(secondView.RootOp)).Wrapper;
      }

      return new OrderedConcatView<T>(MakeBinaryViewArgs(secondView.RootOp)).Wrapper;
    }

    /// <summary>
    /// Unlike Concat, the union is built the same way regardless of either side's order.
    /// </summary>
    public View<T> Union(IObservableSource<T> second)
    {
      Argument.NotNull(second, "second");

      EnumerateExisting();

      var secondView = second.AsLive(ViewOrder.Preserved);

      return new UnionView<T>(MakeBinaryViewArgs(secondView.RootOp)).Wrapper;
    }

    public View<TResult> AttachView<TResult>(Func<View<T>, View<TResult>> selector)
    {
      // Uses the shared singleton key, which cannot coexist with views attached under other keys.
      return AttachView(ViewImpl._singletonAttachedObjectKey, selector);
    }

    /// <summary>
    /// Returns the view already attached under subqueryId if there is one; a stored object of
    /// another view type leads to ArgumentException.
    /// </summary>
    public View<TResult> AttachView<TResult>(object subqueryId, Func<View<T>, View<TResult>> selector)
    {
      Argument.NotNull(subqueryId, "subqueryId");
      Argument.NotNull(selector, "selector");

      object existing;
      if (RootOp.UserAttachedObjects.TryGetValue(subqueryId, out existing))
      {
        try
        {
          return (View<TResult>)existing;
        }
        catch (InvalidCastException)
        {
          throw new ArgumentException("subqueryId"
            , StringExtensions.InvariantFormat(EMLiveViews.ViewAttachViewInvalidKey, subqueryId, existing.GetType(), typeof(View<TResult>)));
        }
      }

      // The singleton key and named keys exclude each other: the singleton is refused when any
      // view is attached, and a named key is refused when the singleton is present.
      if (subqueryId == ViewImpl._singletonAttachedObjectKey)
      {
        if (RootOp.UserAttachedObjects.Count > 0)
          throw new InvalidOperationException(EMLiveViews.ViewAlreadyHasAttachedViews);
      }
      else
      {
        if (RootOp.UserAttachedObjects.ContainsKey(ViewImpl._singletonAttachedObjectKey))
          throw new InvalidOperationException(EMLiveViews.ViewAlreadyHasAttachedViews);
      }

      // The selector runs only after all key checks, and its result must not already be attached
      // to another view.
      var newView = selector(this);
      if (newView.RootOp.IsAttachedToAnotherView)
        throw new InvalidOperationException(EMLiveViews.ViewIsAlreadyAttached);

      // Stored under the key before the new view is attached, so a later call with the same key
      // returns it.
      RootOp.UserAttachedObjects.Add(subqueryId, newView);
      newView.RootOp.AttachTo(RootOp);
      return newView;
    }

    public AggregationView<T, TResult> AttachAggregationView<TResult>(object subqueryId, Func<View<T>, AggregationView<T, TResult>> selector)
    {
      // Reuses the generic AttachView and casts the stored view back to an aggregation view.
      return (AggregationView<T, TResult>)AttachView<TResult>(subqueryId, v => selector(v));
    }

    public AggregationView<T, TResult> AttachAggregationView<TResult>(Func<View<T>, AggregationView<T, TResult>> selector)
    {
      return AttachAggregationView(ViewImpl._singletonAttachedObjectKey, selector);
    }

    /// <summary>
    /// After the base step, refreshes and moves to the first item once the row collection is
    /// initialized, immediately if it already is.
    /// </summary>
    internal override void RefreshWhenRowsInitialized()
    {
      base.RefreshWhenRowsInitialized();

      // Declared as null first so the lambda can refer to itself and unsubscribe after its first
      // run.
      EventHandler handler = null;
      handler = (_, __) =>
      {
        ((ICollectionView)this).Refresh();
        MoveCurrentToFirst();
        FrontEnd.RowCollectionInitialized -= handler;
      };

      if (FrontEnd.IsRowCollectionInitialized)
        handler(null, null);
      else
        FrontEnd.RowCollectionInitialized += handler;
    }

    #region base types overrides
    /// <summary>
    /// Requires a result transformation. A View&lt;object&gt; with enhanced items is returned as
    /// is; otherwise the root is cloned with a projection built from the item expression, and a
    /// result selector the factory cannot project throws NotSupportedException.
    /// </summary>
    internal override View<object> ToObjectView()
    {
      if (RootOp.Transformation == null)
        throw new NotSupportedException(EMLiveViews.ViewNoResultSelector);

      if (this is View<object> && RootOp.ItemsAreEnhanced)
        return (View<object>)(object)this;

      var resTransf = RootOp.Transformation.ItemExpression;
      var enhancer = EnhancedTypeFactory.ProjectNewLambda(resTransf);

      if (enhancer == null)
        throw new NotSupportedException(StringExtensions.InvariantFormat(EMLiveViews.ViewResultSelectorWithAnonymousTypeExpected, resTransf));
      else
        return RootOp.Clone<object>(enhancer).Wrapper;
    }

    public override string ToString()
    {
      return RootOp.ToString();
    }

    internal override IList GetList()
    {
      // In WPF data-binding mode a collection-view proxy is returned; otherwise the typed row
      // collection is handed out directly.
      return GetDataBindingMode() == DataBindingMode.WPF
        ? new CollectionViewProxy(this)
        : TypedRows;
    }

    internal override void AddListener(Delegate listener)
    {
      // Listener counts are kept on the root operation, not on this wrapper.
      RootOp.IncreaseListenerCount(listener);
    }

    internal override void RemoveListener(Delegate listener)
    {
      RootOp.DecreaseListenerCount(listener);
    }

    private GroupingProxy<T> _groupDescriptionsWrapper;
    internal override ReadOnlyObservableCollection<object> GetGroups()
    {
      // The grouping proxy is created once, on first use, over the row collection's group
      // descriptions and then reused.
      if (_groupDescriptionsWrapper == null)
        _groupDescriptionsWrapper = new GroupingProxy<T>(this, TypedRows.GroupDescriptions);
      return _groupDescriptionsWrapper.GroupDescriptions;
    }

    internal override ICollectionView CreateCollectionView()
    {
      return new C1CollectionView<T>(this, null);
    }
    #endregion
  }
}
