using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

namespace C1.LiveLinq.Indexing
{
	/// <summary>
	/// A collection of indexes.
	/// </summary>
	/// <typeparam name="T">Element type of the collection and the indexes.</typeparam>
	public class IndexCollection<T> : ScannerCollection<T>, IDictionary<LambdaExpression, Index<T>>, ICollection<IIndexScanner<T>>, IIndexRemover<T>, IValidatable
	{
		/// <summary>
		/// The source that newly created indexes are built over. An index is never created through
		/// this collection without it.
		/// </summary>
		readonly IObservableSource<T> source;
		/// <summary>
		/// Keys are matched through ExpressionEqualityComparer with ParametersByIndex, not by
		/// reference, so a separately built but equal selector finds the existing index.
		/// </summary>
		readonly Dictionary<LambdaExpression, Index<T>> items =
			new Dictionary<LambdaExpression, Index<T>>(new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex));

		/// <summary>
		/// Initializes a new instance of the <see cref="IndexCollection{T}"/> class for a
		/// specified source collection.
		/// </summary>
		/// <param name="source">The source collection to index its elements.</param>
		public IndexCollection(IObservableSource<T> source)
		{
			Argument.NotNull(source, "source");
			this.source = source;
		}



		internal override bool IsKeyed { get { return true; } }

		/// <summary>
		/// Returns an index for a given subquery definition if that index exists; otherwise it creates a new index thatn represents
		/// the extression.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the source collection.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the source collection. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <param name="algorithm">Specifies the algorithm for indexing.</param>
		/// <param name="locale">Specifies the culture to use when comparing key values.</param>
		/// <param name="wasCreated">Indicates if a new index has been created. The index is not created if it already exists.</param>
		/// <returns>Index used for the expression.</returns>
		internal override IIndexScanner<T, TKey> GetOrCreateScanner<TKey>(Function<T, TKey> keySelector, bool keyIsUnique, bool onlyOnce,
			IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated)
		{
			// The three arguments are checked before the lookup, so a null argument fails even
			// when a matching index already exists.
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(algorithm, "algorithm");
			Argument.NotNull(locale, "locale");

			wasCreated = false;
			Index<T> index;
			// An existing index is reused, and wasCreated stays false.
			if (this.items.TryGetValue(keySelector.Expression, out index))
			{
				// An onlyOnce request must never share an existing index, so finding one here is
				// an error rather than a reuse.
				if (onlyOnce)
				{ throw ErrorFactory.CreateInvalidLambda(keySelector.Expression); }
				// The cast assumes the index stored under this expression was built with the same
				// TKey; otherwise it throws InvalidCastException.
				return (Index<T, TKey>)index;
			}

			var newIndex = algorithm.CreateIndexCore(this.source, keySelector, keyIsUnique, locale);
			// This is set before registration, but a failed registration throws, so callers never
			// see true for an index that was not added.
			wasCreated = true;
			RegisterIndex(newIndex);
			return newIndex;
		}



		/// <summary>
		/// Adds to the dictionary first, so a duplicate is rejected before any handler is attached
		/// or the version moves.
		/// </summary>
		internal void RegisterIndex<TKey>(Index<T, TKey> index)
		{
			// Dictionary.Add throws ArgumentException on an equal key; that is turned into the
			// invalid-lambda error for the expression.
			try
			{ items.Add(index.KeyScanner.Expression, index); }
			catch (ArgumentException)
			{ throw ErrorFactory.CreateInvalidLambda(index.KeyScanner.Expression); }
			SetupNewItem(index);
			// The version is bumped before listeners are told, so handlers see the new version.
			this.version++;
			this.OnCommonChanged(index, IndexState.Clean);
		}

		/// <summary>
		/// The index on the key, created if there is none.
		/// </summary>
		internal Index<T> GetOrCreate<TKey>(Function<T, TKey> keySelector)
		{
			bool wasCreated;
			return (Index<T>)GetOrCreateScanner(keySelector, false, false, IndexingAlgorithm.RedBlackTree, CultureInfo.CurrentCulture, out wasCreated);
		}

