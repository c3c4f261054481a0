/*
 * Keeps an ordered list of shapes plus a SortedList index from ShapeId to shape, updated in each
 * Collection<T> hook so the two stay in step. Adding or replacing a shape rejects null and already
 * indexed ids, then sets the shape's Owner to this collection's canvas.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

internal class ShapeCollection3 : Collection<Shape2>
{
	private SortedList<int, Shape2> _shapesById;
	private Canvas2 _owner;

	internal ShapeCollection3(Canvas2 owner)
	{
		_shapesById = new SortedList<int, Shape2>();
		_owner = owner;
	}

	public Canvas2 OwnerSheet
	{
		get { return _owner; }
	}

	public int IndexOfId(int id)
	{
		if (_shapesById.ContainsKey(id))
		{
			// Finds the shape through the index and then scans the list for its position, so the
			// cost grows with the number of shapes.
			return IndexOf(_shapesById[id]);
		}
		return -1;
	}

	public bool RemoveById(int id)
	{
		// Returns false for an unknown id without touching the list.
		return _shapesById.ContainsKey(id) && Remove(_shapesById[id]);
	}

	public ShapeCollection3 CloneFor(Canvas2 owner)
	{
		// Each clone gets the new owner when it is added but keeps its id, which passes the
		// duplicate check because the new index starts empty.
		ShapeCollection3 clone = new ShapeCollection3(owner);
		foreach (Shape2 shape in this)
		{
			clone.Add(shape.Clone());
		}
		return clone;
	}

	private void PrepareItem(Shape2 shape)
	{
		if (shape == null)
		{
			throw new ArgumentNullException();
		}
		if (_shapesById.ContainsKey(shape.ShapeId))
		{
			throw new ArgumentException(C1.WPF.Word.Objects.Strings.Errors.ExistShape);
		}
		shape.Owner = _owner;
	}

	protected override void InsertItem(int index, Shape2 item)
	{
		PrepareItem(item);
		base.InsertItem(index, item);
		_shapesById.Add(item.ShapeId, item);
	}

	protected override void SetItem(int index, Shape2 item)
	{
		// The old id is removed from the index first, so a replacement with the same id passes the
		// duplicate check; if PrepareItem throws, the entry is put back and the collection is left
		// unchanged.
		int oldId = Items[index].ShapeId;
		Shape2 oldShape;
		bool wasIndexed = _shapesById.TryGetValue(oldId, out oldShape);
		if (wasIndexed)
		{
			_shapesById.Remove(oldId);
		}
		try
		{
			PrepareItem(item);
		}
		catch
		{
			if (wasIndexed)
			{
				_shapesById.Add(oldId, oldShape);
			}
			throw;
		}
		base.SetItem(index, item);
		_shapesById.Add(item.ShapeId, item);
	}

	protected override void RemoveItem(int index)
	{
		int id = Items[index].ShapeId;
		base.RemoveItem(index);
		if (_shapesById.ContainsKey(id))
		{
			_shapesById.Remove(id);
		}
	}

	protected override void ClearItems()
	{
		base.ClearItems();
		_shapesById.Clear();
	}
}
