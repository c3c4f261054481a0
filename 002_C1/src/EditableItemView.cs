/*
 * Keeps the editable child rows of one keyed group, each wrapping a source row and its converted
 * item. Enumeration, indexing and updates go through the `items` collection held by the base group
 * view. An update finds the row's position by reference and applies the owner's subindex function
 * to it.
 */
using C1.LiveLinq;
using C1;
using System;
using System.Collections.Generic;

internal sealed class EditableItemView<W, V, X> : GroupViewBase<W, V, X, EditableItemView<W, V, X>.EditableRow>
{
	public EditableItemView(IIndexManager<W, V, X> owner, V key) : base(owner, key)
	{
	}

	protected override IEnumerator<Row<X>> GetEnumeratorCore()
	{
		return items.EnumerateRows();
	}

	public override ViewBase<X> Transformation
	{
		get
		{
			return source.Subindexes;
		}
	}

	protected override EditableRow CreateRow(Row<W> row)
	{
		return new EditableRow(row, GetItemValue(row), this);
	}

	protected override Row<W> ToGroupItem(EditableRow row)
	{
		return row.Parent;
	}

	public override int IndexOf(Row<W> row)
	{
		// The match is by reference on the parent row, so an equal but distinct row is not found
		// and -1 comes back.
		return items.IndexOfFirst(x => ReferenceEquals(x.Parent, row));
	}

	protected override X CreateItem()
	{
		if (SourceView.CreateNewItem == null)
		{
			throw new InvalidOperationException(EMCommon.NotCreateableFunctionNoInitializer);
		}
		return ConvertValue(SourceView.CreateNewItem());
	}

	public override void UpdateItem(Row<W> row, bool reset, W value)
	{
		int itemIndex = IndexOf(row);
		if (itemIndex == -1)
		{
			throw new InvalidOperationException(StringExtensions.InvariantFormat(EMCommon.CannotReplaceWhatIsNotContained, row));
		}
		FunctionView<W, X> transformation = source.Subindexes;
		// The shared function view is attached to this view only while the row is applied; the
		// finally block detaches it even when ApplyRow throws.
		transformation.View = this;
		try
		{
			transformation.ApplyRow(items[itemIndex], itemIndex, !reset);
		}
		finally
		{
			transformation.View = null;
		}
	}

	public class EditableRow : ChainedItem<W, X>
	{
		internal EditableRow(Row<W> parent, X item, EditableItemView<W, V, X> view) : base(parent, item, view)
		{
		}
	}
}
