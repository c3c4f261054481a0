// Stand-in for the document engine's text measurement (C1.WPF.Document): a text layout that breaks a text into
// lines within a width and reports the size they take. The real engine shapes glyphs of installed fonts; this
// plain stand-in measures with the average glyph width of a font (half its size) and a line height of 1.2 times
// its size, at 96 pixels per inch. It draws nothing.
using System;
using System.Collections.Generic;
using System.Text;

namespace C1.WPF.Document
{
    /// <summary>Horizontal alignment of text.</summary>
    public enum AlignHorzEnum { Left, Center, Right, Justify }

    /// <summary>Vertical alignment of text.</summary>
    public enum AlignVertEnum { Top, Middle, Center, Bottom }

    /// <summary>Directions the lines of a text flow in.</summary>
    [Flags]
    public enum C1TextLinesFlowDirection { None = 0, LeftRight = 1, TopBottom = 2 }

    /// <summary>Highlights parts of a text (search results); none here.</summary>
    public interface IC1HighlightingManager
    {
    }

    /// <summary>The font a run of text is laid out with.</summary>
    public class C1TextFormat
    {
        public C1TextFormat(Util.Font font)
        {
            Font = font;
        }

        public Util.Font Font { get; }
    }

    /// <summary>A line of a laid-out text: the range of its characters.</summary>
    public class C1TextLine
    {
        public int FirstCharIndex { get; set; }
        public int Length { get; set; }
        public double Width { get; set; }
    }

    /// <summary>
    /// Lays a text out in lines and measures it.
    /// </summary>
    public class C1TextLayout
    {
        private const double PixelsPerPoint = 96.0 / 72.0;
        private readonly StringBuilder _text = new StringBuilder();
        private double _fontSize = 10;

        /// <summary>A range of characters.</summary>
        public struct TextRange
        {
            public int FirstCharIndex;
            public int Length;
            /// <summary>The extent of the lines, in pixels.</summary>
            public double Size;
        }

        /// <summary>Where a text splits: the characters before and after.</summary>
        public struct SplitPositionInfo
        {
            public TextRange Before;
            public TextRange After;
        }

        public double? MaxWidth { get; set; }
        public double? MaxHeight { get; set; }
        public bool GdiCompatible { get; set; }
        public bool WordWrap { get; set; } = true;
        public bool RightToLeft { get; set; }
        public bool NewParagraph { get; set; }
        public bool JustifyLastLine { get; set; }
        public AlignVertEnum LinesAlign { get; set; }
        public double LineSpacing { get; set; } = 1;
        public AlignHorzEnum TextAlign { get; set; }
        public double TextAngle { get; set; }
        public double TextIndent { get; set; }
        public WritingMode WritingMode { get; set; }

        /// <summary>Gets the lines of the last measurement.</summary>
        public List<C1TextLine> Lines { get; } = new List<C1TextLine>();
        /// <summary>Gets the width of the last measurement, in pixels.</summary>
        public double Width { get; private set; }
        /// <summary>Gets the height of the last measurement, in pixels.</summary>
        public double Height { get; private set; }

        public C1TextLinesFlowDirection LinesFlowDirection
        {
            get { return C1TextLinesFlowDirection.LeftRight | C1TextLinesFlowDirection.TopBottom; }
        }

        private double CharWidth { get { return _fontSize * PixelsPerPoint * 0.5; } }
        private double LineHeight { get { return _fontSize * PixelsPerPoint * 1.2 * LineSpacing; } }

        public void Clear()
        {
            _text.Clear();
            Lines.Clear();
            Width = 0;
            Height = 0;
        }

        public void AddText(string text, C1TextFormat format)
        {
            if (format != null && format.Font != null)
            {
                _fontSize = format.Font.Size;
            }
            _text.Append(text);
        }

        /// <summary>Breaks the text into lines within <see cref="MaxWidth"/> and measures them.</summary>
        public void MeasureAutoSize()
        {
            Lines.Clear();
            string text = _text.ToString();
            int maxChars = WordWrap && MaxWidth.HasValue ? Math.Max(1, (int)(MaxWidth.Value / CharWidth)) : int.MaxValue;
            int start = 0;
            while (start <= text.Length)
            {
                int end = text.IndexOf('\n', start);
                if (end < 0)
                {
                    end = text.Length;
                }
                BreakParagraph(text, start, end, maxChars);
                if (end >= text.Length)
                {
                    break;
                }
                start = end + 1;
            }
            double width = 0;
            foreach (C1TextLine line in Lines)
            {
                width = Math.Max(width, line.Width);
            }
            Width = width;
            Height = Lines.Count * LineHeight;
        }

        private void BreakParagraph(string text, int start, int end, int maxChars)
        {
            do
            {
                int length = Math.Min(maxChars, end - start);
                if (start + length < end)
                {
                    int space = text.LastIndexOf(' ', start + length, length);
                    if (space > start)
                    {
                        length = space - start + 1;
                    }
                }
                Lines.Add(new C1TextLine { FirstCharIndex = start, Length = length, Width = text.Substring(start, length).TrimEnd().Length * CharWidth });
                start += length;
            }
            while (start < end);
        }

        /// <summary>
        /// Finds where the text splits so that its first part fits in <paramref name="extent"/> pixels, with at
        /// least <paramref name="minLines"/> lines on each side.
        /// </summary>
        public bool GetSplitPosition(double extent, int minLines, ref SplitPositionInfo position)
        {
            int fit = (int)(extent / LineHeight);
            if (fit < minLines || Lines.Count - fit < minLines)
            {
                return false;
            }
            C1TextLine first = Lines[fit];
            position.Before = new TextRange { FirstCharIndex = 0, Length = first.FirstCharIndex, Size = fit * LineHeight };
            position.After = new TextRange { FirstCharIndex = first.FirstCharIndex, Length = _text.Length - first.FirstCharIndex, Size = (Lines.Count - fit) * LineHeight };
            return true;
        }
    }

    /// <summary>
    /// Measures text for the layout: converts between twips and pixels and lends its text layout.
    /// </summary>
    public interface IC1TextMeasurementContext
    {
        C1TextLayout TextLayout { get; }
        double ToPixelsX(double value, UnitTypeEnum unit);
        double ToPixelsY(double value, UnitTypeEnum unit);
        double FromPixelsX(double value, UnitTypeEnum unit);
        double FromPixelsY(double value, UnitTypeEnum unit);
    }

    /// <summary>
    /// The text measurement context of the document engine, at 96 pixels per inch (15 twips a pixel).
    /// </summary>
    public class C1DXTextMeasurementContext : IC1TextMeasurementContext, IDisposable
    {
        private const double TwipsPerPixel = 15;

        public C1TextLayout TextLayout { get; } = new C1TextLayout();

        public double ToPixelsX(double value, UnitTypeEnum unit) { return value / TwipsPerPixel; }
        public double ToPixelsY(double value, UnitTypeEnum unit) { return value / TwipsPerPixel; }
        public double FromPixelsX(double value, UnitTypeEnum unit) { return value * TwipsPerPixel; }
        public double FromPixelsY(double value, UnitTypeEnum unit) { return value * TwipsPerPixel; }

        public void Dispose()
        {
            TextLayout.Clear();
        }
    }
}