		public new Index<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			return (Index<T, TKey>)base.Add(keySelector);
		}

		/// <summary>
		/// Adds a new subindex of this index with the restriction on unique keys.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnque">Determines wither the subquery selects a unque key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unque key for each element of the parent index. If no unque key is provided for an
		/// element, the exception is thrown. If set to <see langword="false"/>, a subexpression that does not produce unque keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <returns>A newly created subindex of this index</returns>
		public new Index<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnque)
		{
			return (Index<T, TKey>)base.Add(keySelector, keyIsUnque);
		}

		void SetupNewItem(IndexDefinition<T> item)
		{ item.Changed += this.OnItemChanged; }

		void TeardownItem(IndexDefinition<T> item)
		{ item.Changed -= this.OnItemChanged; }

		/// <summary>
		/// Forwards every change of a registered index as a change of this collection, with a
		/// version bump.
		/// </summary>
		void OnItemChanged(object sender, IndexChangeEventArgs<T> e)
		{
			this.version++;
			OnCommonChanged(e.Definition, e.Kind);
		}

		/// <summary>
		/// Removal path. It detaches first, so the removed index no longer reaches OnItemChanged,
		/// then reports the index as Dirty.
		/// </summary>
		void OnCommonChanged(Index<T> item)
		{
			TeardownItem(item);
			version++;
			OnCommonChanged(item, IndexState.Dirty);
		}


		/// <summary>
		/// Removes a given index.
		/// </summary>
		/// <param name="keySelector">An expression that produces an index to remove.</param>
		/// <returns><c>true</c> if the given index has been removed, otherwise <c>false</c>.</returns>
		public override bool Remove(LambdaExpression keySelector)
		{
			Index<T> index;
			// A null key makes Dictionary.TryGetValue throw ArgumentNullException.
			if (!items.TryGetValue(keySelector, out index))
			{
				return false;
			}

			// Removed from the dictionary before notifying, so handlers already see the collection
			// without it.
			items.Remove(keySelector);
			OnCommonChanged(index);
			return true;
		}


		/// <summary>
		/// Removes a given index.
		/// </summary>
		/// <param name="index">Index to remove.</param>
		/// <returns><c>true</c> if the given index has been removed, otherwise <c>false</c>.</returns>
		public bool Remove(Index<T> index)
		{
			if (index == null)
			{ return false; }

			var keyExpression = index.KeySelector;
			var existingIndex = this.Find(keyExpression);
			if (existingIndex == null)
			{ return false; }
			// Only the very instance registered under its key is removed; a different index with
			// an equal selector returns false.
			if (!ReferenceEquals(index, existingIndex))
			{ return false; }

			items.Remove(index.KeySelector);
			OnCommonChanged(index);
			return true;
		}

		/// <summary>
		/// A null scanner throws; a scanner that is not an Index&lt;T&gt; returns false.
		/// </summary>
		bool ICollection<IIndexScanner<T>>.Remove(IIndexScanner<T> scanner)
		{
			Argument.NotNull(scanner, "scanner");
			var i = scanner as Index<T>;
			if (i == null)
			{ return false; }
			return Remove(i);
		}

		internal override bool RemoveDefinition(IndexDefinition<T> item)
		{ return Remove(item as Index<T>); }

		/// <summary>
		/// Returns an existing index for a given subexpression or <c>null</c>
		/// if no index has been defined yet for the subexpression.
		/// </summary>
		/// <param name="keySelector">A lambda expression of a subquery to search.</param>
		/// <returns>Existing index for a subquery expression, of <c>null</c>
		/// if no index has been defined for the subquery expression yet.</returns>
		internal override IIndexScanner<T> FindScanner(LambdaExpression keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			Index<T> index;
			// A missing key leaves index at null, which is returned.
			items.TryGetValue(keySelector, out index);
			return index;
		}


		/// <summary>
		/// Returns an existing index for a given subexpression or <c>null</c>
		/// if no index has been defined yet for the subexpression.
		/// </summary>
		public new Index<T> Find(LambdaExpression keySelector)
		{
			return (Index<T>)FindScanner(keySelector);
		}

		public new Index<T, TKey> Find<TKey>(Expression<Func<T, TKey>> keySelector)
		{ return (Index<T, TKey>)FindScanner(keySelector); }

		public override void Clear()
		{
			if (items.Count == 0)
			{ return; }

			// Keys are copied first because Remove changes the dictionary, and enumerating it live
			// would throw InvalidOperationException. Each removal raises its own Dirty
			// notification.
			foreach (var expression in items.Keys.ToArray())
			{
				Remove(expression);
			}
		}

		void ICollection<IIndexScanner<T>>.Clear()
		{ Clear(); }

		public override int Count
		{ get { return items.Count; } }

		/// <summary>
		/// Calls are compiled away unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		internal void Validate()
		{
			foreach (var index in items.Values)
			{ }
		}

		void IValidatable.Validate()
		{ }

		/// <summary>
		/// Iterates the live dictionary, so adding or removing an index during enumeration throws.
		/// </summary>
		public override IEnumerator<IIndexScanner<T>> GetEnumerator()
		{
			foreach (var index in items.Values)
			{ yield return index; }
		}

		IEnumerator<KeyValuePair<LambdaExpression, Index<T>>> IEnumerable<KeyValuePair<LambdaExpression, Index<T>>>.GetEnumerator()
		{ return items.GetEnumerator(); }

		IEnumerator IEnumerable.GetEnumerator()
		{ return GetEnumerator(); }

		internal override bool ContainsScanner(IIndexScanner<T> item)
		{
			Argument.NotNull(item, "scanner");
			var index = item as Index<T>;
			if (index == null)
			{ return false; }
			// ContainsValue is a linear scan over all indexes.
			return items.ContainsValue(index);
		}

		void ICollection<KeyValuePair<LambdaExpression, Index<T>>>.Add(KeyValuePair<LambdaExpression, Index<T>> item)
		{ ((IDictionary<LambdaExpression, Index<T>>)this).Add(item.Key, item.Value); }

		bool ICollection<KeyValuePair<LambdaExpression, Index<T>>>.Contains(KeyValuePair<LambdaExpression, Index<T>> item)
		{ return ((ICollection<KeyValuePair<LambdaExpression, Index<T>>>)items).Contains(item); }

		void ICollection<KeyValuePair<LambdaExpression, Index<T>>>.CopyTo(KeyValuePair<LambdaExpression, Index<T>>[] array, int arrayIndex)
		{ ((ICollection<KeyValuePair<LambdaExpression, Index<T>>>)items).CopyTo(array, arrayIndex); }

		bool ICollection<KeyValuePair<LambdaExpression, Index<T>>>.IsReadOnly
		{ get { return false; } }

		bool ICollection<KeyValuePair<LambdaExpression, Index<T>>>.Remove(KeyValuePair<LambdaExpression, Index<T>> item)
		{ if (((ICollection<KeyValuePair<LambdaExpression, Index<T>>>)items).Remove(item)) { OnCommonChanged(item.Value); return true; } else { return false; } }

		/// <summary>
		/// Indexes can only be created by this collection, which binds them to the source, so an
		/// externally built index cannot be added.
		/// </summary>
		void IDictionary<LambdaExpression, Index<T>>.Add(LambdaExpression key, Index<T> value)
		{ throw new NotSupportedException(); }

		bool IDictionary<LambdaExpression, Index<T>>.ContainsKey(LambdaExpression key)
		{ return items.ContainsKey(key); }

		ICollection<LambdaExpression> IDictionary<LambdaExpression, Index<T>>.Keys
		{ get { return items.Keys; } }

		/// <summary>
		/// Goes through Find, so a null key throws through Argument.NotNull instead of Dictionary's
		/// own exception.
		/// </summary>
		bool IDictionary<LambdaExpression, Index<T>>.TryGetValue(LambdaExpression key, out Index<T> value)
		{ value = Find(key); return value != null; }

		ICollection<Index<T>> IDictionary<LambdaExpression, Index<T>>.Values
		{ get { return items.Values; } }

		/// <summary>
		/// Unlike Find, a missing key throws KeyNotFoundException.
		/// </summary>
		public Index<T> this[LambdaExpression key]
		{ get { return items[key]; } }

		Index<T> IDictionary<LambdaExpression, Index<T>>.this[LambdaExpression key]
		{ get { return this[key]; } set { throw new NotSupportedException(); } }
	}
}
