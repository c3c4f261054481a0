using System.Collections;
using System.Collections.Generic;

namespace C1.LiveLinq.Indexing.Search
{
	/// <summary>
	/// Defines result of a query with grouping applied.
	/// </summary>
	/// <typeparam name="T">Type of the source collection elements.</typeparam>
	/// <typeparam name="TKey">Type of the grouping key.</typeparam>
	public abstract class GroupingQuery<TKey, T> : IOrderedSequence<IndexedGroup<TKey, T>>, IEnumerable<IndexedGroup<TKey, T>>
	{
		/// <summary>
		/// Note the type parameter order: the key type comes first.
		/// </summary>
		internal abstract IndexQuery<T, TKey> Query { get; }
		internal abstract OrderSpec<IndexedGroup<TKey, T>> Order { get; }

		public abstract IEnumerator<IndexedGroup<TKey, T>> GetEnumerator();

		/// <summary>
		/// The internal constructor keeps subclasses inside this assembly.
		/// </summary>
		internal GroupingQuery()
		{ }

		OrderSpec<IndexedGroup<TKey, T>> IOrderedSequence<IndexedGroup<TKey, T>>.Order
		{ get { return Order; } }

		/// <summary>
		/// The non-generic enumerator forwards to the abstract generic one, so subclasses implement
		/// only one.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator()
		{ return ((IEnumerable<IndexedGroup<TKey, T>>)this).GetEnumerator(); }
	}


	/// <summary>
	/// Defines result of a query with grouping applied.
	/// </summary>
	/// <typeparam name="T">Type of the source collection elements.</typeparam>
	public abstract class GroupingQuery<T> : IOrderedSequence<IndexedGroup<T>>, IEnumerable<IndexedGroup<T>>
	{
		internal abstract IndexQuery<T> Query { get; }
		internal abstract OrderSpec<IndexedGroup<T>> Order { get; }

		internal GroupingQuery()
		{ }

		public abstract IEnumerator<IndexedGroup<T>> GetEnumerator();

		OrderSpec<IndexedGroup<T>> IOrderedSequence<IndexedGroup<T>>.Order
		{ get { return Order; } }

		IEnumerator IEnumerable.GetEnumerator()
		{ return ((IEnumerable<IndexedGroup<T>>)this).GetEnumerator(); }
	}
}
