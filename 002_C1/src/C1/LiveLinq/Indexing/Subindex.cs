using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;

namespace C1.LiveLinq.Indexing
{
	/// <summary>
	/// Represents a construct that can have a sub-query.
	/// </summary>
	/// <typeparam name="T">Type of the elements in the collection.</typeparam>
	public abstract class Subindex<T> : IndexDefinition<T>
	{
		IndexDefinition<T> parent;
		int ordinal;


		internal abstract IIndexScanner<T> CreateScanner(IndexQuery<T> query);


		/// <summary>
		/// Gets the containing index or another sub-query containing this query.
		/// </summary>
		public IndexDefinition<T> Parent
		{
			get { return this.parent; }
			protected internal set { this.parent = value; }
		}


		/// <summary>
		/// The constructor rejects a null parent, so this is true only after Parent is cleared
		/// through its setter.
		/// </summary>
		internal bool IsRoot2
		{ get { return Parent == null; } }

		/// <summary>
		/// Reads and writes the ordinal field.
		/// </summary>
		internal int Depth
		{
			get { return this.ordinal; }
			set { this.ordinal = value; }
		}

		/// <summary>
		/// The subindex's position among its parent's subindexes, under the names that the
		/// indexes and queries use.
		/// </summary>
		internal int __siNum
		{
			get { return this.ordinal; }
			set { this.ordinal = value; }
		}

		internal int Index
		{
			get { return this.ordinal; }
		}

		internal int Position
		{
			get { return this.ordinal; }
		}

		/// <summary>
		/// Whether the subindex is under another subindex rather than under the root index.
		/// </summary>
		internal bool IsCompound
		{
			get { return Parent is Subindex<T>; }
		}

		internal string Name
		{
			get { return KeySelector.ToString(); }
		}



		internal Subindex(LambdaExpression keySelector, IndexDefinition<T> definingExpression, bool capturedOnce, CultureInfo locale)
			: base(keySelector, capturedOnce, locale)
		{
			// A null parent is rejected; the error names it "parent".
			Argument.NotNull(definingExpression, "parent");
			Parent = definingExpression;
		}


		/// <summary>
		/// Delegates the subindex creation request to the parent query.
		/// </summary>
		internal override Subindex<T, TKey> AddSubindex<TKey>(IndexDefinition<T> parent, Function<T, TKey> keySelector, bool keyIsUnique, IndexingAlgorithm algorithm, bool onlyOnce, CultureInfo locale, out bool wasCreated)
		{
			// Each level forwards to its own parent and passes the requesting definition on
			// unchanged, so the one that finally creates the subindex still knows who asked for
			// it.
			return Parent.AddSubindex<TKey>(parent, keySelector, keyIsUnique, algorithm, onlyOnce, locale, out wasCreated);
		}

		internal override bool RemoveSubindex(Subindex<T> definition)
		{
			Argument.NotNull(definition, "definition");
			// Removal is forwarded up the same chain as creation.
			return Parent.RemoveSubindex(definition);
		}
	}


	/// <summary>
	/// Represents an abstract subindex key type.
	/// </summary>
	/// <typeparam name="T">Type of the elements in a collection.</typeparam>
	/// <typeparam name="TKey">Type of the subquery key.</typeparam>
	public abstract class Subindex<T, TKey> : Subindex<T>
	{
		internal readonly Function<T, TKey> keyFunction;


		/// <summary>
		/// Gets an expression that provides key for each element.
		/// </summary>
		public Expression<Func<T, TKey>> KeySelector
		{ get { return keyFunction.Expression; } }

		internal Function<T, TKey> KeySelectorFunc
		{ get { return keyFunction; } }


		/// <summary>
		/// Returns the Function wrapper itself, not a computed key.
		/// </summary>
		internal override object KeyValue
		{ get { return this.keyFunction; } }


		/// <summary>
		/// The base constructor gets the lambda form, while the typed Function is kept for key
		/// evaluation.
		/// </summary>
		internal Subindex(Function<T, TKey> keySelector, IndexDefinition<T> definingExpression, bool capturedOnce, CultureInfo locale)
			: base(keySelector.AsLambdaSafe("keySelector"), definingExpression, capturedOnce, locale)
		{ this.keyFunction = keySelector; }


		/// <summary>
		/// Double dispatch: the query decides which scanner serves this subindex.
		/// </summary>
		internal override IIndexScanner<T> CreateScanner(IndexQuery<T> query)
		{ return query.Subindex(this); }
	}


