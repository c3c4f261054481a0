/*
 * Stores a report's line segments and merges near-duplicates. AddLine drops segments with negative
 * coordinates, non-positive width or near-zero length, and shifts both endpoints by the owner's
 * YOffset. It then returns any existing line whose endpoints lie within 0.17 on each axis,
 * updating only that line's width or colour, and otherwise adds a new line tied to the owner.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;

internal class LineCollection : ICollection, IEnumerable
{
	internal ArrayList items;

	internal Report owner;

	private const float Tolerance = 0.17f;

	bool ICollection.IsSynchronized => items.IsSynchronized;

	object ICollection.SyncRoot => items.SyncRoot;

	public int Count => items.Count;

	[IndexerName("Item")]
	public LineElement this[int index] => (LineElement)items[index];

	void ICollection.CopyTo(Array array, int index)
	{
		items.CopyTo(array, index);
	}

	public void CopyToArray(LineElement[] array, int index)
	{
		((ICollection)this).CopyTo(array, index);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}

	internal LineCollection(Report report)
	{
		items = new ArrayList();
		owner = report;
	}

	public LineElement AddLine(PointF start, PointF end, float width, Color color)
	{
		if (start.X < 0f || start.Y < 0f || end.X < 0f || end.Y < 0f || width <= 0f || start == end)
		{
			return null;
		}
		// Endpoints closer than 0.17 on both axes count as a single point, so a segment from (0,0)
		// to (0.1,0.1) returns null.
		if (Math.Abs(start.X - end.X) < 0.17f && Math.Abs(start.Y - end.Y) < 0.17f)
		{
			return null;
		}
		start = new PointF(start.X * 1f, start.Y * 1f + owner.YOffset);
		end = new PointF(end.X * 1f, end.Y * 1f + owner.YOffset);
		for (int i = 0; i < items.Count; i++)
		{
			LineElement existing = (LineElement)items[i];
			// Direction matters: a line stored from A to B does not match a request from B to A.
			if (Math.Abs(existing.StartPoint.X - start.X) < 0.17f && Math.Abs(existing.StartPoint.Y - start.Y) < 0.17f && Math.Abs(existing.EndPoint.X - end.X) < 0.17f && Math.Abs(existing.EndPoint.Y - end.Y) < 0.17f)
			{
				// A width of 1 or less, or a black colour, leaves the matched line's values
				// unchanged, so a later default request cannot overwrite a thicker or coloured
				// line.
				if (width > 1f)
				{
					existing.Width = width;
				}
				if (color != Color.Black)
				{
					existing.Color = color;
				}
				return existing;
			}
		}
		LineElement line = new LineElement();
		line.StartPoint = start;
		line.EndPoint = end;
		line.Width = width;
		line.Color = color;
		line.owner = owner;
		items.Add(line);
		return line;
	}

	public LineElement AddLine(LineElement source)
	{
		LineElement line = new LineElement();
		items.Add(line);
		return line;
	}

	public void RemoveItem(int index)
	{
		items.RemoveAt(index);
	}

	public void RemoveItem(LineElement line)
	{
		items.Remove(line);
	}

	public void Clear()
	{
		items.Clear();
	}

	public bool Contains(LineElement line)
	{
		if (items.Contains(line))
		{
			return true;
		}
		return false;
	}
}
