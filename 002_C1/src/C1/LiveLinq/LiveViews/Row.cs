using System.ComponentModel;
using C1.LiveLinq.LiveViews;

/// <summary>
/// A row of a view whose items are of type T. The row's base row (where edits and pins go) is
/// the source row it was made from, as each kind of row says in ParentRow or SelectSourceRow.
/// </summary>
internal abstract class Row<T> : TypedViewRow<T>
{
	/// <summary>
	/// A row parameter for expressions over rows, and the row's item read from it.
	/// </summary>
	internal static readonly System.Linq.Expressions.ParameterExpression Parameter = System.Linq.Expressions.Expression.Parameter(typeof(Row<T>), "row");
	internal static readonly System.Linq.Expressions.Expression ParameterItem = System.Linq.Expressions.Expression.Property(Parameter, ItemPropertyInfo);

	internal Row(T item, ViewImpl<T> view)
		: base(item, view)
	{
	}

	/// <summary>
	/// The value this row carries for its parents (the item itself unless a kind of row says
	/// otherwise).
	/// </summary>
	internal new virtual object Value
	{
		get { return ValueInternal; }
	}

	/// <summary>
	/// Counts the replacements of the row's item in progress.
	/// </summary>
	internal int ItemReplacements;

	/// <summary>
	/// True while the row's item is being replaced; such a row is not moved between groups.
	/// </summary>
	internal bool IsReplacingItem
	{
		get { return ItemReplacements > 0; }
	}

	/// <summary>
	/// Whether the row holds the item.
	/// </summary>
	internal bool Contains(T item)
	{
		return Equals(item);
	}

	internal bool HasItem(T item)
	{
		return Equals(item);
	}

	internal bool Matches(T item)
	{
		return Equals(item);
	}

	internal bool ValueEquals(T item)
	{
		return Equals(item);
	}

	internal bool IsDeleted
	{
		get { return IsDetached; }
	}

	internal bool ItemEquals(T item)
	{
		return Equals(item);
	}

	internal object GetItemUntyped()
	{
		return ValueInternal;
	}

	internal static System.Reflection.PropertyInfo ItemProperty
	{
		get { return ItemPropertyInfo; }
	}

	/// <summary>
	/// How deep the row's view is nested in the rows of another view.
	/// </summary>
	internal int Nesting
	{
		get { return Owner.Wrapper.Nesting; }
	}

	internal bool IsDetached
	{
		get { return CurrentRowState == ViewRowState.Detached; }
	}

	internal bool destroyed
	{
		get { return IsDetached; }
	}

	/// <summary>
	/// Whether an edit of the row is in progress (BeginEdit called, EndEdit/CancelEdit not yet):
	/// views then keep the row where it is and only report the change, instead of filtering or
	/// moving it before the edit is finished.
	/// </summary>
	internal bool IsActive
	{
		get
		{
			var state = CurrentRowState;
			return state == ViewRowState.Modified || state == ViewRowState.New;
		}
	}

	internal bool IsNew
	{
		get { return CurrentRowState == ViewRowState.New; }
	}

	/// <summary>
	/// The row this one was made from, or null for a row with no source row.
	/// </summary>
	internal virtual ViewRow ParentRow()
	{
		return null;
	}

	/// <summary>
	/// The source row that updates go to.
	/// </summary>
	internal virtual ViewRow SelectSourceRow()
	{
		return ParentRow();
	}

	internal override ViewRow GetBaseRow()
	{
		return SelectSourceRow();
	}

	internal virtual bool IsSameOrChildOf(ViewRow row)
	{
		return row == this;
	}

	internal virtual bool IsEquivalentTo(ViewRow row)
	{
		return row == this;
	}

	internal virtual ViewRow GetViewRow()
	{
		return this;
	}

	internal virtual ViewRow ResultRowView()
	{
		return this;
	}

	internal virtual void NotifyGroupChanged()
	{
	}

	/// <summary>
	/// Tells the row's listeners that all its values may have changed.
	/// </summary>
	internal virtual void NotifyChanged()
	{
		OnPropertyChanged((string)null);
	}

	/// <summary>
	/// The group that a row of a group join stands for.
	/// </summary>
	internal virtual object GroupValue
	{
		get { return null; }
	}

	/// <summary>
	/// The two inputs of a row made from two sources: for a group join row, the outer item
	/// (its parent row's value) and its group. Join rows give their two source rows instead.
	/// </summary>
	internal override object FirstValue
	{
		get
		{
			var parent = ParentRow();
			return parent == null ? null : parent.ValueInternal;
		}
	}

	internal override object SecondValue
	{
		get { return GroupValue; }
	}
}
