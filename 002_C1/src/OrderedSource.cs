/*
 * Orders a single source by one or more keys. Enumeration and index queries both go through a
 * cached skeleton sequence. The skeleton is the source itself when the source is already ordered
 * by exactly these keys. Otherwise it is a chain of ranged index scans, or a LINQ OrderBy/ThenBy
 * chain when no suitable index exists. The skeleton is rebuilt whenever the source's index
 * version, the source's Order or the current culture object changes since the last build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Globalization;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

internal sealed class OrderedSource<T> : QueryBase<T, T>, IOrderByNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
  private IEnumerable<T> skeleton;
  /// <summary>
  /// Index version of the source when the skeleton was last built.
  /// </summary>
  private int version;
  private ReadOnlyCollection<OrderKey<T>> keys;
  /// <summary>
  /// Source Order seen at the last build; a different value returned by Source.Order forces a
  /// rebuild.
  /// </summary>
  private OrderSpec<T> orderX;
  /// <summary>
  /// Compared by reference, so any different CultureInfo object forces a rebuild, even one for the
  /// same culture.
  /// </summary>
  private CultureInfo skeletonCulture;
  private OrderSpec<T> order;

  public ReadOnlyCollection<OrderKey<T>> OrderKeys
  {
    get { return this.keys; }
    private set { this.keys = value; }
  }

  public OrderedSource(QuerySource<T> source, OrderKey<T> key)
    : base(OperatorType.Ordering, source)
  {
    Argument.NotNull<OrderKey<T>>(key, "key");
    this.OrderKeys = new ReadOnlyCollection<OrderKey<T>>(new OrderKey<T>[] { key });
  }

  public OrderedSource(QuerySource<T> source, IEnumerable<OrderKey<T>> keys)
    : base(OperatorType.Ordering, source)
  {
    Argument.NotNull<IEnumerable<OrderKey<T>>>(keys, "keys");
    this.OrderKeys = new ReadOnlyCollection<OrderKey<T>>(keys.ToList());
    // An empty key list is rejected here because naive() reads OrderKeys[0] without checking.
    if (this.OrderKeys.Count == 0)
    {
      throw new ArgumentException(EMCommon.ErrorMessage01);
    }
  }

  public OrderedSource(QuerySource<T> source, params OrderKey<T>[] keys)
    : this(source, (IEnumerable<OrderKey<T>>)keys)
  {
  }

  public override IEnumerator<T> GetEnumerator()
  {
    this.ensureSkeletonIsCurrent();
    return this.skeleton.GetEnumerator();
  }

  IList<IKeyComponent> IOrderByNode.Keys
  {
    // Builds a new list on every access from the keys of this node's own OrderSpec.
    get { return this.Order.Keys.Cast<IKeyComponent>().ToList(); }
  }

  public override IndexQuery<T> CreateIndexQuery()
  {
    this.ensureSkeletonIsCurrent();
    // Only a skeleton that is itself a QuerySource can produce an index query; any other skeleton
    // yields null.
    var iqSource = this.skeleton as QuerySource<T>;
    if (iqSource != null)
    {
      return iqSource.CreateIndexQuery();
    }
    return null;
  }

  private void ensureSkeletonIsCurrent()
  {
    if ((this.skeleton == null)
      || (this.Source.Indexes.Version != this.version)
      || (this.orderX != this.Source.Order)
      || (!object.ReferenceEquals(skeletonCulture, CultureInfo.CurrentCulture)))
    {
      this.skeleton = this.recalculateSkeleton();
      this.version = this.Source.Indexes.Version;
      this.orderX = this.Source.Order;
      this.skeletonCulture = CultureInfo.CurrentCulture;
    }
  }

  IEnumerable<T> recalculateSkeleton()
  {
    // If the source is already sorted by the same keys, it is returned as is and nothing is
    // re-sorted.
    if (this.isOrderPreserved(this.Source.Order))
    {
      return this.Source;
    }

    // The index path returns null when any key lacks a usable index, and then the sort falls back
    // to LINQ.
    return this.indexBased() ?? this.naive();
  }

  private IEnumerable<T> indexBased()
  {
    IIndexedSource<T> currentIndex = this.Source;

    // Each key looks for an index on the previous step's result. With keys (A, B), A's index on
    // the source gives an ordered scan, and B's index is searched on that scan. One key without a
    // ranged-scan index abandons the whole chain.
    for (var i = 0; i < this.OrderKeys.Count; i++)
    {
      var selectedIdx = this.OrderKeys[i].FindIndex(currentIndex);

      if (selectedIdx == null || !selectedIdx.Definition.Algorithm.supportsRangedScans)
      {
        return null;
      }

      currentIndex = selectedIdx.All(this.OrderKeys[i].Order);
    }

    return currentIndex;
  }

  bool isOrderPreserved(OrderSpec<T> candidate)
  {
    if (candidate == null)
    {
      return false;
    }

    // Needs the same keys, in the same order and the same number, so a source ordered by (A, B)
    // does not match keys (A).
    return candidate.Skeleton.SequenceEqual(this.OrderKeys);
  }

  IEnumerable<T> naive()
  {
    // The first key sorts and the later keys only break ties, so earlier keys take precedence.
    var result = this.OrderKeys[0].OrderBy(this.Source);

    for (var i = 1; i < this.OrderKeys.Count; i++)
    {
      result = this.OrderKeys[i].ThenBy(result);
    }

    return result;
  }


  protected override QuerySource<T> Clone(QuerySource<T> newSource)
  {
    Argument.NotNull<QuerySource<T>>(newSource, "newSource");
    return new OrderedSource<T>(newSource, this.OrderKeys);
  }

  public override OrderSpec<T> Order
  {
    get
    {
      // Created once on first read and then reused.
      if (this.order == null)
      {
        this.order = new OrderSpec<T>(this);
      }

      return this.order;
    }
  }
}
