/*
 * A row whose item stays tied to the row it came from in a parent view.
 */
#pragma warning disable

using C1.LiveLinq.LiveViews;

internal class ChainedItem<TParent, T> : Row<T>
{
	public readonly Row<TParent> Parent;

	public TParent ParentItem
	{
		get { return Parent == null ? default(TParent) : Parent.Item; }
	}

	/// <summary>
	/// Reports the parent's item as this row's value, not its own item.
	/// </summary>
	internal override object Value
	{
		get { return ParentItem; }
	}

	/// <summary>
	/// Besides the base check, this row also matches a chained row of the same type whose parent
	/// its own parent is the same as or a child of, walking up the chain.
	/// </summary>
	internal override bool IsSameOrChildOf(ViewRow obj)
	{
		if (base.IsSameOrChildOf(obj)) return true;

		var other = obj as ChainedItem<TParent, T>;
		return other != null && Parent != null && Parent.IsSameOrChildOf(other.Parent);
	}

	internal ChainedItem(Row<TParent> parent, T item, ViewImpl<T> view)
		: base(item, view)
	{
		Parent = parent;
	}

	internal override ViewRow ParentRow() { return Parent; }
}
