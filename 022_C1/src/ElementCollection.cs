/*
 * Stores a report's text elements in an ArrayList and merges near-duplicates. AddItem normalizes
 * negative sizes and shifts Y by the owner's YOffset. It then returns any existing element whose
 * four bounds each lie within 0.17 of the request; otherwise it adds a new element that takes the
 * owner's font and may lower the owner's margins. Sort orders the list with ElementComparer, and
 * FindByRowColumn depends on that order.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.CompilerServices;

internal class ElementCollection : ICollection, IEnumerable
{
	internal ArrayList items;

	internal Report owner;

	private const float Tolerance = 0.17f;

	bool ICollection.IsSynchronized => items.IsSynchronized;

	object ICollection.SyncRoot => items.SyncRoot;

	public int Count => items.Count;

	[IndexerName("Item")]
	public ReportElement this[int index] => (ReportElement)items[index];

	void ICollection.CopyTo(Array array, int index)
	{
		items.CopyTo(array, index);
	}

	public void CopyToArray(ReportElement[] array, int index)
	{
		((ICollection)this).CopyTo(array, index);
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return items.GetEnumerator();
	}

	internal ElementCollection(Report report)
	{
		items = new ArrayList();
		owner = report;
	}

	/// <summary>
	/// A negative width or height flips the rectangle so it starts at the far edge; for example, x
	/// 10 with width -4 becomes x 6 with width 4.
	/// </summary>
	public ReportElement AddItem(object value, float x, float y, float width, float height)
	{
		if (width < 0f)
		{
			x += width;
			width = 0f - width;
		}
		if (height < 0f)
		{
			y += height;
			height = 0f - height;
		}
		x *= 1f;
		y = y * 1f + owner.YOffset;
		width *= 1f;
		height *= 1f;
		for (int i = 0; i < items.Count; i++)
		{
			ReportElement existing = (ReportElement)items[i];
			// Each bound is checked separately; a request at X 5.10 matches an element at X 5.00
			// because the gap of 0.10 is under 0.17.
			if (Math.Abs(existing.X - x) < 0.17f && Math.Abs(existing.Y - y) < 0.17f && Math.Abs(existing.Width - width) < 0.17f && Math.Abs(existing.Height - height) < 0.17f)
			{
				if (value != null)
				{
					existing.Value = value;
				}
				return existing;
			}
		}
		ReportElement element = new ReportElement(owner);
		element.Value = value;
		element.X = x;
		element.Y = y;
		element.Width = width;
		element.Height = height;
		// Only positive coordinates lower a margin, and the cast truncates: x 12.7 with MarginLeft
		// 20 sets MarginLeft to 12.
		if (x > 0f && x < owner.MarginLeft)
		{
			owner.MarginLeft = (int)x;
		}
		if (y > 0f && y < owner.MarginTop)
		{
			owner.MarginTop = (int)y;
		}
		element.Font = owner.Font;
		items.Add(element);
		return element;
	}

	public ReportElement AddItem(object value, RectangleF bounds)
	{
		return AddItem(value, bounds.Left, bounds.Top, bounds.Width, bounds.Height);
	}

	public ReportElement AddItem(object value, RectangleF bounds, RectangleF contentBounds)
	{
		ReportElement element = AddItem(value, bounds);
		// Each padding is the gap between the outer and content rectangles on that side, clamped
		// at zero; bounds Left 10 with content Left 12 gives PaddingLeft 2.
		element.PaddingLeft = Math.Max(0f, contentBounds.Left - bounds.Left);
		element.PaddingTop = Math.Max(0f, contentBounds.Top - bounds.Top);
		element.PaddingRight = Math.Max(0f, bounds.Right - contentBounds.Right);
		element.PaddingBottom = Math.Max(0f, bounds.Bottom - contentBounds.Bottom);
		return element;
	}

	public void RemoveItem(int index)
	{
		items.RemoveAt(index);
	}

	public void RemoveItem(ReportElement element)
	{
		items.Remove(element);
	}

	public void Clear()
	{
		items.Clear();
	}

	public bool Contains(ReportElement element)
	{
		if (items.Contains(element))
		{
			return true;
		}
		return false;
	}

	public void Sort()
	{
		items.Sort(new ElementComparer());
	}

	public ReportElement FindByRowColumn(int row, int column)
	{
		foreach (ReportElement item in items)
		{
			// Returns the first match in list order and skips elements with empty Text; unassigned
			// elements keep row and column -1, so they never match a non-negative cell.
			if (item.Row == row && item.Column == column && item.Text.Length > 0)
			{
				return item;
			}
		}
		return null;
	}
}
