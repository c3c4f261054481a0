namespace C1.C1Preview
{
	/// <summary>
	/// A collection of Style objects.
	/// </summary>
	public class IndexEntryStyles : OwnedCollection
	{
		internal IndexEntryStyles() { }
		internal IndexEntryStyles(C1.C1Preview.ICollectionOwner owner) : base(owner) { }
		internal Style GetStyleAt(int index)
		{
			return (Style)GetByIndex(index);
		}
		/// <summary>
		/// Gets the RenderIndex that owns the current <see cref="IndexEntryStyles"/> object.
		/// </summary>
		public RenderIndex Owner
		{
			get
			{
				return (RenderIndex)base.Owner;
			}
		}
		/// <summary>
		/// Gets the style at the specified <b>index</b> in the collection.
		/// </summary>
		public Style this[int index]
		{
			get
			{
				// Reading past the end grows the list until the index exists; for example, with 2
				// styles, reading index 4 creates styles 2, 3 and 4. A negative index creates
				// nothing.
				for (; index >= base.Count;)
				{
					Style item = Style.Create(Owner);
					// New styles inherit ambient values from the owning index's own style.
					item.AmbientParent = Owner.Style;
					AddInt(item);
				}
				return (Style)InnerList[index];
			}
		}
	}
}
