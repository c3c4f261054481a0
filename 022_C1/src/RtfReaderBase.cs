/*
 * Holds the state that RTF readers share: a stack of nodes whose top is the current token, stacks
 * for fonts and colors, and the owning DocumentSettings. The Current… properties read the top node
 * and fall back to None, an empty string or the stack count when the stack is empty or the node
 * has no such value. To choose an encoding, a positive Depth is taken as the character set.
 * Otherwise the current font's GdiCharSet is used, and the number is then mapped to a Windows code
 * page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;

//
// common state of RTF readers: node, font and color stacks
//
internal abstract class RtfReaderBase : IDisposable
{
	protected Stack<Font> fontStack;
	protected Stack<Color> colorStack;
	protected Stack<RtfNode> nodeStack;
	protected DocumentSettings owner;
	protected int depth;

	public abstract void Dispose();

	public RtfReaderBase(DocumentSettings owner)
	{
		this.owner = owner;
		nodeStack = new Stack<RtfNode>();
		colorStack = new Stack<Color>();
		fontStack = new Stack<Font>();
	}

	public int Depth
	{
		get
		{
			// Zero or negative depth reads as 0, which GetCharSet treats as "take the charset from
			// the font".
			if (depth <= 0)
				return 0;
			return depth;
		}
		set { depth = value; }
	}

	public int Level
	{
		get
		{
			// The current node's assigned index wins; with Index still -1 the depth of the node
			// stack is used instead.
			if ((Current != null) && (Current.Index != -1))
				return Current.Index;
			return nodeStack.Count;
		}
	}

	public RtfNode Current
	{
		get
		{
			if (nodeStack.Count <= 0)
				return null;
			return nodeStack.Peek();
		}
	}

	public TokenKind CurrentKind
	{
		get
		{
			if (Current != null)
				return Current.Kind;
			return TokenKind.None;
		}
	}

	public string CurrentName
	{
		get
		{
			ControlWordNode controlWord = Current as ControlWordNode;
			if (controlWord == null)
				return "";
			return controlWord.Name;
		}
	}

	public string CurrentValue
	{
		get
		{
			TextNode textNode = Current as TextNode;
			if (textNode != null)
				return textNode.Text;

			// The integer is turned into text, so a parameter node with 24 yields "24". Plain
			// control words fall through to "".
			ControlWordWithParameterNode parameterNode = Current as ControlWordWithParameterNode;
			if (parameterNode != null)
				return parameterNode.Parameter.ToString();

			return "";
		}
	}

	public DocumentSettings Owner
	{
		get { return owner; }
	}

	public bool IsSkippable(int value)
	{
		return false;
	}

	public int GetCharSet()
	{
		int charSet = Depth;
		if (charSet == 0)
		{
			Font font = owner.DefaultFont;
			RtfReader reader = this as RtfReader;
			if (reader != null)
			{
				font = reader.CurrentFont;
				owner.SetFont(font, false);
				reader.RestoreFont();
			}
			charSet = font.GdiCharSet;
		}
		return charSet;
	}

	public Encoding GetEncoding()
	{
		return GetEncoding(GetCharSet(), owner.Culture);
	}

	public Encoding GetEncoding(int charSet)
	{
		return GetEncoding(charSet, owner.Culture);
	}

	//
	// maps a GDI character set to its Windows code page
	//
	public static Encoding GetEncoding(int charSet, CultureInfo culture)
	{
		// For example, charset 204 gives code page 1251. Any charset not listed, 0 included, falls
		// back to Encoding.Default.
		switch (charSet)
		{
			case 128: return Encoding.GetEncoding(932);		// Shift-JIS
			case 129: return Encoding.GetEncoding(949);		// Hangul
			case 130: return Encoding.GetEncoding(1361);	// Johab
			case 134: return Encoding.GetEncoding(936);		// GB2312
			case 136: return Encoding.GetEncoding(950);		// Big5
			case 161: return Encoding.GetEncoding(1253);	// Greek
			case 162: return Encoding.GetEncoding(1254);	// Turkish
			case 163: return Encoding.GetEncoding(1258);	// Vietnamese
			case 177: return Encoding.GetEncoding(1255);	// Hebrew
			case 178: return Encoding.GetEncoding(1256);	// Arabic
			case 186: return Encoding.GetEncoding(1257);	// Baltic
			case 204: return Encoding.GetEncoding(1251);	// Cyrillic
			case 222: return Encoding.GetEncoding(874);		// Thai
			case 238: return Encoding.GetEncoding(1250);	// Eastern Europe
			default: return Encoding.Default;
		}
	}
}
