/*
 * A single run of text with its font and index, plus optional encoded bytes, per-character widths
 * and spacing. The constructor passes the text through RenderContext.ToSingleLine before storing
 * it. MeasureWidth sums the supplied character widths when they exist, and otherwise asks the
 * writer to measure Text. JoinText concatenates the Text of every run in list order.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;

class TextRun
{
	private string text;
	private byte[] data;
	private Font font;
	private int[] charWidths;
	private int[] spacing;
	private int index;

	public TextRun(string text, Font font, int index)
		: this(text, font, null, null, index)
	{
	} 
	public TextRun(String text, Font font, int[] charWidths, int[] spacing, int index)
	{
		Index = index;
		CharWidths = charWidths;
		Spacing = spacing;
		Font = font;
		// Text holds what RenderContext.ToSingleLine returns for the argument, which need not be the string
		// passed in.
		Text = RenderContext.ToSingleLine(text);
	} 
	public String Text
	{
		get
		{
			return text;
		}

		private set
		{
			this.text = value;
		}
	}

	public byte[] Data
	{
		get
		{
			return data;
		}

		set
		{
			this.data = value;
		}
	}

	public Font Font
	{
		get
		{
			return font;
		}

		private set
		{
			this.font = value;
		}
	}

	public int[] CharWidths
	{
		get
		{
			return charWidths;
		}

		set
		{
			this.charWidths = value;
		}
	}

	public int[] Spacing
	{
		get
		{
			return spacing;
		}

		set
		{
			this.spacing = value;
		}
	}

	public int Index
	{
		get
		{
			return index;
		}

		private set
		{
			this.index = value;
		}
	}

	internal Double MeasureWidth(PdfWriter writer)
	{
		// Only CharWidths is used here; Spacing does not contribute to the measured width.
		if (null != CharWidths)
		{
			Double width = 0;
			for (int i = 0; i < CharWidths.Length; i++)
			{
				// Widths are in thousandths of the font size: for example, widths {500, 250} at a
				// Font.Size of 12 give 6 + 3 = 9.
				width += ((float)CharWidths[i]) * Font.Size / 1000;
			}

			return width;
		}

		// Without character widths, the writer measures Text and is passed null instead of the
		// run's Font.
		var size = writer.MeasureString(Text, null);
		return size.Width;
	}

	public static String JoinText(List<TextRun> runs)
	{
		StringBuilder builder = new StringBuilder();
		for (int i = 0; i < runs.Count; i++)
		{
			builder.Append(runs[i].Text);
		}

		return builder.ToString();
	}
};
