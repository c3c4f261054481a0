namespace C1.C1Preview
{
	/// <summary>
	/// A collection of <see cref="IndexEntry"/>.
	/// </summary>
	public class IndexEntryCollection : OwnedCollection
	{
		internal IndexEntryCollection() { }
		internal IndexEntryCollection(C1.C1Preview.ICollectionOwner owner) : base(owner) { }
		/// <summary>
		/// Called after an item in the collection has been replaced.
		/// </summary>
		/// <param name="index">Target index.</param>
		/// <param name="oldValue">The replaced value.</param>
		/// <param name="newValue">The new value.</param>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			// The base handler runs first, so the entry is already stored when the index is told
			// about it. Only the new entry is passed on; the replaced one is not reported.
			C1.C1Preview.RenderIndex.UpdateEntry((C1.C1Preview.IndexEntry)newValue);
		}
		/// <summary>
		/// Called after a new item has been inserted into the collection.
		/// </summary>
		/// <param name="index">Target index.</param>
		/// <param name="value">Target value.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			// Every insertion path (Add and Insert) ends here, so the index hears of each new
			// entry once it is in the list.
			C1.C1Preview.RenderIndex.UpdateEntry((C1.C1Preview.IndexEntry)value);
		}
		/// <summary>
		/// Gets a type describing the items in the collection.
		/// </summary>
		/// <returns>A <see cref="T:System.Type"/> describing the items in the collection.</returns>
		protected internal override System.Type GetItemType()
		{
			// Entries of any other type are expected to be rejected by the base class against this
			// type.
			return typeof(C1.C1Preview.IndexEntry);
		}
		/// <summary>
		/// Adds an item to the collection.
		/// </summary>
		/// <param name="item">The object to add to the collection.</param>
		/// <returns>The index at which the item was added.</returns>
		public int Add(C1.C1Preview.IndexEntry item)
		{
			// Goes through the base add path, so OnInsertComplete fires and the index is updated.
			return AddInt(item);
		}
		/// <summary>
		/// Removes an item from the collection.
		/// </summary>
		/// <param name="item">The value to remove from the collection.</param>
		public void Remove(C1.C1Preview.IndexEntry item)
		{
			RemoveInt(item);
		}
		/// <summary>
		/// Inserts an item to the collection at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index to insert the object at.</param>
		/// <param name="item">The object to insert in the collection.</param>
		public void Insert(int index, C1.C1Preview.IndexEntry item)
		{
			InsertInt(index, item);
		}
		/// <summary>
		/// Gets or sets the item for the index in the collection.
		/// </summary>
		/// <param name="index">Index of the item you want to retrieve or assign.</param>
		/// <returns><see cref="IndexEntry"/>The item for the index. </returns>
		public new C1.C1Preview.IndexEntry this[int index]
		{
			get
			{
				return (C1.C1Preview.IndexEntry)GetByIndex(index);
			}
			set
			{
				// Goes through the base set path, so OnSetComplete fires and the index is updated.
				SetByIndex(index, value);
			}
		}
	}
}