	/// <summary>
	/// A colleciton of subindexes.
	/// </summary>
	/// <typeparam name="T">Collection element type.</typeparam>
	public sealed class SubindexCollection<T> : IList<Subindex<T>>, IIndexRemover<T>
	{
		/// <summary>
		/// Used by dynamic invocation of generic method.
		/// </summary>
		static readonly RuntimeMethodHandle AddSubindexLateBoundHandle =
			typeof(SubindexCollection<T>).GetMethod("AddSubindexLateBound", BindingFlags.Instance | BindingFlags.NonPublic).MethodHandle;


		readonly IndexDefinition<T> parent;
		/// <summary>
		/// Ordered by creation. Lookups scan it linearly, so the first equal selector wins.
		/// </summary>
		internal readonly List<Subindex<T>> items;


		internal SubindexCollection(IndexDefinition<T> parent)
		{
			this.parent = parent;
			// Starts with room for two subindexes.
			this.items = new List<Subindex<T>>(2);
		}


		/// <summary>
		/// Adds a new subindex of this index.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <param name="algorithm">Specifies the indexing algorithm to use.</param>
		/// <param name="locale">Specifies the culture to use when comparing key values.</param>
		/// <returns>A newly created subindex of this index.</returns>
		internal Subindex<T, TKey> AddSubindex<TKey>(Function<T, TKey> keySelector, bool keyIsUnique, bool onlyOnce, IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated)
		{
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(algorithm, "algorithm");
			Argument.NotNull(locale, "locale");

			// The parent receives itself as the requester, so a subindex created further up the
			// chain is attributed to this collection's owner.
			return this.parent.AddSubindex(this.parent, keySelector, onlyOnce, algorithm, keyIsUnique, locale, out wasCreated);
		}


		/// <summary>
		/// Adds a new subindex of this query with the restriction on unique keys.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <param name="algorithm">Specifies the indexing algorithm to use.</param>
		/// <param name="locale">Specifies the culture to use when comparing key values.</param>
		/// <returns>A newly created subindex of this index.</returns>
		/// <summary>
		/// The subindexes, as the parent definition keeps them.
		/// </summary>
		internal List<Subindex<T>> __InnerList
		{
			get { return items; }
		}

		/// <summary>
		/// The subindex on the key, created if there is none.
		/// </summary>
		internal Subindex<T, TKey> GetOrCreate<TKey>(Function<T, TKey> keySelector)
		{
			bool wasCreated;
			return AddSubindex(keySelector, false, false, IndexingAlgorithm.RedBlackTree, CultureInfo.CurrentCulture, out wasCreated);
		}

		/// <summary>
		/// The subindex on the key selector, if there is one; none is created here, so
		/// isTemporary stays false.
		/// </summary>
		internal Subindex<T> FindExisting(LambdaExpression keySelector, ref bool isTemporary)
		{
			isTemporary = false;
			return Find(keySelector);
		}

		public Subindex<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique, bool onlyOnce, IndexingAlgorithm algorithm, CultureInfo locale)
		{
			bool wasCreated;
			return AddSubindex(keySelector.ToFunc(), keyIsUnique, onlyOnce, algorithm, locale, out wasCreated);
		}


