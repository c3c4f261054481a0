/*
 * Choice fields keep a list of option strings and store their value as a 1-based position in that
 * list. Text reads EffectiveValue and RawText reads RawValue, and both convert through
 * GetOptionText and GetOptionValue. The setters go the other way, from an option string back to
 * its position. When nothing has been stored, RawValue defaults to the first option.
 */
using System;
using System.Drawing;
using System.Collections.Generic;

using Boolean = System.Boolean;
using Char = System.Char;
using MouseButtons = System.Windows.Forms.MouseButtons;
using CheckState = System.Windows.Forms.CheckState;

using List = System.Collections.Generic.List<System.String>;

abstract class ChoiceField : SpellCheckedField
{
	internal Color HighlightColor;
	internal List items; // Items list

	protected ChoiceField()
	{
		HighlightColor = Color.FromArgb(255, 50, 154, 255);
		items = new List();
	}

	public List Items
	{
		get
		{
			return items;
		}
	}

	public Color SelectionColor
	{
		get
		{
			return HighlightColor;
		}
		internal set
		{
			HighlightColor = value;
		}
	}

	public override object RawValue
	{
		get
		{
			// With no stored value this yields 1 if there are items, which selects the first
			// option, or null if the list is empty.
			return null == base.RawValue ? (items.Count > 0 ? 1 : (int?)null) : base.RawValue;
		}

		set
		{
			base.RawValue = value;
		}
	}
	
	public override String Text
	{
		get
		{
			return GetOptionText(EffectiveValue);
		}

		set
		{
			EffectiveValue = GetOptionValue(value);
		}
	}

	public override String RawText
	{
		get
		{
			return GetOptionText(RawValue);
		}

		set
		{
			RawValue = GetOptionValue(value);
		}
	}

	internal string GetOptionText(object value)
	{
		if (value == null)
		{
			return string.Empty;
		}

		string text = value.ToString();
		int index;
		// Example: with items {"A","B"}, the value 2 (or "2") gives "B"; 0, 3 or "x" are returned
		// as their own string.
		return int.TryParse(value.ToString(), out index) && index > 0 && index <= this.items.Count ?
			this.items[index - 1] : text;
	}

	internal object GetOptionValue(string value)
	{
		if (string.IsNullOrEmpty(value))
		{
			return null;
		}

		int number;
		// A numeric string in range is taken as a position before any name lookup, so with items
		// {"2","X"} the text "2" selects position 2 ("X"), not the item named "2".
		if (int.TryParse(value, out number) && number > 0 && number <= this.items.Count)
		{
			return number;
		}

		// Otherwise the text is matched exactly against the items and converted to a 1-based
		// position; no match gives null.
		int position = this.items.IndexOf(value);
		return position != (-1) ? (int?)(position + 1) : null;
	}
}
