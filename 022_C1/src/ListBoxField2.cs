/*
 * A list-box choice field with a MultiSelect switch kept in Flags and a hit test over its rows.
 * HitTest only considers the row whose item equals the current Text. It records that row's
 * position in index. It returns a positive count when the shifted y lies above that row's bottom
 * edge, and 0 otherwise. The one-argument overload runs the same test and discards the index and
 * row height.
 */
using System;
using System.Drawing;

using Single = System.Single;
using Double = System.Double;
using Boolean = System.Boolean;
using Char = System.Char;
using Int32 = System.Int32;
using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

class ListBoxField2 : ChoiceField
{
	public ListBoxField2()
	{
	}

	public Boolean MultiSelect
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.Multiselect);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.Multiselect;
			else
				Flags &= ~PdfAcrofieldFlags.Multiselect;
		}
	}

	internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.List;
		}
	}

	internal int HitTest(RenderContext context, Double y)
	{
		int index;
		float rowHeight;
		return HitTest(context, y, out index, out rowHeight);
	}
	
	internal int HitTest(RenderContext context, Double y, out int index, out float rowHeight)
	{
		index = -1;
		
		// Half the State value, at least 0.5; e.g. State 3 gives 1.5. Each row is this much taller
		// than context.GetLineHeight(Font).
		float border = Math.Max(1, (Int32)State) / 2f;
		
		rowHeight = border + context.GetLineHeight(Font);
		
		border++;
		
		// The comparison offset is twice the incremented border; for example, State 1 gives a
		// border of 0.5, which becomes 1.5, so y is reduced by 3.
		y -= 2f * border;
		
		for (int i = 0; i < items.Count; i++)
		{
			string item = items[i] ?? string.Empty;
			
			bool selected = false;
			
			if (!string.IsNullOrEmpty(Text) && Text.Equals(item))
			{
				selected = true;
			}
			
			if (selected)
			{
				float bottom = (i + 1) * rowHeight;
				
				index = i;
				
				if (y < bottom)
				{
					// Example: line height 10 and State 1 give a rowHeight of 10.5, and y = 10
					// shifts to 7. Selected row 0 has its bottom at 10.5, so (3.5 / 10.5) + 0.5 ≈
					// 0.83 rounds to 1.
					return (int)Math.Round(((bottom - y) / rowHeight) + 0.5);
				}
			}
		}

		// Reached when no item equals Text or y is at or below the matched row's bottom; index
		// still holds the matched row if there is one.
		return 0;
	}
}