		/// <summary>
		/// Adds a new subindex of this index.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <param name="locale">Specifies the culture to use when comparing key values.</param>
		/// <returns>A newly created subindex of this index.</returns>
		public Subindex<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique, bool onlyOnce, CultureInfo locale)
		{ return Add(keySelector, keyIsUnique, onlyOnce, IndexedQueryExtensions.GetIndexingAlgorithm(keySelector, keyIsUnique), locale); }


		/// <summary>
		/// Adds a new subindex of this index.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <returns>A newly created subindex of this index.</returns>
		public Subindex<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique, bool onlyOnce)
		{ return Add(keySelector, keyIsUnique, onlyOnce, this.parent.Locale); }


		/// <summary>
		/// Adds a new subindex of this collection with the restriction on unique keys.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <returns>A newly created subindex of this index.</returns>
		public Subindex<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique)
		{ return Add(keySelector, keyIsUnique, false); }


		/// <summary>
		/// Adds a new subindex of this collection with the standard indexing algorithm.
		/// </summary>
		/// <typeparam name="TKey">The type of the subquery key.</typeparam>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <returns>A newly created subindex of this index.</returns>
		public Subindex<T, TKey> Add<TKey>(Expression<Func<T, TKey>> keySelector)
		{ return Add(keySelector, false); }


		/// <summary>
		/// Always non-unique and not onlyOnce. It uses the thread's current culture, not the
		/// parent's Locale.
		/// </summary>
		internal Subindex<T, TKey> AddWithDefaults<TKey>(Function<T, TKey> keySelector)
		{
			bool wasCreated;
			return AddSubindex(keySelector, false, false, IndexedQueryExtensions.GetIndexingAlgorithm(keySelector.Expression, false), CultureInfo.CurrentCulture, out wasCreated);
		}


		/// <summary>
		/// Reflection target for AddUntyped. It must stay a private instance method with this exact
		/// name, or the static handle lookup finds nothing and the type fails to initialize.
		/// </summary>
		Subindex<T> AddSubindexLateBound<TKey>(Expression<Func<T, TKey>> keySelector, bool keyIsUnique, bool onlyOnce, IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated)
		{
			return AddSubindex(keySelector.ToFunc(), keyIsUnique, onlyOnce, algorithm, locale, out wasCreated);
		}


		internal Subindex<T> AddUntyped(LambdaExpression keySelector, bool keyIsUnique, bool onlyOnce, IndexingAlgorithm algorithm, CultureInfo locale, out bool wasCreated)
		{
			Argument.NotNull(keySelector, "keySelector");
			Argument.NotNull(algorithm, "algorithm");
			Argument.NotNull(locale, "locale");

			// The handle comes from a generic type, so the declaring type handle must be passed.
			// The one-argument GetMethodFromHandle throws ArgumentException for such handles.
			var method = MethodBase.GetMethodFromHandle(AddSubindexLateBoundHandle, typeof(SubindexCollection<T>).TypeHandle) as MethodInfo;
			var arguments = new object[] { keySelector, keyIsUnique, onlyOnce, algorithm, locale, /*wasCreated*/false };
			// TKey is bound from the selector's body type; for x => x.Name with a string body this
			// calls AddSubindexLateBound<string>. Invoke throws ArgumentException if keySelector
			// is not exactly Expression<Func<T, TKey>>. Exceptions raised inside arrive wrapped in
			// TargetInvocationException.
			var result = (Subindex<T>)method.MakeGenericMethod(keySelector.Body.Type).Invoke(this, arguments);
			// Invoke writes out-parameters back into the argument array, so the sixth slot holds
			// the real wasCreated.
			wasCreated = (bool)arguments[5];
			return result;
		}


		/// <summary>
		/// Adds a new subindex of this index.
		/// </summary>
		/// <param name="keySelector">Subquery LINQ expression that provides indexed key value for each element of the parent index.</param>
		/// <param name="keyIsUnique">Determines wither the subquery selects a unique key or not. If this parameter is set to <c>true</c>,
		/// then the subexpression should produce a unique key for each element of the parent index. If no unique key is provided for an
		/// element, the exception is thrown. If set to <c>false</c>, a subexpression that does not produce unique keys is expected. In this case,
		/// every element of the source collection is indexed with an array of keys (possibly empty) for each element.</param>
		/// <param name="onlyOnce">Specifies that the subquery is never changed once created as part of a larger query, so there is no
		/// need to cache the output of the subquery. Setting this paramemter to <c>true</c> will let the indexing engine to apply some
		/// optimizations for creation and maintenance of the index being defined.</param>
		/// <param name="algorithm">Specifies the indexing algorithm to use.</param>
		/// <param name="locale">Specifies the culture to use when comparing key values.</param>
		/// <returns>A newly created subindex of this index.</returns>
		public Subindex<T> Add(LambdaExpression keySelector, bool keyIsUnique, bool onlyOnce, IndexingAlgorithm algorithm, CultureInfo locale)
		{
			bool wasCreated;
			return AddUntyped(keySelector, keyIsUnique, onlyOnce, algorithm, locale, out wasCreated);
		}


		/// <summary>
		/// Removes a given subindex.
		/// </summary>
		/// <param name="definition">Subindex definition to remove.</param>
		/// <returns><c>true</c> if the given subindex has been removed, otherwise <c>false</c>.</returns>
		public bool Remove(Subindex<T> definition)
		{ return this.parent.RemoveSubindex(definition); }


		/// <summary>
		/// Removes one ore more subindexes specified by a given subexpression.
		/// </summary>
		/// <param name="keySelector">An expression that produces subindex to remove.</param>
		/// <returns><c>true</c> if at least one subindex has been removed, otherwise <c>false</c>.</returns>
		public bool Remove(LambdaExpression keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			var result = false;
			var comparer = new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex);
			// Walks from the end so the indexes still to visit stay valid if a removal shrinks the
			// list. Every matching subindex is removed, not just the first, and result becomes
			// true on any match.
			for (int i = Count - 1; i >= 0; i--)
			{
				if (comparer.Equals(keySelector, this[i].KeySelector))
				{
					Remove(this[i]);
					result = true;
				}
			}
			return result;
		}

		bool IIndexRemover<T>.Remove(IndexDefinition<T> definition)
		{ return Remove(definition as Subindex<T>); }


		/// <summary>
		/// Finds a subindex specified by a given expression.
		/// </summary>
		/// <param name="keySelector">Subexpression to find.</param>
		/// <returns>A subindex found, or <c>null</c> if subindex not found.</returns>
		public Subindex<T, TKey> Find<TKey>(Expression<Func<T, TKey>> keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			Subindex<T> index = Find((LambdaExpression)keySelector);
			if (index == null)
			{ return null; }
			// Returns null when a subindex exists for the expression but with a different key
			// type.
			return index as Subindex<T, TKey>;
		}


		/// <summary>
		/// Finds a subindex specified by a given query and a key.
		/// </summary>
		/// <param name="keySelector">Subexpression to find.</param>
		/// <returns>A subindex found, or <c>null</c> if subindex not found.</returns>
		public Subindex<T> Find(LambdaExpression keySelector)
		{
			Argument.NotNull(keySelector, "keySelector");
			// Uses the same structural comparison as IndexCollection, so lookup agrees with how
			// root indexes are matched.
			var comparer = new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex);
			for (int i = 0; i < Count; i++)
			{
				if (comparer.Equals(this.items[i].KeySelector, keySelector))
				{
					return this.items[i];
				}
			}

			return null;
		}


		/// <summary>
		/// addNewSubindex is both input and output. On entry it allows creation. On exit it is true
		/// only when a new subindex was made: found gives false, created gives the AddUntyped flag,
		/// and missing with creation disallowed returns null and leaves it false.
		/// </summary>
		internal Subindex<T> FindOrAdd(LambdaExpression keySelector, ref bool addNewSubindex)
		{
			var result = Find(keySelector);

			if (result != null)
			{
				addNewSubindex = false;
				return result;
			}
			else if (addNewSubindex)
			{ return AddUntyped(keySelector, false, false, IndexedQueryExtensions.GetIndexingAlgorithm(keySelector, false), CultureInfo.CurrentCulture, out addNewSubindex); }

			return null;
		}


		/// <summary>
		/// Checks if a given subindex is contained in this collection. 
		/// </summary>
		/// <param name="keySelector">Expression to check.</param>
		/// <returns><c>true</c> if the subexpression index is found, otherwise <c>false</c>.</returns>
		public bool Contains(LambdaExpression keySelector)
		{ return Find(keySelector) != null; }


		/// <summary>
		/// Checks if a given subindex is contained in this collection. 
		/// </summary>
		/// <param name="keySelector">Expression to check.</param>
		/// <returns><c>true</c> if the subexpression index is found, otherwise <c>false</c>.</returns>
		public bool Contains<TKey>(Expression<Func<T, TKey>> keySelector)
		{ return Find<TKey>(keySelector) != null; }


		public void Clear()
		{
			if (items.Count == 0)
			{ return; }

			// Removes straight from the list back to front, bumping the parent version once per
			// item. It does not go through the parent's RemoveSubindex as Remove does.
			for (int i = Count - 1; i >= 0; i--)
			{ RemoveAt(i); }
		}


		IEnumerator IEnumerable.GetEnumerator()
		{ return GetEnumerator(); }


		public IEnumerator<Subindex<T>> GetEnumerator()
		{ return this.items.GetEnumerator(); }

		/// <summary>
		/// Subindexes must be created through the parent chain, so adding or inserting an existing
		/// instance is not supported.
		/// </summary>
		void ICollection<Subindex<T>>.Add(Subindex<T> item)
		{ throw new NotSupportedException(); }

		bool ICollection<Subindex<T>>.Contains(Subindex<T> item)
		{ return this.items.Contains(item); }

		void ICollection<Subindex<T>>.CopyTo(Subindex<T>[] array, int arrayIndex)
		{ this.items.CopyTo(array, arrayIndex); }

		public int Count
		{ get { return this.items.Count; } }

		bool ICollection<Subindex<T>>.IsReadOnly
		{ get { return false; } }

		int IList<Subindex<T>>.IndexOf(Subindex<T> item)
		{ return this.items.IndexOf(item); }

		void IList<Subindex<T>>.Insert(int index, Subindex<T> item)
		{ throw new NotSupportedException(); }

		void IList<Subindex<T>>.RemoveAt(int index)
		{ RemoveAt(index); }

		void RemoveAt(int index)
		{
			this.items.RemoveAt(index);
			// The parent's version changes on every removal, so anything caching against that
			// version can tell the subindex set changed.
			this.parent.Version++;
		}

		/// <summary>
		/// Gets the subindex at a given ordinal position.
		/// </summary>
		public Subindex<T> this[int ordinal]
		{ get { return this.items[ordinal]; } }

		Subindex<T> IList<Subindex<T>>.this[int ordinal]
		{ get { return this.items[ordinal]; } set { throw new NotSupportedException(); } }
	}
}
