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

/// <summary>
/// Sorted node that caches its result as a skeleton, reusing the source's own order or its indexes
/// before falling back to a LINQ sort.
/// </summary>
internal sealed class OrderedSource<t> : QueryBase<t, t>, IOrderByNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
  private IEnumerable<t> skeleton;
  private int version;
  private ReadOnlyCollection<OrderKey<t>> keys;
  private OrderSpec<t> orderX;
  private CultureInfo skeletonCulture;
  private OrderSpec<t> order;

  public ReadOnlyCollection<OrderKey<t>> OrderKeys
  {
    get { return this.keys; }
    private set { this.keys = value; }
  }

  public OrderedSource(QuerySource<t> source, OrderKey<t> key)
    : base(OperatorType.Ordering, source)
  {
    Argument.NotNull<OrderKey<t>>(key, "key");
    this.OrderKeys = new ReadOnlyCollection<OrderKey<t>>(new OrderKey<t>[] { key });
  }

  public OrderedSource(QuerySource<t> source, IEnumerable<OrderKey<t>> keys)
    : base(OperatorType.Ordering, source)
  {
    Argument.NotNull<IEnumerable<OrderKey<t>>>(keys, "keys");
    this.OrderKeys = new ReadOnlyCollection<OrderKey<t>>(keys.ToList());
    if (this.OrderKeys.Count == 0)
    {
      // At least one key is required, since naive() starts from OrderKeys[0].
      throw new ArgumentException(EMCommon.ErrorMessage01);
    }
  }

  public OrderedSource(QuerySource<t> source, params OrderKey<t>[] keys)
    : this(source, (IEnumerable<OrderKey<t>>)keys)
  {
  }

  public override IEnumerator<t> GetEnumerator()
  {
    this.ensureSkeletonIsCurrent();
    return this.skeleton.GetEnumerator();
  }

  IList<IKeyComponent> IOrderByNode.Keys
  {
    get { return this.Order.Keys.Cast<IKeyComponent>().ToList(); }
  }

  public override IndexQuery<t> CreateIndexQuery()
  {
    this.ensureSkeletonIsCurrent();
    var iqSource = this.skeleton as QuerySource<t>;
    if (iqSource != null)
    {
      return iqSource.CreateIndexQuery();
    }
    return null;
  }

  private void ensureSkeletonIsCurrent()
  {
    // Rebuild when the index version changes, when the source order object changes, or when the
    // current culture changes, because string comparison results depend on culture.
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

  IEnumerable<t> recalculateSkeleton()
  {
    // If the source is already sorted by exactly these keys, it is returned unsorted rather than
    // sorted again.
    if (this.isOrderPreserved(this.Source.Order))
    {
      return this.Source;
    }

    var ix = this.indexBased();

    return ix ?? this.naive();
  }

  private IEnumerable<t> indexBased()
  {
    IIndexedSource<t> currentIndex = this.Source;

    for (var i = 0; i < this.OrderKeys.Count; i++)
    {
      // Each key must find an index on the range produced by the previous key; as soon as one
      // fails, the whole index path is abandoned.
      var selectedIdx = this.OrderKeys[i].FindIndex(currentIndex);

      // Only algorithms with ranged scans can deliver items in key order.
      if (selectedIdx == null || !selectedIdx.Definition.Algorithm.supportsRangedScans)
      {
        return null;
      }

      currentIndex = selectedIdx.All(this.OrderKeys[i].Order);
    }

    return currentIndex;
  }

  bool isOrderPreserved(OrderSpec<t> candidate)
  {
    if (candidate == (OrderSpec<t>)null)
    {
      return false;
    }

    // Requires the same keys in the same sequence; a prefix or a different order does not count.
    return candidate.Skeleton.SequenceEqual(this.OrderKeys);
  }

  IEnumerable<t> naive()
  {
    var result = this.OrderKeys[0].OrderBy(this.Source);

    for (var i = 1; i < this.OrderKeys.Count; i++)
    {
      // Later keys only break ties left by the earlier ones.
      result = this.OrderKeys[i].ThenBy(result);
    }

    return result;
  }


  protected override QuerySource<t> Clone(QuerySource<t> newSource)
  {
    Argument.NotNull<QuerySource<t>>(newSource, "newSource");
    return new OrderedSource<t>(newSource, this.OrderKeys);
  }

  public override OrderSpec<t> Order
  {
    get
    {
      if (this.order == (OrderSpec<t>)null)
      {
        // Created lazily once and cached, so the same OrderSpec instance is returned each time.
        this.order = new OrderSpec<t>(this);
      }

      return this.order;
    }
  }
}
