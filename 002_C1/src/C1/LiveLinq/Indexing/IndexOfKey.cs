/*
 * Index<T, TKey> is an abstract typed index that does no searching itself. Every query and join,
 * whether reached through untyped object-keyed overrides, the public typed IIndexScanner members
 * or the explicit IJoinableIndex members, is delegated to RootScanner, which a derived class must
 * supply. The untyped paths cast their keys to TKey first, while the typed paths pass arguments
 * through unchanged. The key selector is kept once and exposed through three properties.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

namespace C1.LiveLinq.Indexing
{
	/// <summary>
	/// An index whose keys are of type TKey. Searches and joins go to the tree that holds all keys
	/// of the index (RootScanner).
	/// </summary>
	/// <typeparam name="T">The type of the indexed items.</typeparam>
	/// <typeparam name="TKey">The type of the key.</typeparam>
	public abstract class Index<T, TKey> : Index<T>, IIndexScanner<T, TKey>, IJoinableIndex<T, TKey>
	{
		/// <summary>
		/// The compiled key selector given to the constructor. KeySelectorFunc, KeyScanner and
		/// KeyValue all return this same instance.
		/// </summary>
		internal readonly Function<T, TKey> keyFunction;

		/// <summary>
		/// The base receives only the selector's expression, uniqueness flag and locale. The
		/// Function object itself is stored here, so typed access can use it.
		/// </summary>
		internal Index(Function<T, TKey> keySelector, bool keyIsUnique, CultureInfo locale)
			: base(keySelector.Expression, keyIsUnique, locale)
		{
			keyFunction = keySelector;
		}

		internal Function<T, TKey> KeySelectorFunc
		{
			get { return keyFunction; }
		}

		internal Function<T, TKey> KeyScanner
		{
			get { return keyFunction; }
		}

		internal override object KeyValue
		{
			get { return keyFunction; }
		}

		/// <summary>
		/// The tree that holds every key of the index.
		/// </summary>
		internal abstract IJoinableIndex<T, TKey> RootScanner { get; }

		/// <summary>
		/// This hides the base member with new rather than overriding it. It counts by walking
		/// every entry of the root tree, so each call costs time proportional to the index size.
		/// Unordered is used because order cannot change a count.
		/// </summary>
		internal new virtual int ItemCount
		{
			get { return RootScanner.All(Order.Unordered).Count(); }
		}

		/// <summary>
		/// This routes the base's EntryCount to the hiding ItemCount. An override of ItemCount in a
		/// subclass therefore also changes EntryCount.
		/// </summary>
		internal override int EntryCount
		{
			get { return ItemCount; }
		}

		internal override IndexQuery<T> CreateAllQuery(Order order)
		{
			return RootScanner.All(order);
		}

		/// <summary>
		/// The cast unboxes exactly. For TKey long, a boxed int 5 throws InvalidCastException. A
		/// null key throws when TKey is a value type.
		/// </summary>
		internal override bool HasKey(object key)
		{
			return RootScanner.ContainsKey((TKey)key);
		}

		internal override IndexQuery<T> FindCore(object key)
		{
			return RootScanner.Find((TKey)key);
		}

		internal override IndexQuery<T> FindKeysCore(IEnumerable keys, Order order)
		{
			// Cast is lazy, so an element of the wrong type throws only when the root tree
			// enumerates it, not here.
			return RootScanner.FindKeys(keys.Cast<TKey>(), order);
		}

		internal override IndexQuery<T> FindGreaterCore(object key, bool inclusive, Order order)
		{
			// The untyped range searches pass a null key predicate, so no extra per-key filter is
			// applied.
			return RootScanner.FindGreater((TKey)key, inclusive, null, order);
		}

		internal override IndexQuery<T> FindLessCore(object key, bool inclusive, Order order)
		{
			return RootScanner.FindLess((TKey)key, inclusive, null, order);
		}

		internal override IndexQuery<T> FindBetweenCore(object min, bool minInclusive, object max, bool maxInclusive, Order order)
		{
			return RootScanner.FindBetween((TKey)min, minInclusive, (TKey)max, maxInclusive, null, order);
		}

		internal override IndexQuery<T, string> FindStartingWithCore(string value, Func<string, bool> keyPredicate, Order order)
		{
			// The prefix is passed as a string with no cast. Whether TKey supports prefix search
			// is left to the root tree.
			return RootScanner.FindStartingWith(value, keyPredicate, order);
		}

		internal override IEnumerable<TResult> JoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op)
		{
			// The untyped key selector is wrapped in a typed one, so the cast to TKey happens for
			// each source item while the join runs.
			return RootScanner.Join(source, x => (TKey)keySelector(x), resultSelector, op);
		}

		internal override IEnumerable<TResult> JoinCore<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator op)
		{
			// When the other scanner is keyed by the same TKey, the typed scanner-to-scanner join
			// is used. Otherwise the root tree's untyped overload handles it.
			var typed = source as IIndexScanner<T2, TKey>;
			if (typed != null)
				return RootScanner.Join(typed, resultSelector, op);
			return RootScanner.Join(source, resultSelector, op);
		}

		internal override IEnumerable<TResult> GroupJoinCore<T2, TResult>(IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			// Same choice as in the join above: the typed group join is used when the key types
			// match, and the untyped one otherwise.
			var typed = source as IIndexScanner<T2, TKey>;
			if (typed != null)
				return RootScanner.GroupJoin(typed, resultSelector);
			return RootScanner.GroupJoin(source, resultSelector);
		}

		internal override IEnumerable<TResult> GroupJoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector)
		{
			// This overload groups this index's items for each source item. The next overload
			// groups source items for each item of this index.
			return RootScanner.GroupJoin(source, x => (TKey)keySelector(x), resultSelector);
		}

		internal override IEnumerable<TResult> GroupJoinCore<T2, TResult>(IEnumerable<T2> source, Func<T2, object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			return RootScanner.GroupJoin(source, x => (TKey)keySelector(x), resultSelector);
		}

		/// <summary>
		/// These virtual JoinSpec overloads may be overridden. The explicit IJoinableIndex members
		/// below call RootScanner directly and do not go through them.
		/// </summary>
		internal virtual IOrderedSequence<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> scanner, JoinSpec<T, T2, TResult> joinSpec)
		{
			return RootScanner.Join(scanner, joinSpec);
		}

		internal virtual IOrderedSequence<TResult> Join<T2, TResult>(IEnumerable<T2> items, Function<T2, TKey> keySelector, JoinSpec<T, T2, TResult> joinSpec)
		{
			return RootScanner.Join(items, keySelector, joinSpec);
		}

		#region IIndexScanner<T, TKey>
		public IndexQuery<T, TKey> All(Order order)
		{
			return RootScanner.All(order);
		}

		public IEnumerable<TKey> Keys(Order order)
		{
			return RootScanner.Keys(order);
		}

		public bool ContainsKey(TKey key)
		{
			return RootScanner.ContainsKey(key);
		}

		public IndexQuery<T, TKey> Find(TKey key)
		{
			return RootScanner.Find(key);
		}

		public IndexQuery<T, TKey> FindKeys(IEnumerable<TKey> keys, Order order)
		{
			// FindKeys is the only public typed member here that checks an argument for null. The
			// others hand their arguments to the root tree unchecked.
			Argument.NotNull(keys, "keys");
			return RootScanner.FindKeys(keys, order);
		}

		public IndexQuery<T, TKey> FindGreater(TKey key, bool inclusive, Func<TKey, bool> keyPredicate, Order order)
		{
			return RootScanner.FindGreater(key, inclusive, keyPredicate, order);
		}

		public IndexQuery<T, TKey> FindLess(TKey key, bool inclusive, Func<TKey, bool> keyPredicate, Order order)
		{
			return RootScanner.FindLess(key, inclusive, keyPredicate, order);
		}

		public IndexQuery<T, TKey> FindBetween(TKey min, bool minInclusive, TKey max, bool maxInclusive, Func<TKey, bool> keyPredicate, Order order)
		{
			return RootScanner.FindBetween(min, minInclusive, max, maxInclusive, keyPredicate, order);
		}

		public IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator op)
		{
			return RootScanner.Join(source, keySelector, resultSelector, op);
		}

		public IEnumerable<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, T2, TResult> resultSelector, JoinOperator op)
		{
			return RootScanner.Join(source, resultSelector, op);
		}

		public IEnumerable<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			return RootScanner.GroupJoin(source, resultSelector);
		}

		public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector)
		{
			return RootScanner.GroupJoin(source, keySelector, resultSelector);
		}

		public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector)
		{
			return RootScanner.GroupJoin(source, keySelector, resultSelector);
		}
		#endregion

		#region IJoinableIndex members
		// Joins planned by the queries reach the index through these; the root tree does the work.
		IOrderedSequence<TResult> IJoinableIndex<T, TKey>.Join<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<T, T2, TResult> spec)
		{
			// Query-planned joins arrive here and go straight to the root tree, so overriding the
			// virtual Join methods above does not change them.
			return RootScanner.Join(source, keySelector, spec);
		}

		IOrderedSequence<TResult> IJoinableIndex<T, TKey>.Join<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, T2, TResult> spec)
		{
			return RootScanner.Join(source, spec);
		}

		IOrderedSequence<TResult> IJoinableIndex<T, TKey>.GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, IEnumerable<T2>, TResult> spec)
		{
			return RootScanner.GroupJoin(source, spec);
		}

		IOrderedSequence<TResult> IJoinableIndex<T, TKey>.GroupJoin<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<IEnumerable<T>, T2, TResult> spec)
		{
			return RootScanner.GroupJoin(source, keySelector, spec);
		}

		IOrderedSequence<TResult> IJoinableIndex<T, TKey>.GroupJoin<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<T, IEnumerable<T2>, TResult> spec)
		{
			return RootScanner.GroupJoin(source, keySelector, spec);
		}
		#endregion
	}
}
