/*
 * Holds one placed text cell: its bounds, content, formatting, colours, link data and grid
 * position. Value keeps the prior content so that clearing Text can restore it once. FormattedText
 * turns string or double content into display text. ArrangeZOrder moves the element in front of or
 * behind the other elements of its report. MatchesContent compares formatting and content type
 * between two elements, regardless of position.
 */
using System;

internal class ReportElement
{
	private string text;

	private float x;

	private float y;

	private float width;

	private float height;

	private int zOrder;

	private ElementStyle style;

	private ElementAlignment alignment;

	private ElementBehavior behavior;

	private float lineSpacing;

	private System.Drawing.Color backColor;

	private System.Drawing.Color foreColor;

	private System.Drawing.Color borderColor;

	private HyperlinkInfo2 hyperlink;

	private float paddingLeft;

	private float paddingTop;

	private float paddingRight;

	private float paddingBottom;

	private bool isVisible;

	private bool isEnabled;

	private string tooltip;

	private string url;

	private float angle;

	private System.Drawing.Font font;

	private int row;

	private int column;

	private FillFormat fill;

	private BorderFormat border;

	private object content;

	/// <summary>
	/// Every Value assignment sets this to the content being replaced; the Text setter consumes it
	/// when Text is cleared.
	/// </summary>
	private object previousContent;

	private Report owner;

	private object tag;

	public string FormattedText
	{
		get
		{
			string result = "";
			if (content == null)
			{
				return result;
			}
			if (content is string)
			{
				result = content.ToString();
				// Windows line breaks become single newlines; any other text is returned as it is.
				while (result.IndexOf("\r\n") > -1)
				{
					result = result.Replace("\r\n", "\n");
				}
			}
			else if (content is double)
			{
				// A "$" anywhere in Text selects currency format, otherwise fixed-point; both
				// follow the current culture. Content of any other type yields an empty string.
				if (Text.IndexOf("$") > -1)
				{
					return ((double)content).ToString("c");
				}
				return ((double)content).ToString("f");
			}
			return result;
		}
	}

	public string Text
	{
		get
		{
			if (text != null)
			{
				return text;
			}
			return "";
		}
		set
		{
			if (text == value)
			{
				return;
			}
			// Content is restored only when the new value differs from the current text. For
			// example, Value "a", then Value "b", then Text "" puts "a" back as content and drops
			// the saved copy.
			if (value == null || value.Length == 0)
			{
				if (previousContent != null)
				{
					content = previousContent;
					previousContent = null;
				}
			}
			text = value;
		}
	}

	public float X
	{
		get
		{
			return x;
		}
		set
		{
			x = value;
		}
	}

	public float Y
	{
		get
		{
			return y;
		}
		set
		{
			y = value;
		}
	}

	public float Right => x + width;

	public float Bottom => y + height;

	public float Width
	{
		get
		{
			return width;
		}
		set
		{
			// Negative sizes clamp to zero, so Right and Bottom never lie left of X or above Y.
			width = Math.Max(0f, value);
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			height = Math.Max(0f, value);
		}
	}

	public ElementStyle Style
	{
		get
		{
			return style;
		}
		set
		{
			style = value;
		}
	}

	public int ZOrder
	{
		get
		{
			return zOrder;
		}
		set
		{
			zOrder = value;
		}
	}

	public void ArrangeZOrder(bool bringToFront)
	{
		if (owner == null)
		{
			return;
		}
		// Both bounds start at this element's own order, so a lone element moves by exactly one.
		// For example, others at 0, 2 and 5 with own 3 give 6 to the front or -1 to the back;
		// alone at 3, the result is 4 or 2.
		int minZOrder = zOrder;
		int maxZOrder = zOrder;
		foreach (ReportElement item in owner.Elements)
		{
			// ReportElement does not override Equals, so this skips only this same instance.
			if (!item.Equals(this))
			{
				if (item.zOrder < minZOrder)
				{
					minZOrder = item.zOrder;
				}
				if (item.zOrder > maxZOrder)
				{
					maxZOrder = item.zOrder;
				}
			}
		}
		zOrder = (bringToFront ? (maxZOrder + 1) : (minZOrder - 1));
	}

	public ElementAlignment Alignment
	{
		get
		{
			return alignment;
		}
		set
		{
			alignment = value;
		}
	}

	public System.Drawing.Color BackColor
	{
		get
		{
			return backColor;
		}
		set
		{
			backColor = value;
		}
	}

	[System.ComponentModel.DefaultValue(typeof(System.Drawing.Color), "Black")]
	public System.Drawing.Color ForeColor
	{
		get
		{
			return foreColor;
		}
		set
		{
			if (foreColor != value)
			{
				foreColor = value;
			}
		}
	}

	public ElementBehavior Behavior
	{
		get
		{
			return behavior;
		}
		set
		{
			behavior = value;
		}
	}

	public float LineSpacing
	{
		get
		{
			return lineSpacing;
		}
		set
		{
			lineSpacing = value;
		}
	}

	public System.Drawing.Color BorderColor
	{
		get
		{
			return borderColor;
		}
		set
		{
			borderColor = value;
		}
	}

	public HyperlinkInfo2 Hyperlink
	{
		get
		{
			return hyperlink;
		}
		set
		{
			hyperlink = value;
		}
	}

