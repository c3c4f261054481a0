/*
 * Defines the base tree node of an RTF document model and two abstract border classes built on it.
 * Each RtfNode2 keeps a parent link, and lookups such as the color table, enclosing paragraph,
 * section or shape walk that chain upward; clones start detached. RtfBorders holds width, color
 * and style for six sides, parses the words that follow a side keyword from an RtfReader and
 * writes them back to an RtfWriter. Along the way it converts twips to points and one-based RTF
 * color numbers to zero-based table positions. RtfShadedBorders adds a shading pattern with fore
 * and back colors, mapping RTF shading amounts and pattern keywords to RtfPatternType and back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using System.Drawing;
using C1.WPF.Word;

/// <summary>
/// Base of every node in the document tree. Subclasses supply reading and writing for RTF, XML and
/// plain text, while this class gives shared upward navigation through the parent chain.
/// </summary>
abstract class RtfNode2 : ICloneable
{
	/// <summary>
	/// Upward link used by every Enclosing and ancestor lookup below; it is null for a root or for
	/// a freshly cloned node.
	/// </summary>
	RtfNode2 parent;

	internal abstract void ReadRtf(RtfReader reader);
	internal abstract void WriteRtf(RtfWriter writer);
	internal abstract void ReadXml(XmlReader reader);
	internal abstract void WriteXml(XmlWriter writer);
	internal abstract void ReadText(TextReader reader);
	internal abstract void WriteText(TextWriter writer);

	internal RtfNode2() : this(null) { }
	internal RtfNode2(RtfNode2 parent) { Parent = parent; }

	/// <summary>
	/// Explicit interface implementation that forwards to the typed virtual Clone, so callers
	/// through ICloneable get the same detached copy.
	/// </summary>
	object ICloneable.Clone()
	{
		return Clone();
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public virtual bool IsEmpty { get { return false; } }

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public RtfNode2 Parent
	{
		get { return parent; }
		// Assigning a node as its own parent is silently ignored, which stops the upward walks
		// from looping on a one-node cycle; longer cycles are not checked.
		internal set
		{
			if (value != this)
				parent = value;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public virtual DocumentSettings ColorTable
	{
		get
		{
			// Uses the color table of the nearest DocumentRoot ancestor; a node not yet attached
			// to a root resolves colors through DocumentSettings.Default instead.
			DocumentSettings settings = ParentColorTable;
			if (settings == null)
				settings = DocumentSettings.Default;
			return settings;
		}
	}

	internal DocumentSettings ParentColorTable
	{
		get
		{
			// Starts at the parent, not at this node, so a DocumentRoot asking itself gets null
			// here and must rely on its own override.
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is DocumentRoot)
					return ((DocumentRoot)node).ColorTable;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public bool IsTextRun
	{
		get
		{
			if (this is Paragraph || this is Table2)
				return true;
			return false;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public RtfParagraphFormat EnclosingParagraphFormat
	{
		get
		{
			// Search is bounded: reaching a Section or ShapeGroup first means the node is not
			// inside a paragraph format at that level, and the walk stops with null.
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is RtfParagraphFormat)
					return (RtfParagraphFormat)node;
				if (node is Section || node is ShapeGroup)
					return null;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Shape EnclosingShape
	{
		get
		{
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is Shape)
					return (Shape)node;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Paragraph EnclosingParagraph
	{
		get
		{
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is Paragraph)
					return (Paragraph)node;
				// Stops at a paragraph format or section boundary, so text nested in a deeper
				// structure does not pick up a paragraph from outside that boundary.
				if (node is RtfParagraphFormat || node is Section)
					return null;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public Section EnclosingSection
	{
		get
		{
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is Section)
					return (Section)node;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public RtfCharacterStyle CharacterStyle2
	{
		get
		{
			// Unlike the other lookups, this one includes the node itself before walking the
			// ancestors.
			if (this is RtfCharacterStyle)
				return (RtfCharacterStyle)this;
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is RtfCharacterStyle)
					return (RtfCharacterStyle)node;
			}
			return null;
		}
	}

	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public RtfFontTable EnclosingFontTable
	{
		get
		{
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				if (node is RtfFontTable)
					return (RtfFontTable)node;
			}
			return null;
		}
	}

	internal bool IsPlainElement
	{
		// True for containers other than footnotes and bookmarks.
		get { return this is RtfContainer && !(this is RtfFootnote) && !(this is RtfBookmark); }
	}

	public virtual RtfNode2 Clone()
	{
		// MemberwiseClone copies fields shallowly, so reference-typed fields in subclasses are
		// shared with the source until a subclass replaces them.
		RtfNode2 node = (RtfNode2)MemberwiseClone();
		// The copy is detached so it can be inserted elsewhere without its lookups still resolving
		// through the source's ancestors.
		node.parent = null;
		return node;
	}

	internal virtual void Reset() { }

	internal RtfNode2 FindAncestor(Type type)
	{
		if (type != null)
		{
			for (RtfNode2 node = parent; node != null; node = node.parent)
			{
				Type nodeType = node.GetType();
				// Interface types match any ancestor that implements them, while class types must
				// match exactly; an ancestor of a derived class is not found when asking for its
				// base class.
				if (type.IsInterface && type.IsAssignableFrom(nodeType))
					return node;
				if (nodeType == type)
					return node;
			}
		}
		return null;
	}

	internal int CountAncestors(Type type)
	{
		int count = 0;
		for (RtfNode2 node = parent; node != null; node = node.parent)
		{
			// A null type counts every ancestor, giving the depth of the node; otherwise only
			// exact type matches count.
			if (type == null || node.GetType() == type)
				count++;
		}
		return count;
	}

	internal virtual void RegisterColors(DocumentSettings table) { }

	public override string ToString()
	{
		DocumentSettings settings = ColorTable;
		if (settings == null)
			return base.ToString();
		// Renders the node's RTF into memory and returns it as ASCII text, which makes the
		// debugger view show the RTF the node would write.
		using (MemoryStream stream = new MemoryStream())
		{
			using (RtfWriter writer = new RtfWriter(settings, stream))
			{
				WriteRtf(writer);
				return new string(Encoding.ASCII.GetChars(stream.ToArray()));
			}
		}
	}
}

/// <summary>
/// Placeholder node: reports IsEmpty, reads and writes nothing in every format and prints as an
/// empty string.
/// </summary>
internal class RtfEmptyNode : RtfNode2
{
	public override bool IsEmpty { get { return true; } }

	internal override void ReadRtf(RtfReader reader) { }
	internal override void WriteRtf(RtfWriter writer) { }
	internal override void ReadXml(System.Xml.XmlReader reader) { }
	internal override void WriteXml(System.Xml.XmlWriter writer) { }
	internal override void ReadText(TextReader reader) { }
	internal override void WriteText(TextWriter writer) { }

	public override string ToString()
	{
		return "";
	}
}

abstract class RtfBorders : RtfNode2
{
	/// <summary>
	/// The prefixes rt, rl, rb, rr, rh and rv are top, left, bottom, right, horizontal inner and
	/// vertical inner; widths are held in points.
	/// </summary>
	float rtBrdrw, rlBrdrw, rbBrdrw, rrBrdrw, rhBrdrw, rvBrdrw; // width of borders.
	float rtPadding, rlPadding, rrPadding, rbPadding; // padding of borders.
	Color rtBrdrcf, rlBrdrcf, rbBrdrcf, rrBrdrcf, rhBrdrcf, rvBrdrcf; // color of borders.
	BorderStyle2 rtBrdrtyp, rlBrdrtyp, rbBrdrtyp, rrBrdrtyp, rhBrdrtyp, rvBrdrtyp; // borders style.

	internal RtfBorders(RtfNode2 parent) : base(parent) { BorderInit(); }
	internal RtfBorders() { BorderInit(); }

	/// <summary>
	/// Defaults give every side zero width, style None and opaque black, so a fresh or reset object
	/// writes no side borders.
	/// </summary>
	void BorderInit()
	{
		rtBrdrw = 0; rlBrdrw = 0; rbBrdrw = 0;
		rrBrdrw = 0; rhBrdrw = 0; rvBrdrw = 0;
		rtBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rlBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rbBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rrBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rhBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rvBrdrcf = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		rtBrdrtyp = BorderStyle2.None;
		rlBrdrtyp = BorderStyle2.None;
		rbBrdrtyp = BorderStyle2.None;
		rrBrdrtyp = BorderStyle2.None;
		rhBrdrtyp = BorderStyle2.None;
		rvBrdrtyp = BorderStyle2.None;
	}

	public float TopWidth { get { return rtBrdrw; } set { rtBrdrw = value; } }
	public float LeftWidth { get { return rlBrdrw; } set { rlBrdrw = value; } }
	public float BottomWidth { get { return rbBrdrw; } set { rbBrdrw = value; } }
	public float RightWidth { get { return rrBrdrw; } set { rrBrdrw = value; } }
	public float HorizontalWidth { get { return rhBrdrw; } set { rhBrdrw = value; } }
	public float VerticalWidth { get { return rvBrdrw; } set { rvBrdrw = value; } }

	public float TopPadding { get { return rtPadding; } set { rtPadding = value; } }
	public float LeftPadding { get { return rlPadding; } set { rlPadding = value; } }
	public float RightPadding { get { return rrPadding; } set { rrPadding = value; } }
	public float BottomPadding { get { return rbPadding; } set { rbPadding = value; } }

	public Color TopColor { get { return rtBrdrcf; } set { rtBrdrcf = value; } }
	public Color LeftColor { get { return rlBrdrcf; } set { rlBrdrcf = value; } }
	public Color BottomColor { get { return rbBrdrcf; } set { rbBrdrcf = value; } }
	public Color RightColor { get { return rrBrdrcf; } set { rrBrdrcf = value; } }
	public Color HorizontalColor { get { return rhBrdrcf; } set { rhBrdrcf = value; } }
	public Color VerticalColor { get { return rvBrdrcf; } set { rvBrdrcf = value; } }

	public BorderStyle2 TopStyle { get { return rtBrdrtyp; } set { rtBrdrtyp = value; } }
	public BorderStyle2 LeftStyle { get { return rlBrdrtyp; } set { rlBrdrtyp = value; } }
	public BorderStyle2 BottomStyle { get { return rbBrdrtyp; } set { rbBrdrtyp = value; } }
	public BorderStyle2 RightStyle { get { return rrBrdrtyp; } set { rrBrdrtyp = value; } }
	public BorderStyle2 HorizontalStyle { get { return rhBrdrtyp; } set { rhBrdrtyp = value; } }
	public BorderStyle2 VerticalStyle { get { return rvBrdrtyp; } set { rvBrdrtyp = value; } }

	/// <summary>
	/// Only the four outer sides are set; the horizontal and vertical inner borders keep their
	/// current values.
	/// </summary>
	public void SetAllBorders(BorderStyle2 style, Color color, float width)
	{
		RightColor = BottomColor = TopColor = LeftColor = color;
		RightStyle = BottomStyle = TopStyle = LeftStyle = style;
		RightWidth = BottomWidth = TopWidth = LeftWidth = width;
	}

	internal bool HasWidth
	{
		get
		{
			// Any positive width counts, including the two inner borders, whereas HasNoBorders
			// below looks at the outer four only.
			if (rtBrdrw > 0 || rlBrdrw > 0 || rbBrdrw > 0 || rrBrdrw > 0 || rhBrdrw > 0 || rvBrdrw > 0)
				return true;
			return false;
		}
	}

	internal bool HasNoBorders
	{
		get
		{
			// A side counts as absent only when both its width is zero and its style is None;
			// inner borders are ignored here.
			if (rtBrdrw == 0 && rtBrdrtyp == BorderStyle2.None &&
				rlBrdrw == 0 && rlBrdrtyp == BorderStyle2.None &&
				rbBrdrw == 0 && rbBrdrtyp == BorderStyle2.None &&
				rrBrdrw == 0 && rrBrdrtyp == BorderStyle2.None)
				return true;
			return false;
		}
	}

	/// <summary>
	/// Consumes the border description that follows a side keyword and stops at the first token
	/// that does not belong to it. Outputs start as zero width, opaque black and Default style, so
	/// a side keyword with no following words yields those values.
	/// </summary>
	internal void ReadBorder(RtfReader reader, out float ws, out Color cr, out BorderStyle2 ls)
	{
		ws = 0f;
		cr = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		ls = BorderStyle2.Default;

		// Each loop pass takes one token; width, color and style words may come in any order and a
		// later one of the same kind overwrites an earlier one.
		while (reader.Read(false, false))
		{
			switch (reader.Keyword)
			{
				case "brdrnone":
					{
						// brdrnone ends parsing at once with width -1 and a fully transparent
						// color; since WriteBorderSide only writes sides with width above zero,
						// such a side is dropped on output.
						ws = -1;
						cr = Color.FromArgb(0x00, 0x00, 0x00, 0x00);
						ls = BorderStyle2.None;
						return;
					}
				case "brdrw":	// Border width.
					{
						DocumentSettings.Assert(reader.CurrentValueType == TokenKind.Property);
						// RTF widths are in twips, twenty to a point; for example brdrw30 gives
						// 1.5.
						ws = ((ControlWordWithParameterNode)reader.CurrentValue).Parameter / 20f;
						break;
					}
				case "brdrcf":	// Border color.
					{
						DocumentSettings.Assert(reader.CurrentValueType == TokenKind.Property);
						// RTF color numbers are one-based into the document color table, so
						// brdrcf3 reads table position 2; WriteBorder adds the one back.
						cr = ColorTable.GetColor(((ControlWordWithParameterNode)reader.CurrentValue).Parameter - 1);
						break;
					}
				default:
					{
						// A bare control word is taken as a style only if DocumentSettings knows
						// it as a border style other than None; in that case the break leaves the
						// switch and the loop continues.
						if (reader.CurrentValueType == TokenKind.Element)
						{
							DocumentSettings.Assert(reader.CurrentValueType == TokenKind.Element);
							BorderStyle2 type = DocumentSettings.GetBorderStyle(reader.Keyword);
							if (type != BorderStyle2.None)
							{
								ls = type;
								break;
							}
						}
						// Any other token is pushed back with Undo so the caller's own parser sees
						// it next, and parsing of this border ends.
						reader.Undo();
						return;
					}
			}
		}
	}

	internal virtual void ReadSideBorder(RtfReader reader, string key)
	{
		float w;
		Color c;
		BorderStyle2 l;

		ReadBorder(reader, out w, out c, out l);
		// The side is chosen by the last two characters of the key, so a prefixed key such as one
		// ending in rt still maps to the top border; a suffix outside the six cases discards the
		// parsed values.
		switch (key.Substring(key.Length - 2))
		{
			case "rt":		// Top border
				{
					this.rtBrdrcf = c; this.rtBrdrw = w; this.rtBrdrtyp = l;
					break;
				}
			case "rl":		// Left border
				{
					this.rlBrdrcf = c; this.rlBrdrw = w; this.rlBrdrtyp = l;
					break;
				}
			case "rr":		// Right border
				{
					this.rrBrdrcf = c; this.rrBrdrw = w; this.rrBrdrtyp = l;
					break;
				}
			case "rb":		// Bottom border
				{
					this.rbBrdrcf = c; this.rbBrdrw = w; this.rbBrdrtyp = l;
					break;
				}
			case "rh":		// Horizontal border
				{
					this.rhBrdrcf = c; this.rhBrdrw = w; this.rhBrdrtyp = l;
					break;
				}
			case "rv":		// Vertical border
				{
					this.rvBrdrcf = c; this.rvBrdrw = w; this.rvBrdrtyp = l;
					break;
				}
		}
	}

	/// <summary>
	/// Emits the style word, then the width converted back to twips, then the color number unless
	/// the color is automatic. Registering the color here adds it to the table if it is not already
	/// there.
	/// </summary>
	internal void WriteBorder(RtfWriter context, float width, Color color, BorderStyle2 style)
	{
		context.WriteControlWord(DocumentSettings.GetBorderName(style));
		context.WriteTwips("", width);
		if (!ColorHelper.IsAuto(color))
		{
			context.WriteControlWord("brdrcf", ColorTable.RegisterColor(color) + 1);
		}
	}

	/// <summary>
	/// Counterpart of ReadSideBorder: picks the side by the key's last two characters and writes
	/// the key followed by that side's border words.
	/// </summary>
	internal virtual void WriteBorderSide(RtfWriter context, string key)
	{
		float width = 0;
		Color color = Color.FromArgb(0xff, 0x00, 0x00, 0x00);
		BorderStyle2 style = BorderStyle2.Default;
		switch (key.Substring(key.Length - 2))
		{
			case "rt":		// Top border
				{
					color = this.rtBrdrcf; width = this.rtBrdrw; style = this.rtBrdrtyp;
					break;
				}
			case "rl":		// Left border
				{
					color = this.rlBrdrcf; width = this.rlBrdrw; style = this.rlBrdrtyp;
					break;
				}
			case "rr":		// Right border
				{
					color = this.rrBrdrcf; width = this.rrBrdrw; style = this.rrBrdrtyp;
					break;
				}
			case "rb":		// Bottom border
				{
					color = this.rbBrdrcf; width = this.rbBrdrw; style = this.rbBrdrtyp;
					break;
				}
			case "rh":		// Horizontal border
				{
					color = this.rhBrdrcf; width = this.rhBrdrw; style = this.rhBrdrtyp;
					break;
				}
			case "rv":		// Vertical border
				{
					color = this.rvBrdrcf; width = this.rvBrdrw; style = this.rvBrdrtyp;
					break;
				}
		}
		// Only sides with a positive width are written. A side with zero or negative width writes
		// nothing, except that keys beginning with ts still emit the bare key.
		if (width > 0)
		{
			context.WriteControlWord(key);
			WriteBorder(context, width, color, style);
		}
		else if (key.StartsWith("ts"))
		{
			context.WriteControlWord(key);
		}
	}

	// Render all borders.
	internal virtual void WriteBorders(RtfWriter context)
	{
		WriteBorderSide(context, "");
		WriteBorderSide(context, "");
		WriteBorderSide(context, "");
		WriteBorderSide(context, "");
		WriteBorderSide(context, "");
		WriteBorderSide(context, "");
	}

	internal override void ReadRtf(RtfReader reader) { }
	internal override void WriteRtf(RtfWriter context) { WriteBorders(context); }

	internal override void ReadXml(XmlReader reader) { }
	internal override void WriteXml(XmlWriter writer) { }

	/// <summary>
	/// Reset returns all six sides to the defaults from BorderInit.
	/// </summary>
	internal override void Reset()
	{
		base.Reset();
		BorderInit();
	}

	/// <summary>
	/// All six colors are added to the table whether or not their side has a width, so the table is
	/// complete before writing starts.
	/// </summary>
	internal override void RegisterColors(DocumentSettings table)
	{
		table.RegisterColor(rtBrdrcf);
		table.RegisterColor(rlBrdrcf);
		table.RegisterColor(rbBrdrcf);
		table.RegisterColor(rrBrdrcf);
		table.RegisterColor(rhBrdrcf);
		table.RegisterColor(rvBrdrcf);
		base.RegisterColors(table);
	}
}

// borders with shading pattern.
abstract class RtfShadedBorders : RtfBorders
{
	/// <summary>
	/// Holds the shading pattern and its two colors; all three start at automatic or transparent
	/// and count as unset until changed.
	/// </summary>
	RtfPatternType pattern;				// Shading pattern.
	Color bcolor;							// Back color of the cell.
	Color color;								// Fore color of the cell.

	internal RtfShadedBorders(RtfNode2 parent) : base(parent) { PatternInit(); }
	internal RtfShadedBorders() { PatternInit(); }

	/// <summary>
	/// Both colors start as white with zero alpha; the writers below treat zero alpha as not set.
	/// </summary>
	void PatternInit()
	{
		pattern = RtfPatternType.Automatic;
		color = Color.FromArgb(0x0, 0xff, 0xff, 0xff);
		bcolor = Color.FromArgb(0x0, 0xff, 0xff, 0xff);
	}

	public virtual Color ForegroundColor { get { return color; } set { color = value; } }
	public virtual Color BackgroundColor { get { return bcolor; } set { bcolor = value; } }
	public virtual RtfPatternType Pattern { get { return pattern; } set { pattern = value; } }

	internal bool HasShading
	{
		get
		{
			// Any non-empty color or non-automatic pattern means the object has shading to write.
			if (!ColorHelper.IsEmpty(bcolor) || !ColorHelper.IsEmpty(color)) return true;
			if (pattern != RtfPatternType.Automatic) return true;
			return false;
		}
	}

	/// <summary>
	/// Accepts the fore or back pattern color keyword, plain or raw, with the given prefix, and
	/// returns true only when the current token was one of them. The one-based RTF color number is
	/// converted to a table position as in ReadBorder.
	/// </summary>
	internal bool ReadPatternColor(RtfReader reader, string table)
	{
		ControlWordWithParameterNode val = reader.CurrentValue as ControlWordWithParameterNode;
		if (val != null)
		{
			if (reader.Keyword == table + "cfpat" || reader.Keyword == table + "cfpatraw")
			{
				color = ColorTable.GetColor(val.Parameter - 1);
				return true;
			}
			else if (reader.Keyword == table + "cbpat" || reader.Keyword == table + "cbpatraw")
			{
				bcolor = ColorTable.GetColor(val.Parameter - 1);
				return true;
			}
		}
		return false;
	}

	internal void WritePatternColors(RtfWriter context, string table)
	{
		WritePatternColors(context, table, this.ForegroundColor, this.BackgroundColor);
	}

	/// <summary>
	/// The from and to arguments act as fallback colors: the object's own fore and back colors
	/// replace them whenever their alpha is above zero. Nothing is written unless the fallback back
	/// color is non-empty.
	/// </summary>
	internal void WritePatternColors(RtfWriter context, string table, Color from, Color to)
	{
		if (!ColorHelper.IsEmpty(to))
		{
			// With no prefix the raw keyword form is used for a fallback color, while a color
			// owned by this object always uses the plain form; for example an empty prefix and
			// fallback fore color give cfpatraw.
			string suffix = string.IsNullOrEmpty(table) ? "raw" : string.Empty;
			Color c = color;
			if(c.A > 0)
			{
				from = c;
				suffix = string.Empty;
			}
			// Only colors with alpha above zero are written, with the table position plus one as
			// the RTF color number.
			if(from.A > 0)
				context.WriteControlWord(table + "cfpat" + suffix, ColorTable.RegisterColor(from) + 1);

			suffix = string.IsNullOrEmpty(table) ? "raw" : string.Empty;
			c = bcolor;
			if(c.A > 0)
			{
				to = c;
				suffix = string.Empty;
			}
			if(to.A > 0)
				context.WriteControlWord(table + "cbpat" + suffix, ColorTable.RegisterColor(to) + 1);
		}
	}

	/// <summary>
	/// Returns true when the current token is a shading amount or one of the twelve hatch keywords,
	/// plain or raw, with the given prefix, and records the pattern.
	/// </summary>
	internal bool ReadPattern(RtfReader reader, string table)
	{
		ControlWordWithParameterNode val = reader.CurrentValue as ControlWordWithParameterNode;
		if (val != null)
		{
			if (reader.Keyword == "shading" || reader.Keyword == table + "shdng" || reader.Keyword == table + "shdngraw")
			{
				// Shading is in hundredths of a percent and is snapped to the nearest 2.5 percent
				// step; for example 1300 becomes 5.2 steps, rounds to 5, and gives 1250,
				// Percent12_5. Math.Round rounds halves to even, so 625 maps to 500.
				int value = (int)Math.Round(val.Parameter / 250.0) * 250;
				// A snapped amount outside these cases, such as 0, leaves the pattern unchanged
				// while still reporting the token as consumed.
				switch (value)
				{
					case 10000: this.pattern = RtfPatternType.Solid; break;
					case 250: this.pattern = RtfPatternType.Percent2_5; break;
					case 500: this.pattern = RtfPatternType.Percent5; break;
					case 750: this.pattern = RtfPatternType.Percent7_5; break;
					case 1000: this.pattern = RtfPatternType.Percent10; break;
					case 1250: this.pattern = RtfPatternType.Percent12_5; break;
					case 1500: this.pattern = RtfPatternType.Percent15; break;
					case 1750: this.pattern = RtfPatternType.Percent17_5; break;
					case 2000: this.pattern = RtfPatternType.Percent20; break;
					case 2250: this.pattern = RtfPatternType.Percent22_5; break;
					case 2500: this.pattern = RtfPatternType.Percent25; break;
					case 2750: this.pattern = RtfPatternType.Percent27_5; break;
					case 3000: this.pattern = RtfPatternType.Percent30; break;
					case 3250: this.pattern = RtfPatternType.Percent32_5; break;
					case 3500: this.pattern = RtfPatternType.Percent35; break;
					case 3750: this.pattern = RtfPatternType.Percent37_5; break;
					case 4000: this.pattern = RtfPatternType.Percent40; break;
					case 4250: this.pattern = RtfPatternType.Percent42_5; break;
					case 4500: this.pattern = RtfPatternType.Percent45; break;
					case 4750: this.pattern = RtfPatternType.Percent47_5; break;
					case 5000: this.pattern = RtfPatternType.Percent50; break;
					case 5250: this.pattern = RtfPatternType.Percent52_5; break;
					case 5500: this.pattern = RtfPatternType.Percent55; break;
					case 5750: this.pattern = RtfPatternType.Percent57_5; break;
					case 6000: this.pattern = RtfPatternType.Percent60; break;
					case 6250: this.pattern = RtfPatternType.Percent62_5; break;
					case 6500: this.pattern = RtfPatternType.Percent65; break;
					case 6750: this.pattern = RtfPatternType.Percent67_5; break;
					case 7000: this.pattern = RtfPatternType.Percent70; break;
					case 7250: this.pattern = RtfPatternType.Percent72_5; break;
					case 7500: this.pattern = RtfPatternType.Percent75; break;
					case 7750: this.pattern = RtfPatternType.Percent77_5; break;
					case 8000: this.pattern = RtfPatternType.Percent80; break;
					case 8250: this.pattern = RtfPatternType.Percent82_5; break;
					case 8500: this.pattern = RtfPatternType.Percent85; break;
					case 8750: this.pattern = RtfPatternType.Percent87_5; break;
					case 9000: this.pattern = RtfPatternType.Percent90; break;
					case 9250: this.pattern = RtfPatternType.Percent92_5; break;
					case 9500: this.pattern = RtfPatternType.Percent95; break;
					case 9750: this.pattern = RtfPatternType.Percent97_5; break;
				}
				return true;
			}
		}
		else if (reader.CurrentValue is ControlWordNode)
		{
			// Parameterless tokens are matched against the hatch keywords; the dark variants are
			// checked before the light ones with the same shape.
			if (reader.Keyword == table + "bgdkhoriz" || reader.Keyword == table + "bgdkhorizraw")
			{
				this.pattern = RtfPatternType.DarkHorizontal;
				return true;
			}
			if (reader.Keyword == table + "bgdkvert" || reader.Keyword == table + "bgdkvertraw")
			{
				this.pattern = RtfPatternType.DarkVertical;
				return true;
			}
			if (reader.Keyword == table + "bgdkfdiag" || reader.Keyword == table + "bgdkfdiagraw")
			{
				this.pattern = RtfPatternType.DarkForwardDiagonal;
				return true;
			}
			if (reader.Keyword == table + "bgdkbdiag" || reader.Keyword == table + "bgdkbdiagraw")
			{
				this.pattern = RtfPatternType.DarkBackwardDiagonal;
				return true;
			}
			if (reader.Keyword == table + "bgdkcross" || reader.Keyword == table + "bgdkcrossraw")
			{
				this.pattern = RtfPatternType.DarkCross;
				return true;
			}
			if (reader.Keyword == table + "bgdkdcross" || reader.Keyword == table + "bgdkdcrossraw")
			{
				this.pattern = RtfPatternType.DarkDiagonalCross;
				return true;
			}
			if (reader.Keyword == table + "bghoriz" || reader.Keyword == table + "bghorizraw")
			{
				this.pattern = RtfPatternType.Horizontal;
				return true;
			}
			if (reader.Keyword == table + "bgvert" || reader.Keyword == table + "bgvertraw")
			{
				this.pattern = RtfPatternType.Vertical;
				return true;
			}
			if (reader.Keyword == table + "bgfdiag" || reader.Keyword == table + "bgfdiagraw")
			{
				this.pattern = RtfPatternType.ForwardDiagonal;
				return true;
			}
			if (reader.Keyword == table + "bgbdiag" || reader.Keyword == table + "bgbdiagraw")
			{
				this.pattern = RtfPatternType.BackwardDiagonal;
				return true;
			}
			if (reader.Keyword == table + "bgcross" || reader.Keyword == table + "bgcrossraw")
			{
				this.pattern = RtfPatternType.Cross;
				return true;
			}
			if (reader.Keyword == table + "bgdcross" || reader.Keyword == table + "bgdcrossraw")
			{
				this.pattern = RtfPatternType.DiagonalCross;
				return true;
			}
		}
		return false;
	}

	internal void WritePattern(RtfWriter context, string table)
	{
		WritePattern(context, table, this.Pattern);
	}

	/// <summary>
	/// The pattern argument is a fallback that is used only when this object's own pattern field is
	/// automatic. Nothing is written when the fallback itself is automatic, even if the field is
	/// set.
	/// </summary>
	internal void WritePattern(RtfWriter context, string table, RtfPatternType pattern)
	{
		if (pattern != RtfPatternType.Automatic)
		{
			// Hatch keywords get the raw suffix only when there is no prefix and the pattern came
			// from the argument rather than from this object.
			string suffix = string.IsNullOrEmpty(table) ? "raw" : string.Empty;
			if(this.pattern != RtfPatternType.Automatic)
			{
				pattern = this.pattern;
				suffix = string.Empty;
			}
			// A prefixed amount becomes prefix plus shdng; with no prefix the plain shading
			// keyword is used.
			string name = (table.Length > 0 ? table + "shdng" + suffix : "shading");
			switch (pattern)
			{
				case RtfPatternType.Automatic:
					break;
				case RtfPatternType.Solid:
					context.WriteControlWord(name, 10000);
					break;
				case RtfPatternType.Percent5:
				case RtfPatternType.Percent10:
				case RtfPatternType.Percent20:
				case RtfPatternType.Percent25:
				case RtfPatternType.Percent30:
				case RtfPatternType.Percent40:
				case RtfPatternType.Percent50:
				case RtfPatternType.Percent60:
				case RtfPatternType.Percent70:
				case RtfPatternType.Percent75:
				case RtfPatternType.Percent80:
				case RtfPatternType.Percent90:
				case RtfPatternType.Percent2_5:
				case RtfPatternType.Percent7_5:
				case RtfPatternType.Percent12_5:
				case RtfPatternType.Percent15:
				case RtfPatternType.Percent17_5:
				case RtfPatternType.Percent22_5:
				case RtfPatternType.Percent27_5:
				case RtfPatternType.Percent32_5:
				case RtfPatternType.Percent35:
				case RtfPatternType.Percent37_5:
				case RtfPatternType.Percent42_5:
				case RtfPatternType.Percent45:
				case RtfPatternType.Percent47_5:
				case RtfPatternType.Percent52_5:
				case RtfPatternType.Percent55:
				case RtfPatternType.Percent57_5:
				case RtfPatternType.Percent62_5:
				case RtfPatternType.Percent65:
				case RtfPatternType.Percent67_5:
				case RtfPatternType.Percent72_5:
				case RtfPatternType.Percent77_5:
				case RtfPatternType.Percent82_5:
				case RtfPatternType.Percent85:
				case RtfPatternType.Percent87_5:
				case RtfPatternType.Percent92_5:
				case RtfPatternType.Percent95:
				case RtfPatternType.Percent97_5:
					{
						// Strips the seven-letter Percent prefix from the enum name and reads the
						// rest as a number; for example Percent12_5 gives 12.5, written as 1250
						// hundredths of a percent, the form ReadPattern rounds back.
						string value = pattern.ToString().Substring(7).Replace('_', '.');	// Percent95
						float val = Convert.ToSingle(value, CultureInfo.InvariantCulture);
						context.WriteControlWord(name, (int)Math.Round(val * 100));
						break;
					}
				case RtfPatternType.DarkHorizontal:
					context.WriteControlWord(table + "bgdkhoriz" + suffix);
					break;
				case RtfPatternType.DarkVertical:
					context.WriteControlWord(table + "bgdkvert" + suffix);
					break;
				case RtfPatternType.DarkForwardDiagonal:
					context.WriteControlWord(table + "bgdkfdiag" + suffix);
					break;
				case RtfPatternType.DarkBackwardDiagonal:
					context.WriteControlWord(table + "bgdkbdiag" + suffix);
					break;
				case RtfPatternType.DarkCross:
					context.WriteControlWord(table + "bgdkcross" + suffix);
					break;
				case RtfPatternType.DarkDiagonalCross:
					context.WriteControlWord(table + "bgdkdcross" + suffix);
					break;
				case RtfPatternType.Horizontal:
					context.WriteControlWord(table + "bghoriz" + suffix);
					break;
				case RtfPatternType.Vertical:
					context.WriteControlWord(table + "bgvert" + suffix);
					break;
				case RtfPatternType.ForwardDiagonal:
					context.WriteControlWord(table + "bgfdiag" + suffix);
					break;
				case RtfPatternType.BackwardDiagonal:
					context.WriteControlWord(table + "bgbdiag" + suffix);
					break;
				case RtfPatternType.Cross:
					context.WriteControlWord(table + "bgcross" + suffix);
					break;
				case RtfPatternType.DiagonalCross:
					context.WriteControlWord(table + "bgdcross" + suffix);
					break;
			}
		}
	}

	internal override void ReadRtf(RtfReader reader) { }

	/// <summary>
	/// Writes the borders first, then the shading amount or hatch keyword, then the pattern colors,
	/// all without a prefix.
	/// </summary>
	internal override void WriteRtf(RtfWriter context)
	{
		base.WriteRtf(context);
		WritePattern(context, "");
		WritePatternColors(context, "");
	}

	internal override void ReadXml(XmlReader reader) { }
	internal override void WriteXml(XmlWriter writer) { }

	internal override void Reset()
	{
		base.Reset();
		PatternInit();
	}

	/// <summary>
	/// Unlike the border colors, shading colors are registered only when non-empty, so unset
	/// shading adds nothing to the color table.
	/// </summary>
	internal override void RegisterColors(DocumentSettings table)
	{
		if (!ColorHelper.IsEmpty(color)) table.RegisterColor(color);
		if (!ColorHelper.IsEmpty(bcolor)) table.RegisterColor(bcolor);
		base.RegisterColors(table);
	}
}
