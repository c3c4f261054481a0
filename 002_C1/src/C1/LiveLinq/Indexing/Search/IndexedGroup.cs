using System;
using System.Linq;

namespace C1.LiveLinq.Indexing.Search
{
	/// <summary>
	/// Results of grouping operation.
	/// </summary>
	/// <typeparam name="T">Type of the grouping query element.</typeparam>
	public abstract class IndexedGroup<T> : IndexQuery<T>, IGrouping<object, T>
	{
		IndexedGroup<T> parent;


		abstract internal object GetKeyValue();

		/// <summary>
		/// Gets the type of group key.
		/// </summary>
		public abstract Type KeyType { get; }


		/// <summary>
		/// Gets the group key. If the key is a C# anonymous type, it is boxed to <see cref="Object"/>.
		/// </summary>
		public object Key
		{ get { return GetKeyValue(); } }


		/// <summary>
		/// Hides an inherited member of the same name. It holds the enclosing group, or null for a
		/// top-level group.
		/// </summary>
		internal new IndexedGroup<T> Definition2
		{
			get { return this.parent; }
			private set { this.parent = value; }
		}


		/// <summary>
		/// Sealed so that the parent query of a group is always its enclosing group.
		/// </summary>
		internal sealed override IndexQuery<T> GetParent()
		{ return Definition2; }


		internal IndexedGroup(IndexedGroup<T> parent)
		{ Definition2 = parent; }

		/// <summary>
		/// Level 0 is this group, 1 its parent, and so on. Asking for level 2 on a group whose
		/// parent has no parent throws ArgumentOutOfRangeException.
		/// </summary>
		internal TKey GetAncestorKey<TKey>(int ancestorLevel)
		{
			Argument.NotLess(ancestorLevel, 0, "ancestorLevel");

			var ancestor = this;
			while (ancestorLevel-- > 0)
			{
				ancestor = ancestor.Definition2;
				if (ancestor == null)
				{ throw new ArgumentOutOfRangeException("ancestorLevel", EMIndexing.IndexedGroupInvalidAncestorLevel); }
			}

			// The ancestor must actually be an IndexedGroup<TKey, T>; otherwise the cast throws
			// InvalidCastException.
			return ((IndexedGroup<TKey, T>)ancestor).Key;
		}
	}
}
