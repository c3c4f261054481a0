/*
 * Abstract base for query-tree nodes. It stores the operator type and two optimizer flags, and
 * supplies defaults of no index query, indexes derived from that query, and no known order. Its
 * IQueryNode methods build filter, ordering and key nodes over the current node. Snapshot hands
 * the node to OrderingOptimizer, and ToString renders it as XML.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization.LogicalOperators;

internal abstract class QuerySource<T> : IIndexedSource<T>, IEnumerable<T>, IOrderedSequence<T>, IOperatorNode, IQueryNode
{
  bool optimized;
  bool orderIsRemoved;

  public abstract IEnumerator<T> GetEnumerator();

  public OperatorType OpType { get; private set; }

  Type IOperatorNode.ItemType
  {
    get { return typeof(T); }
  }

  /// <summary>
  /// The default offers no index query, so Indexes falls back to an empty collection.
  /// </summary>
  public virtual IndexQuery<T> CreateIndexQuery()
  {
    return null;
  }

  public virtual ScannerCollection<T> Indexes
  {
    get
    {
      // Calls CreateIndexQuery on every access; for OrderedSource that may rebuild its skeleton.
      IIndexedSource<T> indexQuery = this.CreateIndexQuery();

      if (indexQuery == null)
      {
        return ScannerCollection<T>.Empty;
      }

      return indexQuery.Indexes;
    }
  }

  protected QuerySource(OperatorType type)
  {
    this.OpType = type;
  }

  IEnumerator IEnumerable.GetEnumerator()
  {
    return ((IEnumerable<T>)this).GetEnumerator();
  }

  public bool IsOptimized
  {
    get { return this.optimized; }
    set { this.optimized = value; }
  }

  public bool OrderIsRemoved
  {
    get { return this.orderIsRemoved; }
    set { this.orderIsRemoved = value; }
  }

  public QuerySource<T> Snapshot()
  {
    // The as cast yields null if the optimizer returns something other than a QuerySource<T>.
    return OrderingOptimizer.Instance.Optimize(this, false) as QuerySource<T>;
  }

  public override string ToString()
  {
    return this.ToXml().ToString();
  }

    public virtual OrderSpec<T> Order
    {
        // Null means no known order: OrderedSource then never treats the source as pre-sorted, and
        // ProjectedSource reports no order.
        get { return null; }
    }

    IWhereNode IQueryNode.Where(LambdaExpression predicate, ViewOrderMode order)
    {
        // Only an OrderDescriptor carries explicit keys; Preserved, PartiallyPreserved and null
        // all give a null orderX.
        var orderForLogicalSource = order as OrderDescriptor;

        OrderSpec<T> orderX = (orderForLogicalSource != null)
                         ? new OrderSpec<T>(orderForLogicalSource.Keys.Cast<OrderKey<T>>())
                         : null;

        var logicalPredicate = new Function<T, bool>(predicate);

        // Reference comparison with the singleton, so PartiallyPreserved counts as not logically
        // ordered.
        Boolean logicallyOrdered = object.ReferenceEquals(order, ViewOrderMode.Preserved);

        return new FilterQuery<T>(this, logicalPredicate, logicallyOrdered, orderX);
    }

    IOrderByNode IQueryNode.OrderBy(IList<IKeyComponent> keys)
    {
        // An empty key list makes the OrderedSource constructor throw ArgumentException.
        return new OrderedSource<T>(this, keys.Cast<OrderKey<T>>());
    }

    IKeyComponent IQueryNode.CreateOrderingKey(LambdaExpression selector, C1.LiveLinq.Order order)
    {
        // The key type depends on the selector's result type, so OrderKey<T, TKey> is built by
        // reflection; true means ascending.
        Type keyType = typeof (OrderKey<,>).MakeGenericType(new[] {typeof (T), selector.Body.Type});
        return keyType.CreateInstance<IKeyComponent>(selector, order == C1.LiveLinq.Order.Ascending);
    }
}
