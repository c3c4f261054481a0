/*
 * Abstract base for an index over items of T that also acts as its own top-level scanner. Each
 * public search or join method checks its reference arguments with Argument.NotNull and then
 * forwards to an internal Core method that a concrete index supplies. The range searches and
 * FindStartingWith have virtual defaults that throw the result of EnumValidator.NotSupported, so
 * they work only where a concrete index overrides them. Through the explicit IIndexScanner
 * members, the index is its own Definition and has no parent scanner. Item and key counts come
 * from members that the concrete index maintains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Re = C1.LiveLinq.Indexing.EMIndexing;
using System.Globalization;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Indexing {
  /// <summary>
  /// As an IndexDefinition&lt;T&gt;, every index carries its own key selector, uniqueness flag and
  /// locale. As an IIndexScanner&lt;T&gt;, searches can start from the index itself.
  /// </summary>
  public abstract class Index<T> : IndexDefinition<T>, IIndexScanner<T>
  {
    /// <summary>
    /// Only types in this assembly can derive. The base constructor rejects a null keySelector and
    /// replaces a null locale with the current culture.
    /// </summary>
    internal Index(LambdaExpression keySelector, bool keyIsUnique, CultureInfo locale)
      : base(keySelector, keyIsUnique, locale) { }

    internal abstract void Rebuild();

    #region Count & counting, aggregates

    /// <summary>
    /// A root scanner describes its own index, and its null ParentScanner marks the top of a
    /// scanner chain.
    /// </summary>
    IndexDefinition<T> IIndexScanner<T>.Definition => this;

    IIndexScanner<T> IIndexScanner<T>.ParentScanner => null;

    /// <summary>
    /// The public count is the internal EntryCount that each concrete index keeps up to date.
    /// </summary>
    public int ItemCount => this.EntryCount;
    internal abstract int EntryCount { get; }

    public abstract int KeyCount { get; }

    #endregion Count & counting, aggregates

    #region Item enumeration (IIndexScanner methods, indexing-only methods)

    /// <summary>
    /// The requested order goes unchanged to CreateAllQuery, and that method builds the query over
    /// every entry.
    /// </summary>
    IndexQuery<T> IIndexScanner<T>.All(Order order) {
      return CreateAllQuery(order);
    }
    internal abstract IndexQuery<T> CreateAllQuery(Order order);

    #endregion Item enumeration (IIndexScanner methods, indexing-only methods)

    #region Scanner methods (searching)

    /// <summary>
    /// No null check happens here, so how a null key is treated depends on the concrete HasKey.
    /// </summary>
    public bool ContainsKey(object key) {
      return this.HasKey(key);
    }

    internal abstract bool HasKey(object key);

    /// <summary>
    /// A null key also passes straight through, to FindCore.
    /// </summary>
    public IndexQuery<T> Find(object key) {
      return this.FindCore(key);
    }
    internal abstract IndexQuery<T> FindCore(object key);

    /// <summary>
    /// Only the collection itself is checked for null, not the keys it yields.
    /// </summary>
    public IndexQuery<T> FindKeys(IEnumerable keys, Order order) {
      Argument.NotNull(keys, "keys");
      return this.FindKeysCore(keys, order);
    }
    internal abstract IndexQuery<T> FindKeysCore(IEnumerable keys, Order order);

    public IndexQuery<T> FindGreater(object key, bool inclusive, Order order) {
      return this.FindGreaterCore(key, inclusive, order);
    }
    /// <summary>
    /// This default is used by any index that does not override it, so a range search on such an
    /// index throws instead of returning a query.
    /// </summary>
    internal virtual IndexQuery<T> FindGreaterCore(object key, bool inclusive, Order order) {
      throw EnumValidator.NotSupported(Algorithm.SupportsRangeSearch);
    }

    public IndexQuery<T> FindLess(object key, bool inclusive, Order order) {
      return this.FindLessCore(key, inclusive, order);
    }
    internal virtual IndexQuery<T> FindLessCore(object key, bool inclusive, Order order) {
      throw EnumValidator.NotSupported(Algorithm.SupportsRangeSearch);
    }

    public IndexQuery<T> FindBetween(object min, bool minInclusive, object max, bool maxInclusive, Order order) {
      return this.FindBetweenCore(min, minInclusive, max, maxInclusive, order);
    }
    internal virtual IndexQuery<T> FindBetweenCore(object min, bool minInclusive, object max, bool maxInclusive, Order order) {
      throw EnumValidator.NotSupported(Algorithm.SupportsRangeSearch);
    }

    /// <summary>
    /// A null prefix is rejected, but keyPredicate is not checked and may reach the core method as
    /// null.
    /// </summary>
    public IndexQuery<T, string> FindStartingWith(string value, Func<string, bool> keyPredicate, Order order) {
      Argument.NotNull(value, "value");
      return this.FindStartingWithCore(value, keyPredicate, order);
    }
    internal virtual IndexQuery<T, string> FindStartingWithCore(string value, Func<string, bool> keyPredicate, Order order) {
      throw EnumValidator.NotSupported(Algorithm.SupportsStartingWith);
    }

    #endregion Scanner methods (searching)

    #region Joins

    /// <summary>
    /// The source elements are not indexed, so keySelector extracts from each T2 the value that is
    /// looked up in this index. The op argument is passed on without validation.
    /// </summary>
    public IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op) {
      Argument.NotNull(source, "source");
      Argument.NotNull(keySelector, "keySelector");
      Argument.NotNull(resultSelector, "resultSelector");
      return this.JoinCore(source, keySelector, resultSelector, op);
    }

    internal abstract IEnumerable<TResult> JoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op);

    /// <summary>
    /// The other side is already a scanner, so no key selector is taken; the core method matches
    /// the two indexes directly.
    /// </summary>
    public IEnumerable<TResult> Join<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator op) {
      Argument.NotNull(source, "source");
      Argument.NotNull(resultSelector, "resultSelector");
      return this.JoinCore(source, resultSelector, op);
    }

    internal abstract IEnumerable<TResult> JoinCore<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator op);

    public IEnumerable<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector) {
      Argument.NotNull(source, "source");
      Argument.NotNull(resultSelector, "resultSelector");
      return this.GroupJoinCore(source, resultSelector);
    }
    internal abstract IEnumerable<TResult> GroupJoinCore<T2, TResult>(IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector);

    /// <summary>
    /// The two GroupJoin overloads over a plain sequence differ only in the result selector's
    /// shape. This one receives the matching index items for each source element, while the next
    /// receives the matching source elements for each index item. C# picks between them by the
    /// selector's delegate type.
    /// </summary>
    public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector) {
      Argument.NotNull(source, "source");
      Argument.NotNull(keySelector, "keySelector");
      Argument.NotNull(resultSelector, "resultSelector");
      return this.GroupJoinCore(source, keySelector, resultSelector);
    }

    public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector) {
      Argument.NotNull(source, "source");
      Argument.NotNull(keySelector, "keySelector");
      Argument.NotNull(resultSelector, "resultSelector");
      return this.GroupJoinCore(source, keySelector, resultSelector);
    }

    /// <summary>
    /// The core pair mirrors the two public overloads above, one for each result selector shape.
    /// </summary>
    internal abstract IEnumerable<TResult> GroupJoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector);
    internal abstract IEnumerable<TResult> GroupJoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector);
    #endregion Joins
  }
}
