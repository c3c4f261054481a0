/*
 * Builds a text buffer from styled text pieces and inline objects, then lays it out into lines of
 * runs and answers geometry questions about character positions. Subclasses supply the measuring,
 * arranging and drawing through the abstract members. AddText and AddObject append to Builder and
 * ItemStore in text order. Layout copies the buffer into FullText, reads settings from Style and
 * hands off to ArrangeLines, which can use SplitLines, ComputeDirection, ResolveAlignment and
 * DistributeSpans. Draw, GetRegion, GetRects and GetCharRect then map positions to lines and runs
 * through FindCharLocation and GetCornerPoints, so Style and ScriptContext must be set and content
 * added before Layout.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

using C1.C1Preview;

/// <summary>
/// The base holds the text, items, lines and option flags and does the shared bookkeeping.
/// Disposing it disposes the items and empties all three lists.
/// </summary>
internal abstract class TextLayoutBase : IDisposable
{
	#region Fields

	/// <summary>
	/// Passed to the shared FloatComparer, through which every angle test in this class is made.
	/// </summary>
	internal const float Tolerance = 0.01f;
	internal const char TabChar = '\t';
	internal const char SpaceChar = ' ';
	/// <summary>
	/// SkipLineBreak and SplitLines treat either CR or LF as a line end.
	/// </summary>
	internal const char CarriageReturnChar = '\r';
	internal const char LineFeedChar = '\n';
	/// <summary>
	/// AddObject appends this once per inline object, so each object takes exactly one text
	/// position, matching ShapeItem.Length of 1.
	/// </summary>
	internal const char ObjectChar = 'A';
	/// <summary>
	/// Bit masks within LayoutFlags. The bool properties of the outer class test and set them
	/// through Utils.TestFlags and Utils.SetFlags, so all these options share one int.
	/// </summary>
	internal const int FlagStartsLine = 0x01;
	internal const int FlagEndsLine = 0x02;
	internal const int FlagVerticalMetrics = 0x04;
	internal const int FlagHasSpacing = 0x08;
	internal const int FlagHasBorder = 0x10;
	internal const int FlagLayoutPending = 0x20;
	internal const int FlagClipped = 0x40;

	internal const int FlagJustified = 0x80;
	internal const int FlagRightToLeft = 0x100;
	internal const int FlagOwnAlignment = 0x200;
	internal const int FlagClipActive = 0x400;
	internal const int FlagMirrored = 0x800;
	internal const int FlagReserved = 0x1000;

	internal const byte FlagDefault = 0x01;

	protected static Utils.FC FloatComparer = new Utils.FC(Tolerance);
	/// <summary>
	/// GDI+ point types for a four-point outline: a start point followed by three line points. Each
	/// GraphicsPath that GetRegion builds from four corners therefore traces a quadrilateral.
	/// </summary>
	protected static byte[] PathPointTypes = new byte[] { 0, 1, 1, 1 };

	protected int LayoutFlags;
	protected UnitTypeEnum DefaultUnitValue, ResolvedUnitValue;
	protected float CreationDpiValue;
	protected Graphics CreationGraphicsValue;
	/// <summary>
	/// The style's line spacing divided by 100, for example 150 becomes 1.5. It is exposed as
	/// LineHeight.
	/// </summary>
	protected float LineHeightScale;
	/// <summary>
	/// Text angle in degrees after AdjustAngle and Utils.AngleNorm. CosAngle and SinAngle are
	/// computed from it in the same step and must stay consistent with it.
	/// </summary>
	protected double AngleDegrees;
	protected double CosAngle, SinAngle;
	/// <summary>
	/// Set by ComputeDirection. For horizontal flow HorizontalStep is the sign of CosAngle and
	/// VerticalStep is 0; for vertical flow it is the reverse, using the sign of SinAngle.
	/// </summary>
	protected int HorizontalStep, VerticalStep;
	/// <summary>
	/// Chosen by ResolveAlignment from HorzAlign, VertAlign, OwnAlignment, Mirrored and the
	/// StartsLine and EndsLine flags.
	/// </summary>
	protected LineAlignment HorizontalAlign, VerticalAlign;
	/// <summary>
	/// Copy of Builder taken by Layout. All position-based queries index into it, so it reflects
	/// the content as of the last Layout that had text.
	/// </summary>
	protected string FullText;
	protected Style DefaultStyle;
	protected C1.C1Preview.Scripting.IScriptContext ActiveScriptContext;
	protected double ExtraSpacingValue;
	protected AlignHorzEnum HorzAlignValue;
	protected AlignVertEnum VertAlignValue;
	protected TextDirection DirectionValue;
	protected WordWrapMode WrapModeValue;
	protected double OffsetXValue, OffsetYValue;
	/// <summary>
	/// RecalcTotalLength sums the lengths of the first LineCountValue entries of LineStore into
	/// TotalLengthValue.
	/// </summary>
	protected int LineCountValue, TotalLengthValue;

	/// <summary>
	/// Builder and ItemStore grow together. Each item's Start is the Builder length at the moment
	/// the item was added.
	/// </summary>
	protected StringBuilder Builder = new StringBuilder();
	/// <summary>
	/// SplitLines appends to this, and DistributeSpans fills each line with runs cut from the
	/// items.
	/// </summary>
	protected List<LayoutLine> LineStore = new List<LayoutLine>();
	protected List<TabStop> TabStopItems = new List<TabStop>();
	protected List<LayoutItem> ItemStore = new List<LayoutItem>();

	#endregion

	protected TextLayoutBase()
	{
	}

	#region Abstract members

	protected abstract bool IsRegionVisible(
		int x, int y, Rectangle clip, float dpiX, float dpiY);

	protected abstract TextItem CreateTextItem(
		Style style, int start, int length, string fontFamilyName, int tag, C1Hyperlink link, C1LinkTarget linkTarget);

	protected abstract ShapeItem CreateShapeItem(
		Style style, LayoutObject shape, int start, C1Hyperlink link, C1LinkTarget linkTarget);

	protected abstract void ArrangeLines(double width, double height, bool autoWidth, bool autoHeight);

	protected abstract void DrawLines(Graphics g, int x, int y, Rectangle clip);

	protected abstract void DrawLines(C1.C1Preview.GraphicsUtils.GdiDc dc, int x, int y, Rectangle clip);

	protected abstract LayoutLine CreateLine(int start, int verticalLength, int length, int horizontalLength, bool isWrapped);

	protected abstract PointD[] GetCornerPoints(int position, int lineIndex, int runIndex, int lineOffset, int runOffset);

	public abstract void GetCharPosition(int lineIndex, int runIndex, out PointD origin, out double width, out double height);

	public abstract void GetTextMetrics(int lineIndex, int runIndex, out string text, out double[] widths);

	public abstract void DrawDecoration(Graphics g, double x, double y, int lineIndex, int runIndex);

	public abstract double MeasureRunWidth(LayoutRun run);

	public abstract void GetRunCorners(int lineIndex, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft);

	public abstract double GetBaselineOffset();

	#endregion

	#region Static helpers

	/// <summary>
	/// Merges hyperlink attributes by state priority: active over hover over visited over normal.
	/// Each MergeWith call appears to take the receiver's values first and fill the rest from its
	/// argument.
	/// </summary>
	protected static C1HyperlinkAttrs ResolveHyperlinkAttrs(TextLayoutBase layout, LayoutItem item)
	{
		// The attributes for each extra state are fetched only when that state's bit is set in
		// Hyperlink.State, and are left null otherwise. item.Hyperlink must therefore be non-null
		// here.
		C1HyperlinkAttrs normal = item.Style.GetHyperlinkAttrs(layout.ScriptContext);
		C1HyperlinkAttrs visited = (item.Hyperlink.State & C1HyperlinkStateEnum.Visited) != 0 ? item.Style.GetVisitedHyperlinkAttrs(layout.ScriptContext) : null;
		C1HyperlinkAttrs hover = (item.Hyperlink.State & C1HyperlinkStateEnum.Hover) != 0 ? item.Style.GetHoverHyperlinkAttrs(layout.ScriptContext) : null;
		C1HyperlinkAttrs active = (item.Hyperlink.State & C1HyperlinkStateEnum.Active) != 0 ? item.Style.GetActiveHyperlinkAttrs(layout.ScriptContext) : null;
		if (active != null)
		{
			return active.MergeWith(hover).MergeWith(visited).MergeWith(normal);
		}
		if (hover != null)
		{
			return hover.MergeWith(visited).MergeWith(normal);
		}
		if (visited != null)
		{
			return visited.MergeWith(normal);
		}
		return normal;
	}

	/// <summary>
	/// Returns in length how many chars form one classification unit at index, and the class to
	/// look up in the break table. A surrogate pair gets the fixed class 30 because CharClasses is
	/// indexed by a single UTF-16 char.
	/// </summary>
	internal static void GetCharClass(string text, int index, out int length, out byte charClass)
	{
		if (char.IsSurrogatePair(text, index))
		{
			length = 2;
			charClass = 30;
			return;
		}

		char ch = text[index];
		// A char from U+3040 up to U+309F followed by U+309A is taken as one two-char unit,
		// classed by its first char. The break scan therefore never splits the pair.
		if (ch >= '\u3040' && ch < '\u30A0' && index < text.Length - 1 && text[index + 1] == '\u309A')
		{
			length = 2;
			charClass = SurrogateClassifier.CharClasses[ch];
			return;
		}

		length = 1;
		charClass = SurrogateClassifier.CharClasses[text[index]];
	}

	/// <summary>
	/// Moves pos from a candidate break index to where the next segment starts. If pos sits on a
	/// space, only that run of spaces is skipped. In Normal mode the text is rescanned from start
	/// up to pos, and pos moves back to just after the last allowed break. In other modes pos only
	/// skips following spaces.
	/// </summary>
	internal static void FindWrapPoint(string text, WordWrapMode mode, int start, ref int pos)
	{
		if (text[pos] == SpaceChar)
		{
			while (pos < text.Length && text[pos] == SpaceChar)
			{
				pos++;
			}
			return;
		}

		if (mode == WordWrapMode.Normal)
		{
			int limit = pos;
			pos = start;
			byte charClass;
			byte prevClass = 9;
			byte lastClass = 9;
			int lastNonSpace = -1;
			int breakAt = -1;
			// The scan includes limit itself. breakAt records the last allowed break: either a
			// space, or the last char of the previous unit not of class 9 when the pair table
			// allows a break before the current unit.
			while (pos <= limit)
			{
				int length;
				GetCharClass(text, pos, out length, out charClass);
				if (charClass == 9)
				{
					if (length == 1 && text[pos] == SpaceChar)
					{
						breakAt = pos;
					}
				}
				else
				{
					if (lastNonSpace != -1)
					{
						BreakRule rule = SurrogateClassifier.BreakRules[lastClass, charClass];
						// A break between two non-blank classes comes from the pair table. The AfterSpace
						// rule only allows the break when a blank came just before.
						if (rule == BreakRule.Always || rule == BreakRule.AfterSpace && pos != 0 && prevClass == 9)
						{
							breakAt = lastNonSpace;
						}
					}
					// lastNonSpace points at the final char of the unit, so a break after a
					// two-char unit falls after both of its chars.
					lastNonSpace = pos + length - 1;
					lastClass = charClass;
				}
				prevClass = charClass;
				pos += length;
			}

			// With no break found, the segment ends at limit itself. Otherwise it resumes just
			// after breakAt: a space recorded at index 2 gives pos 3, and the loop below then
			// moves past any further spaces.
			if (breakAt == -1)
			{
				pos = limit;
			}
			else
			{
				pos = breakAt + 1;
			}
		}

		while (pos < text.Length && text[pos] == SpaceChar)
		{
			pos++;
		}
	}

	/// <summary>
	/// Consumes one line break at pos: a CR or an LF, plus a second char only when it is the other
	/// one of the pair. "\r\n" and "\n\r" each count as one break. "\n\n" counts as two, leaving
	/// pos on the second LF.
	/// </summary>
	internal static void SkipLineBreak(string text, ref int pos)
	{
		if (pos < text.Length && (text[pos] == CarriageReturnChar || text[pos] == LineFeedChar))
		{
			char first = text[pos];
			pos++;
			if (pos < text.Length && (text[pos] == CarriageReturnChar || text[pos] == LineFeedChar) && text[pos] != first)
			{
				pos++;
			}
		}
	}

	internal static bool IsBlankChar(char ch)
	{
		return ch == SpaceChar || ch == '\0';
	}

	internal static bool IsZeroAngle(float angle)
	{
		return FloatComparer.EQ(Utils.AngleNorm(angle), 0f);
	}

	internal static bool IsRightAngle(float angle)
	{
		return FloatComparer.EQ(Utils.AngleNorm(angle), 90f);
	}

	/// <summary>
	/// Adds delta = target - current to the entries of widths. When useSpaces is set and delta is
	/// positive, the change goes to the space and tab entries after any leading blanks. Otherwise
	/// it is spread over all entries. text must be at least widths.Length - 1 chars long wherever
	/// it is indexed.
	/// </summary>
	internal static void SpreadJustify(ref int[] widths, int target, int current, string text, bool useSpaces, bool spacesOnly)
	{
		int i, step, share, spaceCount, firstChar;
		int delta = target - current;
		int absDelta = Math.Abs(delta);
		// Zero or one width cannot be redistributed, so nothing changes.
		if (widths.Length <= 1)
		{
			return;
		}

		spaceCount = 0;
		firstChar = 0;
		if (useSpaces && text != null)
		{
			firstChar = 0;
			while (firstChar < text.Length && (text[firstChar] == TabChar || text[firstChar] == SpaceChar))
			{
				firstChar++;
			}
			// The last char is never counted, so a trailing blank receives no extra width.
			for (i = firstChar; i < text.Length - 1; i++)
			{
				if (text[i] == TabChar || text[i] == SpaceChar)
				{
					spaceCount++;
				}
			}
		}

		// With spacesOnly set and no interior blanks found, the widths are left unchanged.
		if (spaceCount <= 0 && spacesOnly)
		{
			return;
		}

		// Example with text "a b c" and delta 5: spaceCount is 2 and share is 2, so indexes 1 and
		// 3 gain 2 each, leaving delta 1. The second loop gives that unit to index 1, so the gaps
		// grow by 3 and 2. A negative delta goes to the else branch even when there are spaces.
		if (spaceCount > 0 && delta > 0)
		{
			share = delta / spaceCount;
			if (share != 0)
			{
				for (i = firstChar; i < widths.Length - 1; i++)
				{
					if (text[i] == TabChar || text[i] == SpaceChar)
					{
						widths[i] += share;
						delta -= share;
					}
				}
			}
			share = Math.Sign(delta);
			for (i = firstChar; i < widths.Length - 1 && delta != 0; i++)
			{
				if (text[i] == SpaceChar || text[i] == TabChar)
				{
					widths[i] += share;
					delta -= share;
				}
			}
		}
		else
		{
			// A change of at least one unit per entry is first split evenly over every entry
			// except the last. For example, delta 5 over 4 widths adds 1 to indexes 0 to 2 and
			// leaves 2.
			if (absDelta >= widths.Length)
			{
				step = delta / (widths.Length - 1);
				for (i = 0; i < widths.Length - 1; i++)
				{
					widths[i] += step;
					delta -= step;
				}
				absDelta = Math.Abs(delta);
			}
			// The remainder goes out one unit at a time, every widths.Length / absDelta entries; a
			// remainder of 2 over 4 widths touches indexes 0 and 2. Any unit still left after the
			// loop lands on the middle entry.
			if (delta != 0)
			{
				share = Math.Sign(delta);
				step = widths.Length / absDelta;
				for (i = 0; i < widths.Length && absDelta > 0; absDelta--)
				{
					widths[i] += share;
					i += step;
				}
				if (absDelta > 0)
				{
					widths[widths.Length / 2] += share;
				}
			}
		}
	}

	/// <summary>
	/// With OwnAlignment the angle turns by 270 degrees, for example 30 becomes 300. The result can
	/// exceed 360, such as 390 from 120, which is why ComputeLayoutMetrics passes it through
	/// Utils.AngleNorm.
	/// </summary>
	internal static float AdjustAngle(float angle, bool ownAlignment)
	{
		if (!ownAlignment)
		{
			return angle;
		}
		return angle + 270f;
	}

	#endregion

	#region Support for Layout

	/// <summary>
	/// Resolves TextDirection.Auto from the angle and the auto-size flags, then sets the step signs
	/// and the StartsLine and EndsLine flags for the chosen flow. ComputeLayoutMetrics must already
	/// have set AngleDegrees, CosAngle and SinAngle.
	/// </summary>
	protected void ComputeDirection(double width, double height, bool autoWidth, bool autoHeight)
	{
		TextDirection direction = Direction;
		if (direction == TextDirection.Auto)
		{
			if (FloatComparer.EQ(AngleDegrees, 0d) || FloatComparer.EQ(AngleDegrees, 180d))
			{
				direction = TextDirection.Horizontal;
			}
			else if (FloatComparer.EQ(AngleDegrees, 90d) || FloatComparer.EQ(AngleDegrees, 270d))
			{
				direction = TextDirection.Vertical;
			}
			else if (autoWidth && autoHeight)
			{
				// Both sides auto-sized: text flows along the axis the angle leans toward more.
				// For example, at 30 degrees |cos| is 0.87, which is above |sin| at 0.5, so the
				// flow is horizontal.
				direction = Math.Abs(CosAngle) > Math.Abs(SinAngle) ? TextDirection.Horizontal : TextDirection.Vertical;
			}
			else if (autoWidth && !autoHeight)
			{
				// Only width auto-sized gives vertical flow; only height auto-sized gives
				// horizontal flow.
				direction = TextDirection.Vertical;
			}
			else if (!autoWidth && autoHeight)
			{
				direction = TextDirection.Horizontal;
			}
			else
			{
				// Both sides fixed: compare the length of a line across the box along each axis.
				// For example, 30 degrees in a 100 by 100 box gives 115.5 against 200, so the flow
				// is horizontal.
				direction = Math.Abs(width / CosAngle) < Math.Abs(height / SinAngle) ? TextDirection.Horizontal : TextDirection.Vertical;
			}
		}

		// In horizontal flow StartsLine follows autoWidth and EndsLine follows autoHeight;
		// vertical flow swaps them. ResolveAlignment reads these flags later.
		if (direction == TextDirection.Horizontal)
		{
			HorizontalStep = Math.Sign(CosAngle);
			VerticalStep = 0;
			StartsLine = autoWidth;
			EndsLine = autoHeight;
			return;
		}

		VerticalStep = Math.Sign(SinAngle);
		HorizontalStep = 0;
		EndsLine = autoWidth;
		StartsLine = autoHeight;
	}

	protected void FindWrapPoint(int start, ref int pos)
	{
		FindWrapPoint(FullText, WrapMode, start, ref pos);
	}

	/// <summary>
	/// Reads all per-layout settings from Style under ScriptContext, so both must be set before
	/// Layout. An override that skips this base call leaves AngleDegrees, CosAngle and SinAngle
	/// unset.
	/// </summary>
	protected virtual void ComputeLayoutMetrics()
	{
		LineHeightScale = Style.GetLineSpacing(ScriptContext) / 100f;
		VerticalMetrics = Style.GetVerticalMetrics(ScriptContext);
		HasSpacing = Style.GetCharacterSpacing(ScriptContext);
		HasBorder = Style.GetHasBorders(ScriptContext);
		WrapMode = Style.GetWordWrap(ScriptContext);
		Mirrored = Style.GetMirrored(ScriptContext);
		// Style and DefaultStyle are the same field, so the angle comes from the same style as the
		// settings above.
		AngleDegrees = Utils.AngleNorm(AdjustAngle(DefaultStyle.GetTextAngle(ScriptContext), OwnAlignment));
		double radians = AngleDegrees * Math.PI / 180d;
		CosAngle = Math.Cos(radians);
		SinAngle = Math.Sin(radians);
	}

	/// <summary>
	/// Splits FullText at CR or LF into lines through CreateLine. For "ab  \r\ncd" it creates (0,
	/// 4, 6, 2, true) and (6, 2, 2, 2, false). Length includes the break chars, verticalLength
	/// excludes them, and horizontalLength also drops trailing spaces. A trailing break adds no
	/// empty line, and empty text adds no lines.
	/// </summary>
	protected void SplitLines()
	{
		int pos = 0;
		while (pos < FullText.Length)
		{
			int lineStart = pos;
			while (pos < FullText.Length && FullText[pos] != CarriageReturnChar && FullText[pos] != LineFeedChar)
			{
				pos++;
			}
			bool hasBreak = pos < FullText.Length;
			int contentEnd = pos;
			SkipLineBreak(FullText, ref pos);
			int trimmedEnd = contentEnd;
			while (trimmedEnd > lineStart && FullText[trimmedEnd - 1] == SpaceChar)
			{
				trimmedEnd--;
			}
			LineStore.Add(CreateLine(lineStart, contentEnd - lineStart, pos - lineStart, trimmedEnd - lineStart, hasBreak));
		}
	}

	/// <summary>
	/// Sums item lengths to find the item that holds position and the offset inside it. A position
	/// past the end of all items yields itemIndex equal to ItemStore.Count.
	/// </summary>
	protected void LocateCharacter(int position, out int itemIndex, out int itemOffset)
	{
		int itemStart = 0;
		itemIndex = 0;
		while (itemIndex < ItemStore.Count && position >= itemStart + ItemStore[itemIndex].Length)
		{
			itemStart += ItemStore[itemIndex].Length;
			itemIndex++;
		}
		itemOffset = position - itemStart;
	}

	protected void RecalcTotalLength()
	{
		TotalLengthValue = 0;
		for (int i = 0; i < LineCountValue; i++)
		{
			TotalLengthValue += LineStore[i].Length;
		}
	}

	/// <summary>
	/// With vertical metrics the trailing spaces count as part of the line; with horizontal metrics
	/// they do not. DistributeSpans uses this value to cap run lengths.
	/// </summary>
	protected int GetLineLength(LayoutLine line)
	{
		if (!VerticalMetrics)
		{
			return line.HorizontalLength;
		}
		return line.VerticalLength;
	}

	/// <summary>
	/// Call this after ComputeDirection. StartsLine forces horizontal Start (End when Mirrored),
	/// and EndsLine forces vertical Start, whatever alignment was requested.
	/// </summary>
	protected void ResolveAlignment()
	{
		if (StartsLine)
		{
			HorizontalAlign = Mirrored ? LineAlignment.End : LineAlignment.Start;
		}
		else
		{
			// With OwnAlignment the two requested alignments swap roles. The cast maps between the
			// enums by numeric value.
			switch (OwnAlignment ? (AlignHorzEnum)VertAlign : HorzAlign)
			{
				case AlignHorzEnum.Center:
					HorizontalAlign = LineAlignment.Center;
					break;
				case AlignHorzEnum.Right:
					HorizontalAlign = Mirrored ? LineAlignment.Start : LineAlignment.End;
					break;
				case AlignHorzEnum.Justify:
					HorizontalAlign = LineAlignment.Justify;
					break;
				case AlignHorzEnum.JustifyChars:
					HorizontalAlign = LineAlignment.Distribute;
					break;
				default:
					HorizontalAlign = Mirrored ? LineAlignment.End : LineAlignment.Start;
					break;
			}
		}

		if (EndsLine)
		{
			VerticalAlign = LineAlignment.Start;
			return;
		}

		switch (OwnAlignment ? (AlignVertEnum)HorzAlign : VertAlign)
		{
			case AlignVertEnum.Center:
				VerticalAlign = LineAlignment.Center;
				break;
			case AlignVertEnum.Bottom:
				VerticalAlign = LineAlignment.End;
				break;
			case AlignVertEnum.Justify:
			case AlignVertEnum.Spread:
				VerticalAlign = LineAlignment.Justify;
				break;
			default:
				VerticalAlign = LineAlignment.Start;
				break;
		}
	}

	protected void DistributeSpans()
	{
		int lineIndex = 0;
		int itemIndex = 0;
		int lineOffset = 0;
		int itemOffset = 0;
		int itemLength = ItemStore[itemIndex].Length;
		while (true)
		{
			int count = Math.Min(itemLength - itemOffset, LineStore[lineIndex].Length - lineOffset);
			int lineLength = GetLineLength(LineStore[lineIndex]);
			// Start is relative to the line. The length is capped by GetLineLength, while the
			// offsets advance by the full overlap, so uncounted chars are stepped over. Math.Max
			// keeps the length at 0 when the whole overlap lies past the counted part.
			LineStore[lineIndex].AddRun(ItemStore[itemIndex], lineOffset, Math.Max(0, Math.Min(lineLength - lineOffset, count)));
			lineOffset += count;
			itemOffset += count;
			if (lineOffset >= LineStore[lineIndex].Length)
			{
				lineIndex++;
				if (lineIndex >= LineStore.Count)
				{
					break;
				}
				lineOffset = 0;
			}
			if (itemOffset >= itemLength)
			{
				itemIndex++;
				if (itemIndex >= ItemStore.Count)
				{
					break;
				}
				itemLength = ItemStore[itemIndex].Length;
				itemOffset = 0;
			}
		}
	}

	/// <summary>
	/// Finds the line whose full span, break chars included, holds position, then the run within
	/// it. A position in an uncounted part of the line maps to the last char of the last non-empty
	/// run: in the SplitLines example, position 4 gives run 0, runOffset 1 and lineOffset 1.
	/// Returns false with every out value set to -1 when no line holds position.
	/// </summary>
	protected bool FindCharLocation(int position, out int lineIndex, out int runIndex, out int lineOffset, out int runOffset)
	{
		LayoutLine line = null;
		lineIndex = 0;
		while (lineIndex < LineStore.Count)
		{
			if (LineStore[lineIndex].Start <= position && position < LineStore[lineIndex].Start + LineStore[lineIndex].Length)
			{
				line = LineStore[lineIndex];
				break;
			}
			lineIndex++;
		}

		if (line == null)
		{
			lineIndex = -1;
			runIndex = -1;
			runOffset = -1;
			lineOffset = -1;
			return false;
		}

		runIndex = 0;
		while (runIndex < line.Count)
		{
			if (line[runIndex].Start + line.Start <= position && position < line.Start + line[runIndex].Start + line[runIndex].Length)
			{
				lineOffset = position - line.Start;
				runOffset = position - line.Start - line[runIndex].Start;
				return true;
			}
			runIndex++;
		}

		runIndex = line.Count - 1;
		while (runIndex >= 0 && line[runIndex].Length == 0)
		{
			runIndex--;
		}
		if (runIndex >= 0)
		{
			runOffset = line[runIndex].Length - 1;
			lineOffset = line[runIndex].Start + line[runIndex].Length - 1;
			return true;
		}

		// A line with no non-empty run reports run 0 at offset 0.
		runIndex = 0;
		runOffset = 0;
		lineOffset = 0;
		return true;
	}

	/// <summary>
	/// Clears the offsets and counts and marks the layout as pending. LineStore, ItemStore and
	/// FullText are not touched here.
	/// </summary>
	protected virtual void ResetLayout()
	{
		OffsetYValue = 0d;
		OffsetXValue = 0d;
		TotalLengthValue = 0;
		LineCountValue = 0;
		LayoutPending = true;
	}

	#endregion

	/// <summary>
	/// Disposes each item, empties the lists and drops the builder, text and graphics references.
	/// Adding content afterward fails because Builder is null.
	/// </summary>
	public void Dispose()
	{
		Builder = null;
		FullText = null;
		CreationGraphicsValue = null;
		LineStore.Clear();
		foreach (LayoutItem item in ItemStore)
		{
			item.Dispose();
		}
		ItemStore.Clear();
		TabStopItems.Clear();
	}

	#region Content

	public void AddText(C1PrintDocument doc, string text, Style style, bool layoutPass)
	{
		AddText(doc, text, style, (string)null, layoutPass);
	}

	public void AddText(C1PrintDocument doc, string text, Style style, string fontFamilyName, bool layoutPass)
	{
		AddText(doc, text, style, fontFamilyName, int.MinValue, layoutPass);
	}

	public void AddText(C1PrintDocument doc, string text, Style style, string fontFamilyName, int tag, bool layoutPass)
	{
		AddText(doc, text, style, fontFamilyName, tag, (C1Hyperlink)null, (C1LinkTarget)null, layoutPass);
	}

	/// <summary>
	/// Appends text as one or more TextItems starting at the current Builder length, then appends
	/// the text itself. Without a document, or with FontHandling 0, a single item covers the whole
	/// text. A null or empty text still adds a zero-length item.
	/// </summary>
	public void AddText(C1PrintDocument doc, string text, Style style, string fontFamilyName, int tag, C1Hyperlink link, C1LinkTarget linkTarget, bool layoutPass)
	{
		if (doc == null || doc.FontHandling == 0)
		{
			if (string.IsNullOrEmpty(text))
			{
				ItemStore.Add(CreateTextItem(style, Builder.Length, 0, fontFamilyName, tag, link, linkTarget));
			}
			else
			{
				ItemStore.Add(CreateTextItem(style, Builder.Length, text.Length, fontFamilyName, tag, link, linkTarget));
			}
		}
		else
		{
			// The font handle is needed only while splitting and is disposed at the end of this
			// block.
			using (Style.FontHandle font = style.GetFontHandle(ScriptContext))
			{
				// The document splits the text into runs by font, and each run becomes an item
				// with consecutive starts. The item gets the caller's family for an invalid run,
				// null when the run uses the style's own font, and the run's own family otherwise.
				IEnumerable<C1PrintDocument.FontRun> parts = doc.SplitByFont(
					text,
					string.IsNullOrEmpty(fontFamilyName) ? font.Font.Name : fontFamilyName,
					font.Font.Bold,
					font.Font.Italic,
					!layoutPass && doc.BusyState == BusyStateEnum.Generating);
				int start = Builder.Length;
				foreach (C1PrintDocument.FontRun part in parts)
				{
					TextItem item;
					if (part.Font.IsInvalid)
					{
						item = CreateTextItem(style, start, part.Length, fontFamilyName, tag, link, linkTarget);
					}
					else if (part.Font.FontFamilyName == font.Font.Name)
					{
						item = CreateTextItem(style, start, part.Length, null, tag, link, linkTarget);
					}
					else
					{
						item = CreateTextItem(style, start, part.Length, part.Font.FontFamilyName, tag, link, linkTarget);
					}
					ItemStore.Add(item);
					start += part.Length;
				}
			}
		}

		if (!string.IsNullOrEmpty(text))
		{
			Builder.Append(text);
		}
	}

	public void AddObject(C1PrintDocument doc, Style style, LayoutObject shape)
	{
		AddObject(doc, style, shape, (C1Hyperlink)null, (C1LinkTarget)null);
	}

	/// <summary>
	/// Adds a ShapeItem at the current position and appends ObjectChar, so the object takes exactly
	/// one text position.
	/// </summary>
	public void AddObject(C1PrintDocument doc, Style style, LayoutObject shape, C1Hyperlink link, C1LinkTarget linkTarget)
	{
		ItemStore.Add(CreateShapeItem(style, shape, Builder.Length, link, linkTarget));
		Builder.Append(ObjectChar);
	}

	#endregion

	#region Layout

	public void Layout(C1PrintDocument doc, double width, double height, bool autoWidth, bool autoHeight)
	{
		Layout(doc.CreationGraphics, doc.CreationDpi, doc.DefaultUnit, doc.ResolvedUnit, width, height, autoWidth, autoHeight);
	}

	/// <summary>
	/// Records the graphics, DPI and units first, so they are current even when there is no text.
	/// Empty content only resets the counters. Otherwise metrics are read from Style, FullText is
	/// copied from Builder, and the subclass arranges the lines.
	/// </summary>
	public void Layout(Graphics g, float dpi, UnitTypeEnum defaultUnit, UnitTypeEnum resolvedUnit, double width, double height, bool autoWidth, bool autoHeight)
	{
		CreationDpiValue = dpi;
		CreationGraphicsValue = g;
		ResolvedUnitValue = resolvedUnit;
		DefaultUnitValue = defaultUnit;
		if (Builder == null || Builder.Length <= 0)
		{
			ResetLayout();
			return;
		}
		ComputeLayoutMetrics();
		FullText = Builder.ToString();
		ArrangeLines(width, height, autoWidth, autoHeight);
	}

	#endregion

	#region Drawing

	/// <summary>
	/// Returns false for an empty clip. Angles other than 0 and 90, such as 45 or 180, always clip.
	/// At 0 or 90 the subclass decides through IsRegionVisible.
	/// </summary>
	public bool ShouldClip(int x, int y, Rectangle clip, float dpiX, float dpiY)
	{
		if (clip.IsEmpty)
		{
			return false;
		}
		return !FloatComparer.EQ(AngleDegrees, 0d) && !FloatComparer.EQ(AngleDegrees, 90d) || IsRegionVisible(x, y, clip, dpiX, dpiY);
	}

	/// <summary>
	/// Does nothing when there are no lines. ClipActive is stored before drawing so that DrawLines
	/// can read it, and the ClipScope spans only the DrawLines call.
	/// </summary>
	public void Draw(Graphics g, int x, int y, Rectangle clip, bool clipActive)
	{
		if (LineStore == null || LineStore.Count <= 0)
		{
			return;
		}
		ClipActive = clipActive;
		using (C1.C1Preview.GraphicsUtils.ClipScope clipScope = new C1.C1Preview.GraphicsUtils.ClipScope(g, clip, ShouldClip(x, y, clip, g.DpiX, g.DpiY)))
		{
			DrawLines(g, x, y, clip);
		}
	}

	/// <summary>
	/// Same as the Graphics overload, except the clip is applied to the device context with
	/// SetClipRegion when ShouldClip asks for it.
	/// </summary>
	public void Draw(C1.C1Preview.GraphicsUtils.GdiDc dc, int x, int y, Rectangle clip, bool clipActive)
	{
		if (LineStore == null || LineStore.Count <= 0)
		{
			return;
		}
		ClipActive = clipActive;
		if (ShouldClip(x, y, clip, dc.DpiX, dc.DpiY))
		{
			dc.SetClipRegion(clip);
		}
		DrawLines(dc, x, y, clip);
	}

	#endregion

	#region Geometry

	public void GetText(int lineIndex, int runIndex, out string text)
	{
		double[] widths;
		GetTextMetrics(lineIndex, runIndex, out text, out widths);
	}

	/// <summary>
	/// Builds the axis-aligned box around the corner points of the run's first and last chars, so
	/// for rotated text the box encloses the whole run. Returns Empty when either char has no
	/// corners.
	/// </summary>
	public RectangleD GetCharBounds(int lineIndex, int runIndex)
	{
		LayoutLine line = Lines[lineIndex];
		LayoutRun run = line[runIndex];
		PointD[] first = GetCornerPoints(line.Start + run.Start, lineIndex, runIndex, run.Start, 0);
		if (first == null)
		{
			return RectangleD.Empty;
		}
		PointD[] last = GetCornerPoints(line.Start + run.Start + run.Length - 1, lineIndex, runIndex, run.Start + run.Length - 1, run.Length - 1);
		if (last == null)
		{
			return RectangleD.Empty;
		}

		double left = double.MaxValue;
		double top = double.MaxValue;
		double right = double.MinValue;
		double bottom = double.MinValue;
		for (int i = 0; i < 4; i++)
		{
			left = Math.Min(Math.Min(left, first[i].X), last[i].X);
			top = Math.Min(Math.Min(top, first[i].Y), last[i].Y);
			right = Math.Max(Math.Max(right, first[i].X), last[i].X);
			bottom = Math.Max(Math.Max(bottom, first[i].Y), last[i].Y);
		}
		return new RectangleD(left, top, right - left, bottom - top);
	}

	public PointD[] GetCharCorners(int position)
	{
		int lineIndex;
		return GetCharCorners(position, out lineIndex);
	}

	public PointD[] GetCharCorners(int position, out int lineIndex)
	{
		int runIndex, lineOffset, runOffset;
		if (!FindCharLocation(position, out lineIndex, out runIndex, out lineOffset, out runOffset))
		{
			return null;
		}
		if (runIndex == -1 || runOffset == -1)
		{
			return null;
		}
		return GetCornerPoints(position, lineIndex, runIndex, lineOffset, runOffset);
	}

	/// <summary>
	/// Works only at 0, 90, 180 and 270 degrees, where corners 0 and 2 are taken as opposite
	/// corners of a rectangle. At other angles it returns Empty with lineIndex -1, and it also
	/// returns Empty when the position is not found.
	/// </summary>
	public RectangleD GetCharRect(int position, out int lineIndex)
	{
		lineIndex = -1;
		if (!FloatComparer.EQ(AngleDegrees, 0d) && !FloatComparer.EQ(AngleDegrees, 90d) && !FloatComparer.EQ(AngleDegrees, 180d) && !FloatComparer.EQ(AngleDegrees, 270d))
		{
			return RectangleD.Empty;
		}
		PointD[] corners = GetCharCorners(position, out lineIndex);
		if (corners == null)
		{
			return RectangleD.Empty;
		}
		return RectangleD.FromLTRB(corners[0].X, corners[0].Y, corners[2].X, corners[2].Y);
	}

	/// <summary>
	/// Builds the outline of a text range. A range on one line gives a quadrilateral from the first
	/// char's corners 0 and 3 to the last char's corners 1 and 2. A range over several lines unions
	/// a partial first line, a partial last line and the full lines between. The caller owns the
	/// returned Region.
	/// </summary>
	public Region GetRegion(int start, int length)
	{
		// A range running past the text is clamped to its end, for example start 8 and length 5 on
		// 10 chars becomes length 2.
		if (start + length > FullText.Length)
		{
			length = FullText.Length - start;
		}

		int firstLine, lastLine, firstRun, lastRun, firstLineOffset, firstRunOffset;
		if (!FindCharLocation(start, out firstLine, out firstRun, out firstLineOffset, out firstRunOffset))
		{
			return null;
		}
		int lastLineOffset, lastRunOffset;
		if (!FindCharLocation(start + length - 1, out lastLine, out lastRun, out lastLineOffset, out lastRunOffset))
		{
			return null;
		}

		if (firstLine == lastLine)
		{
			if (firstRun == -1 && lastRun == -1)
			{
				return null;
			}

			int from, to;
			if (firstRun == -1)
			{
				from = Lines[firstLine].Start;
			}
			else
			{
				from = start;
			}
			if (lastRun == -1)
			{
				to = Lines[firstLine].Start + Lines[firstLine].Length - 1;
			}
			else
			{
				to = start + length - 1;
			}

			PointD[] fromCorners = GetCharCorners(from);
			PointD[] toCorners = GetCharCorners(to);
			Region single;
			using (GraphicsPath path = new GraphicsPath(new PointF[] { fromCorners[0].ToPointF(), toCorners[1].ToPointF(), toCorners[2].ToPointF(), fromCorners[3].ToPointF() }, PathPointTypes))
			{
				single = new Region(path);
			}
			return single;
		}

		Region region;
		PointD topLeft, topRight, bottomRight, bottomLeft;
		GetRunCorners(firstLine, out topLeft, out topRight, out bottomRight, out bottomLeft);
		if (firstRun == -1)
		{
			using (GraphicsPath path = new GraphicsPath(new PointF[] { topLeft.ToPointF(), topRight.ToPointF(), bottomRight.ToPointF(), bottomLeft.ToPointF() }, PathPointTypes))
			{
				region = new Region(path);
			}
		}
		else
		{
			PointD[] startCorners = GetCharCorners(start);
			using (GraphicsPath path = new GraphicsPath(new PointF[] { startCorners[0].ToPointF(), topRight.ToPointF(), bottomRight.ToPointF(), startCorners[3].ToPointF() }, PathPointTypes))
			{
				region = new Region(path);
			}
		}

		GetRunCorners(lastLine, out topLeft, out topRight, out bottomRight, out bottomLeft);
		if (lastRun == -1)
		{
			using (GraphicsPath path = new GraphicsPath(new PointF[] { topLeft.ToPointF(), topRight.ToPointF(), bottomRight.ToPointF(), bottomLeft.ToPointF() }, PathPointTypes))
			using (Region part = new Region(path))
			{
				// Each temporary path and region is disposed after being merged into the result.
				region.Union(part);
			}
		}
		else
		{
			PointD[] endCorners = GetCharCorners(start + length - 1);
			using (GraphicsPath path = new GraphicsPath(new PointF[] { topLeft.ToPointF(), endCorners[1].ToPointF(), endCorners[2].ToPointF(), bottomLeft.ToPointF() }, PathPointTypes))
			using (Region part = new Region(path))
			{
				region.Union(part);
			}
		}

		for (int line = firstLine + 1; line < lastLine; line++)
		{
			GetRunCorners(line, out topLeft, out topRight, out bottomRight, out bottomLeft);
			using (GraphicsPath path = new GraphicsPath(new PointF[] { topLeft.ToPointF(), topRight.ToPointF(), bottomRight.ToPointF(), bottomLeft.ToPointF() }, PathPointTypes))
			using (Region part = new Region(path))
			{
				region.Union(part);
			}
		}
		return region;
	}

	/// <summary>
	/// Rectangle counterpart of GetRegion, producing one rectangle per line with the middle lines
	/// at index line - firstLine. It returns an empty array at angles that are not right angles,
	/// but null when either end of the range is not found.
	/// </summary>
	public RectangleD[] GetRects(int start, int length)
	{
		if (!FloatComparer.EQ(AngleDegrees, 0d) && !FloatComparer.EQ(AngleDegrees, 90d) && !FloatComparer.EQ(AngleDegrees, 180d) && !FloatComparer.EQ(AngleDegrees, 270d))
		{
			return new RectangleD[0];
		}
		if (start + length > FullText.Length)
		{
			length = FullText.Length - start;
		}

		int firstLine, lastLine, firstRun, lastRun, firstLineOffset, firstRunOffset;
		if (!FindCharLocation(start, out firstLine, out firstRun, out firstLineOffset, out firstRunOffset))
		{
			return null;
		}
		int lastLineOffset, lastRunOffset;
		if (!FindCharLocation(start + length - 1, out lastLine, out lastRun, out lastLineOffset, out lastRunOffset))
		{
			return null;
		}

		int lineIndex;
		if (firstLine == lastLine)
		{
			if (firstRun == -1 && lastRun == -1)
			{
				return null;
			}

			int from, to;
			if (firstRun == -1)
			{
				from = Lines[firstLine].Start;
			}
			else
			{
				from = start;
			}
			if (lastRun == -1)
			{
				to = Lines[firstLine].Start + Lines[firstLine].Length - 1;
			}
			else
			{
				to = start + length - 1;
			}

			// Only the outer edges are used, so the rectangle runs from the first char's left and
			// top to the last char's right and bottom.
			RectangleD fromRect = GetCharRect(from, out lineIndex);
			RectangleD toRect = GetCharRect(to, out lineIndex);
			return new RectangleD[] { RectangleD.FromLTRB(fromRect.Left, fromRect.Top, toRect.Right, toRect.Bottom) };
		}

		RectangleD[] rects = new RectangleD[lastLine - firstLine + 1];
		PointD topLeft, topRight, bottomRight, bottomLeft;
		GetRunCorners(firstLine, out topLeft, out topRight, out bottomRight, out bottomLeft);
		if (firstRun == -1)
		{
			rects[0] = RectangleD.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
		}
		else
		{
			RectangleD startRect = GetCharRect(start, out lineIndex);
			rects[0] = RectangleD.FromLTRB(startRect.Left, startRect.Top, bottomRight.X, bottomRight.Y);
		}

		GetRunCorners(lastLine, out topLeft, out topRight, out bottomRight, out bottomLeft);
		if (lastRun == -1)
		{
			rects[rects.Length - 1] = RectangleD.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
		}
		else
		{
			RectangleD endRect = GetCharRect(start + length - 1, out lineIndex);
			rects[rects.Length - 1] = RectangleD.FromLTRB(topLeft.X, topLeft.Y, endRect.Right, endRect.Bottom);
		}

		for (int line = firstLine + 1; line < lastLine; line++)
		{
			GetRunCorners(line, out topLeft, out topRight, out bottomRight, out bottomLeft);
			rects[line - firstLine] = RectangleD.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y);
		}
		return rects;
	}

	/// <summary>
	/// Reads the FullText copy, so it needs a prior Layout and follows String.Substring's range
	/// checks.
	/// </summary>
	public string GetSubstring(int start, int length)
	{
		return FullText.Substring(start, length);
	}

	#endregion

	#region Properties

	public Graphics CreationGraphics
	{
		get { return CreationGraphicsValue; }
	}

	public float CreationDpi
	{
		get { return CreationDpiValue; }
	}

	public UnitTypeEnum ResolvedUnit
	{
		get { return ResolvedUnitValue; }
	}

	public UnitTypeEnum DefaultUnit
	{
		get { return DefaultUnitValue; }
	}

	public Style Style
	{
		get { return DefaultStyle; }
		set { DefaultStyle = value; }
	}

	public C1.C1Preview.Scripting.IScriptContext ScriptContext
	{
		get { return ActiveScriptContext; }
		set { ActiveScriptContext = value; }
	}

	public AlignHorzEnum HorzAlign
	{
		get { return HorzAlignValue; }
		set { HorzAlignValue = value; }
	}

	public AlignVertEnum VertAlign
	{
		get { return VertAlignValue; }
		set { VertAlignValue = value; }
	}

	public TextDirection Direction
	{
		get { return DirectionValue; }
		set { DirectionValue = value; }
	}

	public List<TabStop> TabStops
	{
		get { return TabStopItems; }
	}

	public bool Clipped
	{
		get { return Utils.TestFlags(LayoutFlags, FlagClipped); }
		set { Utils.SetFlags(ref LayoutFlags, FlagClipped, value); }
	}

	public double ExtraSpacing
	{
		get { return ExtraSpacingValue; }
		set { ExtraSpacingValue = value; }
	}

	public bool Justified
	{
		get { return Utils.TestFlags(LayoutFlags, FlagJustified); }
		set { Utils.SetFlags(ref LayoutFlags, FlagJustified, value); }
	}

	public WordWrapMode WrapMode
	{
		get { return WrapModeValue; }
		set { WrapModeValue = value; }
	}

	/// <summary>
	/// This is the live builder, so text appended here without a matching item breaks the match
	/// between item starts and text positions.
	/// </summary>
	public StringBuilder TextBuilder
	{
		get { return Builder; }
	}

	/// <summary>
	/// A ratio, not a distance: the line spacing percentage divided by 100.
	/// </summary>
	public float LineHeight
	{
		get { return LineHeightScale; }
	}

	public bool StartsLine
	{
		get { return Utils.TestFlags(LayoutFlags, FlagStartsLine); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagStartsLine, value); }
	}

	public bool EndsLine
	{
		get { return Utils.TestFlags(LayoutFlags, FlagEndsLine); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagEndsLine, value); }
	}

	public bool VerticalMetrics
	{
		get { return Utils.TestFlags(LayoutFlags, FlagVerticalMetrics); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagVerticalMetrics, value); }
	}

	public bool HasSpacing
	{
		get { return Utils.TestFlags(LayoutFlags, FlagHasSpacing); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagHasSpacing, value); }
	}

	public bool HasBorder
	{
		get { return Utils.TestFlags(LayoutFlags, FlagHasBorder); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagHasBorder, value); }
	}

	public bool LayoutPending
	{
		get { return Utils.TestFlags(LayoutFlags, FlagLayoutPending); }
		protected set { Utils.SetFlags(ref LayoutFlags, FlagLayoutPending, value); }
	}

	public bool OwnAlignment
	{
		get { return Utils.TestFlags(LayoutFlags, FlagOwnAlignment); }
		set { Utils.SetFlags(ref LayoutFlags, FlagOwnAlignment, value); }
	}

	public bool Mirrored
	{
		get { return Utils.TestFlags(LayoutFlags, FlagMirrored); }
		set { Utils.SetFlags(ref LayoutFlags, FlagMirrored, value); }
	}

	public int TotalLength
	{
		get { return TotalLengthValue; }
	}

	public int LineCount
	{
		get { return LineCountValue; }
	}

	public double OffsetX
	{
		get { return OffsetXValue; }
	}

	public double OffsetY
	{
		get { return OffsetYValue; }
	}

	/// <summary>
	/// Returns the live list rather than a copy, as Items does.
	/// </summary>
	public List<LayoutLine> Lines
	{
		get { return LineStore; }
	}

	public double RotationAngle
	{
		get { return AngleDegrees; }
	}

	public List<LayoutItem> Items
	{
		get { return ItemStore; }
	}

	/// <summary>
	/// Set only by the Draw methods, from their clipActive argument.
	/// </summary>
	public bool ClipActive
	{
		get { return Utils.TestFlags(LayoutFlags, FlagClipActive); }
		private set { Utils.SetFlags(ref LayoutFlags, FlagClipActive, value); }
	}

	public static Utils.FC Comparer
	{
		get { return FloatComparer; }
	}

	#endregion

	#region Structures

	/// <summary>
	/// Read-only description of one tab stop: its position, alignment and leader char.
	/// </summary>
	public class TabStop
	{
		private double _pos;
		private TabAlignmentEnum _align;
		private char _leader;

		public TabStop(double pos, TabAlignmentEnum align, char leader)
		{
			_pos = pos;
			_align = align;
			_leader = leader;
		}

		public double Position { get { return _pos; } }
		public TabAlignmentEnum Alignment { get { return _align; } }
		public char Leader { get { return _leader; } }
	}

	/// <summary>
	/// Base of the entries in ItemStore. Each item covers text positions from Start up to Start +
	/// Length, with Length supplied by the subclass.
	/// </summary>
	public abstract class LayoutItem : IDisposable
	{
		#region Fields

		private Style _style;
		private int _start;
		private C1Hyperlink _link;
		private C1LinkTarget _linkTarget;

		#endregion

		public abstract int Length { get; }

		public LayoutItem(TextLayoutBase owner, Style style, int start, C1Hyperlink link, C1LinkTarget linkTarget)
		{
			_style = style;
			_start = start;
			_link = link;
			_linkTarget = linkTarget;
		}

		/// <summary>
		/// The finalizer also calls Dispose, so an item already disposed by the layout can see
		/// Dispose again; overrides must allow repeated calls.
		/// </summary>
		~LayoutItem()
		{
			Dispose();
		}

		public virtual void Prepare(TextLayoutBase owner)
		{
		}

		public virtual void Dispose()
		{
		}

		public Style Style
		{
			get { return _style; }
		}

		public int Start
		{
			get { return _start; }
		}

		public C1Hyperlink Hyperlink
		{
			get { return _link; }
		}

		public C1LinkTarget LinkTarget
		{
			get { return _linkTarget; }
		}
	}

	public abstract class TextItem : LayoutItem
	{
		#region Fields

		private int _length;
		private TextPositionEnum _textPos;
		private float _fontSize;

		#endregion

		public abstract string FontFamilyName { get; }

		public abstract FontStyle FontStyle { get; }

		public abstract Style.FontHandle GetFontHandle();

		/// <summary>
		/// The base constructor runs first, so Style here is the item's own style. Text position
		/// and font size are read once, under the owner's ScriptContext as it is at creation.
		/// </summary>
		protected TextItem(TextLayoutBase owner, Style style, int start, int length, C1Hyperlink link, C1LinkTarget linkTarget)
			: base(owner, style, start, link, linkTarget)
		{
			_length = length;
			_textPos = Style.GetTextPosition(owner.ScriptContext);
			_fontSize = Style.GetFontSize(owner.ScriptContext);
		}

		public override int Length
		{
			get { return _length; }
		}

		public TextPositionEnum TextPosition
		{
			get { return _textPos; }
		}

		public float FontSize
		{
			get { return _fontSize; }
		}
	}

	public abstract class ShapeItem : LayoutItem
	{
		private LayoutObject _shape;

		public ShapeItem(TextLayoutBase owner, Style style, LayoutObject shape, int start, C1Hyperlink link, C1LinkTarget linkTarget)
			: base(owner, style, start, link, linkTarget)
		{
			_shape = shape;
		}

		public LayoutObject Shape
		{
			get { return _shape; }
		}

		/// <summary>
		/// Always 1, matching the single ObjectChar that AddObject appends.
		/// </summary>
		public override int Length
		{
			get { return 1; }
		}
	}

	/// <summary>
	/// A line is itself the list of its runs. Start and Length cover the line's full span including
	/// break chars, and GetLineLength chooses between VerticalLength and HorizontalLength.
	/// </summary>
	public abstract class LayoutLine : List<LayoutRun>
	{
		internal const byte FlagLineBreak = 0x01;

		private byte _flags;
		public int Start;
		public int Length;
		public int VerticalLength;
		public int HorizontalLength;

		protected abstract LayoutRun CreateRun(LayoutItem item, int start, int length);

		public LayoutLine(int start, int verticalLength, int length, int horizontalLength, bool isWrapped)
		{
			Start = start;
			VerticalLength = verticalLength;
			Length = length;
			HorizontalLength = horizontalLength;
			IsWrapped = isWrapped;
		}

		protected bool HasFlag(byte bitMask)
		{
			return Utils.TestFlags(_flags, bitMask);
		}

		protected void SetFlag(byte bitMask, bool value)
		{
			Utils.SetFlags(ref _flags, bitMask, value);
		}

		public void AddRun(LayoutItem item, int start, int length)
		{
			Add(CreateRun(item, start, length));
		}

		/// <summary>
		/// position is relative to the line, and each run's Start is ignored. A position past all
		/// runs yields runIndex equal to Count.
		/// </summary>
		public void LocateRun(int position, out int runIndex, out int runOffset)
		{
			int runStart = 0;
			runIndex = 0;
			while (runIndex < Count && position >= runStart + this[runIndex].Length)
			{
				runStart += this[runIndex].Length;
				runIndex++;
			}
			runOffset = position - runStart;
		}

		/// <summary>
		/// Kept in bit FlagLineBreak of the line's own flag byte. SplitLines sets it when the line
		/// ended at a CR or LF.
		/// </summary>
		public bool IsWrapped
		{
			get { return HasFlag(FlagLineBreak); }
			set { SetFlag(FlagLineBreak, value); }
		}
	}

	/// <summary>
	/// One piece of an item placed on a line. Start is relative to the line's start.
	/// </summary>
	public abstract class LayoutRun
	{
		public LayoutItem Item;
		public int Start;

		public abstract int Length { get; }

		protected LayoutRun(LayoutItem item, int start)
		{
			Item = item;
			Start = start;
		}
	}

	public enum TextDirection
	{
		Auto = 0,
		Horizontal = 1,
		Vertical = 2,
	}

	/// <summary>
	/// ResolveAlignment maps Justify and vertical Spread to Justify, and JustifyChars to
	/// Distribute.
	/// </summary>
	public enum LineAlignment
	{
		Start = 0,
		Center = 1,
		End = 2,
		Justify = 3,
		Distribute = 4,
	}

	#endregion
}