	public float PaddingLeft
	{
		get
		{
			return paddingLeft;
		}
		set
		{
			paddingLeft = value;
		}
	}

	public float PaddingTop
	{
		get
		{
			return paddingTop;
		}
		set
		{
			paddingTop = value;
		}
	}

	public float PaddingRight
	{
		get
		{
			return paddingRight;
		}
		set
		{
			paddingRight = value;
		}
	}

	public float PaddingBottom
	{
		get
		{
			return paddingBottom;
		}
		set
		{
			paddingBottom = value;
		}
	}

	public bool IsVisible
	{
		get
		{
			return isVisible;
		}
		set
		{
			isVisible = value;
		}
	}

	public bool IsEnabled
	{
		get
		{
			return isEnabled;
		}
		set
		{
			isEnabled = value;
		}
	}

	public float Angle
	{
		get
		{
			if (Value == null)
			{
				// With no content, the angle reads as 0 whatever value was stored.
				return 0f;
			}
			return angle;
		}
		set
		{
			angle = value;
		}
	}

	public string Tooltip
	{
		get
		{
			return tooltip;
		}
		set
		{
			tooltip = value;
		}
	}

	public string Url
	{
		get
		{
			return url;
		}
		set
		{
			url = value;
		}
	}

	public System.Drawing.Font Font
	{
		get
		{
			return font;
		}
		set
		{
			font = value;
		}
	}

	public object Value
	{
		get
		{
			return content;
		}
		set
		{
			// The old content is saved even when the same object is assigned again, which replaces
			// the earlier saved content.
			previousContent = content;
			content = value;
		}
	}

	public object Tag
	{
		get
		{
			return tag;
		}
		set
		{
			tag = value;
		}
	}

	public int Row
	{
		get
		{
			return row;
		}
		set
		{
			row = value;
		}
	}

	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			column = value;
		}
	}

	public FillFormat Fill
	{
		get
		{
			return fill;
		}
		set
		{
			fill = value;
		}
	}

	public BorderFormat Border
	{
		get
		{
			return border;
		}
		set
		{
			border = value;
		}
	}

	public bool IsDefault
	{
		get
		{
			// Reset assigns exactly the content, colours, alignment and behaviour tested here;
			// style, fill, border and text play no part.
			if (content == null && C1.C1Preview.Utils.IsColorBlack(foreColor) && C1.C1Preview.Utils.IsColorWhite(backColor) && C1.C1Preview.Utils.IsColorBlack(borderColor) && alignment == ElementAlignment.Default)
			{
				return behavior == ElementBehavior.Default;
			}
			return false;
		}
	}

	internal ReportElement(Report report)
	{
		owner = report;
		// Colours start transparent, not the black and white that Reset assigns.
		foreColor = System.Drawing.Color.Transparent;
		backColor = System.Drawing.Color.Transparent;
		borderColor = System.Drawing.Color.Transparent;
		alignment = ElementAlignment.Default;
		behavior = ElementBehavior.Default;
		style = ElementStyle.Default;
		fill = FillFormat.None;
		border = BorderFormat.None;
		isVisible = true;
		isEnabled = true;
		// A value of -1 marks an element with no grid cell.
		row = (column = -1);
	}

	public void Reset()
	{
		content = null;
		foreColor = System.Drawing.Color.Black;
		backColor = System.Drawing.Color.White;
		borderColor = System.Drawing.Color.Black;
		alignment = ElementAlignment.Default;
		behavior = ElementBehavior.Default;
	}

	public bool MatchesContent(ReportElement other)
	{
		// Content is matched by runtime type only, so the doubles 1.0 and 2.0 match, while 1.0 and
		// the string "1" do not.
		if (content == null && other.Value != null)
		{
			return false;
		}
		if (content != null)
		{
			if (other.Value == null)
			{
				return false;
			}
			if (content.GetType() != other.Value.GetType())
			{
				return false;
			}
		}
		// A null text matches an empty Text on the other element, since the Text getter returns ""
		// for null.
		if (text == null && other.Text.Length != 0)
		{
			return false;
		}
		if (text != null)
		{
			if (other.Text == null)
			{
				return false;
			}
			if (!text.Equals(other.Text))
			{
				return false;
			}
		}
		// When this element has no font, the other element's font is not checked.
		if (font != null)
		{
			if (other.Font == null)
			{
				return false;
			}
			if (!font.Equals(other.Font))
			{
				return false;
			}
		}
		if (foreColor != other.ForeColor)
		{
			return false;
		}
		if (backColor != other.BackColor)
		{
			return false;
		}
		if (borderColor != other.BorderColor)
		{
			return false;
		}
		if (alignment != other.Alignment)
		{
			return false;
		}
		if (behavior != other.Behavior)
		{
			return false;
		}
		if (tooltip != other.Tooltip)
		{
			return false;
		}
		if (style != other.Style)
		{
			return false;
		}
		return true;
	}

	public override string ToString()
	{
		return base.ToString() + $" ['{X}' at {Y},{Width},{Height}]";
	}

	internal void MoveTo(float left, float top)
	{
		// Forwards to the private overload with apply set to false and discards its result.
		MoveTo(left, top, apply: false);
	}

	private float MoveTo(float left, float top, bool apply)
	{
		return 0f;
	}
}
