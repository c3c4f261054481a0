using System;
using System.IO;
using System.Text;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using C1.LiveLinq.Indexing.Search;
using System.Runtime;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Indexing.Search {
  /// <summary>
  /// Specifies the result of an index query.
  /// </summary>
  /// <typeparam name="T">Generic parameter that indicates the type of element in the source object.</typeparam>
  /// <typeparam name="TKey">Generic parameter that indicates the type of key defined by the first level index.</typeparam>
  public abstract class IndexQuery<T, TKey> : IndexQuery<T>
  {
    internal IndexQuery()
    {
    }

    /// <summary>
    /// Executes the query and groups the result with the key defined for the first level index.
    /// </summary>
    /// <returns>A <see cref="GroupingQuery{TKey, T}"/> result.</returns>
    public virtual GroupingQuery<TKey, T> GroupByKey()
    {
      // Reached only when a derived query does not override it; the failure depends on whether the
      // index algorithm supports grouping.
      throw EnumValidator.Throw(this.ParentScanner.Definition.Algorithm.GroupingSupported);
    }

    internal abstract IIndexScanner<T, TKey> ParentScanner { get; }

    internal override bool CanGroupByKey
    {
      get
      {
        // Grouping by key is possible only when the algorithm of this query's index supports it.
        return this.Definition2.Algorithm.GroupingSupported;
      }
    }

    internal sealed override IIndexScanner<T> GetScanner()
    {
      return this.ParentScanner;
    }

    public sealed override GroupingQuery<T> GroupByUntypedKey()
    {
      // Wraps the typed grouping so callers without TKey can still enumerate groups and read their
      // order.
      return new KeyedGroupingQuery(this.GroupByKey());
    }

    #region Group wrapper

    class KeyedGroupingQuery : GroupingQuery<T>, System.Collections.IEnumerable
    {
      GroupingQuery<TKey, T> source;

      public KeyedGroupingQuery(GroupingQuery<TKey, T> source)
      {
        this.source = source;
      }

      internal override IndexQuery<T> Query
      {
        get
        {
          return this.source.Query;
        }
      }

      OrderSpec<IndexedGroup<T>> orderCache;

      internal override OrderSpec<IndexedGroup<T>> Order
      {
        get
        {
          // Built once on first use and cached; if the source has no order it stays null and is
          // checked again on the next call.
          if (this.orderCache == null && this.source.Order != null)
          {
            var keys = new OrderKey<IndexedGroup<T>>[this.source.Order.Keys.Count];

            // Each typed key selector takes IndexedGroup<TKey, T>; it is rebuilt over a parameter
            // of the untyped group type, and the parameter is cast back to the typed group before
            // the original body runs.
            var p = System.Linq.Expressions.Expression.Parameter(typeof(IndexedGroup<T>), "g");
            var cast = System.Linq.Expressions.Expression.Convert(p, typeof(IndexedGroup<TKey, T>));

            for (int i = 0; i < keys.Length; i++)
            {
              var definition = this.source.Order.Keys[i].KeySelector;
              var body = definition.Body.Replace(definition.Parameters[0], cast);

              // Create keeps each key's settings and swaps in the untyped selector, so the group
              // sort order carries over in the same key sequence.
              keys[i] = this.source.Order.Keys[i].Create<IndexedGroup<T>>(Lambda.Function(body, p));
            }

            this.orderCache = new OrderSpec<IndexedGroup<T>>(keys);
          }

          return this.orderCache;
        }
      }

      public override IEnumerator<IndexedGroup<T>> GetEnumerator()
      {
        // Each source group is an IndexedGroup<TKey, T>, so it is yielded as IndexedGroup<T> as
        // is.
        foreach (var key in source) yield return key;
      }

      System.Collections.IEnumerator
      System.Collections.IEnumerable.GetEnumerator()
      {
        return GetEnumerator();
      }
    }  

    #endregion
  }
}
