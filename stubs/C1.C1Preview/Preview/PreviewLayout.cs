// Stand-in for the preview engine's text layout and fragments (outside code): a plain horizontal
// text layout (lines split at line breaks and wrapped at the width, measured with GDI+), the text
// fragment state, and the row-based split fragment with its measurer.
using System;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Preview.Scripting;

namespace C1.C1Preview
{
    /// <summary>
    /// Lays text out in horizontal lines: the text is split at line breaks, each line wrapped at the
    /// width where a wrap point allows, and measured in the style's font. Sizes are in the resolved
    /// unit of the layout.
    /// </summary>
    internal class PlainTextLayout : TextLayoutBase
    {
        private readonly List<double> _lineHeights = new List<double>();
        private readonly List<double> _lineWidths = new List<double>();

        internal PlainTextLayout(Style style, IScriptContext context)
        {
            Style = style;
            ActiveScriptContext = context;
        }

        private Font FontOf(LayoutItem item)
        {
            return (item != null ? item.Style : Style).Font;
        }

        private double ToUnits(float points)
        {
            return Utils.ConvertUnits(points, UnitTypeEnum.Point, ResolvedUnitValue, CreationDpiValue, CreationDpiValue);
        }

        private float ToPoints(double value)
        {
            return (float)Utils.ConvertUnits(value, ResolvedUnitValue, UnitTypeEnum.Point, CreationDpiValue, CreationDpiValue);
        }

        private SizeF MeasurePoints(string text, Font font)
        {
            Graphics g = CreationGraphicsValue;
            GraphicsUnit unit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Point;
            try
            {
                return g.MeasureString(text.Length == 0 ? " " : text, font, PointF.Empty, StringFormat.GenericTypographic);
            }
            finally
            {
                g.PageUnit = unit;
            }
        }

        private double MeasureWidth(int start, int length)
        {
            int itemIndex, itemOffset;
            LocateCharacter(start, out itemIndex, out itemOffset);
            LayoutItem item = itemIndex < ItemStore.Count ? ItemStore[itemIndex] : null;
            return length <= 0 ? 0d : ToUnits(MeasurePoints(FullText.Substring(start, length), FontOf(item)).Width);
        }

        protected override bool IsRegionVisible(int x, int y, Rectangle clip, float dpiX, float dpiY)
        {
            Rectangle area = new Rectangle(x, y,
                (int)Math.Ceiling(Utils.ConvertUnits(OffsetXValue, ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, dpiX)),
                (int)Math.Ceiling(Utils.ConvertUnits(OffsetYValue, ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, dpiY)));
            return !clip.Contains(area);
        }

        protected override TextItem CreateTextItem(Style style, int start, int length, string fontFamilyName, int tag, C1Hyperlink link, C1LinkTarget linkTarget)
        {
            return new PlainTextItem(this, style, start, length, fontFamilyName, link, linkTarget);
        }

        protected override ShapeItem CreateShapeItem(Style style, LayoutObject shape, int start, C1Hyperlink link, C1LinkTarget linkTarget)
        {
            return new PlainShapeItem(this, style, shape, start, link, linkTarget);
        }

        protected override LayoutLine CreateLine(int start, int verticalLength, int length, int horizontalLength, bool isWrapped)
        {
            return new PlainLine(start, verticalLength, length, horizontalLength, isWrapped);
        }

        /// <summary>Splits the text into lines, wraps them at width and adds the runs of each line.</summary>
        protected override void ArrangeLines(double width, double height, bool autoWidth, bool autoHeight)
        {
            LineStore.Clear();
            _lineHeights.Clear();
            _lineWidths.Clear();
            SplitLines();
            List<LayoutLine> hardLines = new List<LayoutLine>(LineStore);
            LineStore.Clear();
            foreach (LayoutLine hard in hardLines)
            {
                int start = hard.Start;
                int end = hard.Start + hard.VerticalLength;
                do
                {
                    int pos = end;
                    if (!autoWidth && width > 0)
                    {
                        pos = start + 1;
                        while (pos < end && MeasureWidth(start, pos - start + 1) <= width)
                            pos++;
                        if (pos < end)
                        {
                            int wrap = pos;
                            FindWrapPoint(start, ref wrap);
                            pos = Math.Max(start + 1, Math.Min(wrap, end));
                        }
                    }
                    bool last = pos >= end;
                    int length = last ? hard.Start + hard.Length - start : pos - start;
                    PlainLine line = (PlainLine)CreateLine(start, pos - start, length, pos - start, last ? hard.IsWrapped : true);
                    AddRuns(line);
                    LineStore.Add(line);
                    start = pos;
                }
                while (start < end);
            }

            double y = 0d;
            double maxWidth = 0d;
            LineCountValue = 0;
            foreach (LayoutLine line in LineStore)
            {
                double lineHeight = LineHeightOf(line);
                if (!autoHeight && height > 0 && y + lineHeight > height && LineCountValue > 0)
                    break;
                double lineWidth = MeasureWidth(line.Start, GetLineLength(line));
                _lineHeights.Add(lineHeight);
                _lineWidths.Add(lineWidth);
                y += lineHeight;
                maxWidth = Math.Max(maxWidth, lineWidth);
                LineCountValue++;
            }
            OffsetXValue = maxWidth;
            OffsetYValue = y;
            RecalcTotalLength();
            LayoutPending = LineCountValue < LineStore.Count;
        }

        private void AddRuns(PlainLine line)
        {
            int pos = line.Start;
            int end = line.Start + line.Length;
            while (pos < end)
            {
                int itemIndex, itemOffset;
                LocateCharacter(pos, out itemIndex, out itemOffset);
                if (itemIndex >= ItemStore.Count)
                    break;
                LayoutItem item = ItemStore[itemIndex];
                int length = Math.Min(item.Length - itemOffset, end - pos);
                line.AddRun(item, pos - line.Start, length);
                pos += Math.Max(1, length);
            }
        }

        private double LineHeightOf(LayoutLine line)
        {
            float points = 0f;
            foreach (LayoutRun run in line)
                points = Math.Max(points, FontOf(run.Item).GetHeight(72f));
            if (points == 0f)
                points = Style.Font.GetHeight(72f);
            return ToUnits(points) * LineHeightScale;
        }

        private double LineTop(int lineIndex)
        {
            double y = 0d;
            for (int i = 0; i < lineIndex && i < _lineHeights.Count; i++)
                y += _lineHeights[i];
            return y;
        }

        protected override void DrawLines(Graphics g, int x, int y, Rectangle clip)
        {
            for (int i = 0; i < LineCountValue; i++)
            {
                LayoutLine line = LineStore[i];
                float top = y + (float)Utils.ConvertUnits(LineTop(i), ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, g.DpiY);
                float left = x;
                foreach (LayoutRun run in line)
                {
                    string text = FullText.Substring(line.Start + run.Start, run.Length);
                    Font font = FontOf(run.Item);
                    // This stub always draws the text in black and does not clip it, unlike the
                    // library, which draws it in the style's text color.
                    using (SolidBrush brush = new SolidBrush(Color.Black))
                    {
                        g.DrawString(text, font, brush, left, top, StringFormat.GenericTypographic);
                    }
                    left += (float)Utils.ConvertUnits(MeasureRunWidth(run), ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, g.DpiX);
                }
            }
        }

        protected override void DrawLines(C1.C1Preview.GraphicsUtils.GdiDc dc, int x, int y, Rectangle clip)
        {
            for (int i = 0; i < LineCountValue; i++)
            {
                LayoutLine line = LineStore[i];
                int top = y + Utils.Round(Utils.ConvertUnits(LineTop(i), ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, dc.DpiY));
                int height = Utils.Round(Utils.ConvertUnits(_lineHeights[i], ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, dc.DpiY));
                int width = Utils.Round(Utils.ConvertUnits(_lineWidths[i], ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, dc.DpiX)) + 1;
                // This stub always draws each line in black in the style's font, unlike the
                // library, which uses each run's font and the style's text color.
                dc.DrawText(FullText.Substring(line.Start, GetLineLength(line)), new Rectangle(x, top, width, height), Style.Font, Color.Black, 0x20);
            }
        }

        protected override PointD[] GetCornerPoints(int position, int lineIndex, int runIndex, int lineOffset, int runOffset)
        {
            LayoutLine line = LineStore[lineIndex];
            double left = MeasureWidth(line.Start, lineOffset);
            double right = MeasureWidth(line.Start, Math.Min(lineOffset + 1, line.Length));
            double top = LineTop(lineIndex);
            double bottom = top + _lineHeights[Math.Min(lineIndex, _lineHeights.Count - 1)];
            return new[] { new PointD(left, top), new PointD(right, top), new PointD(right, bottom), new PointD(left, bottom) };
        }

        public override void GetCharPosition(int lineIndex, int runIndex, out PointD origin, out double width, out double height)
        {
            LayoutLine line = LineStore[lineIndex];
            LayoutRun run = line[runIndex];
            origin = new PointD(MeasureWidth(line.Start, run.Start), LineTop(lineIndex));
            width = MeasureRunWidth(run);
            height = _lineHeights[lineIndex];
        }

        public override void GetTextMetrics(int lineIndex, int runIndex, out string text, out double[] widths)
        {
            LayoutLine line = LineStore[lineIndex];
            LayoutRun run = line[runIndex];
            text = FullText.Substring(line.Start + run.Start, run.Length);
            widths = new double[text.Length];
            for (int i = 0; i < text.Length; i++)
                widths[i] = MeasureWidth(line.Start + run.Start + i, 1);
        }

        /// <summary>Underlines the run when its font is underlined.</summary>
        public override void DrawDecoration(Graphics g, double x, double y, int lineIndex, int runIndex)
        {
            LayoutRun run = LineStore[lineIndex][runIndex];
            Font font = FontOf(run.Item);
            if (!font.Underline)
                return;
            float baseline = (float)(y + Utils.ConvertUnits(LineTop(lineIndex) + _lineHeights[lineIndex], ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, g.DpiY));
            float width = (float)Utils.ConvertUnits(MeasureRunWidth(run), ResolvedUnitValue, UnitTypeEnum.Pixel, CreationDpiValue, g.DpiX);
            g.DrawLine(Pens.Black, (float)x, baseline, (float)x + width, baseline);
        }

        public override double MeasureRunWidth(LayoutRun run)
        {
            int lineStart = 0;
            foreach (LayoutLine line in LineStore)
            {
                if (line.Contains(run))
                {
                    lineStart = line.Start;
                    break;
                }
            }
            return MeasureWidth(lineStart + run.Start, run.Length);
        }

        public override void GetRunCorners(int lineIndex, out PointD topLeft, out PointD topRight, out PointD bottomRight, out PointD bottomLeft)
        {
            double top = LineTop(lineIndex);
            double bottom = top + _lineHeights[lineIndex];
            double width = _lineWidths[lineIndex];
            topLeft = new PointD(0, top);
            topRight = new PointD(width, top);
            bottomRight = new PointD(width, bottom);
            bottomLeft = new PointD(0, bottom);
        }

        /// <summary>The ascent of the style's font.</summary>
        public override double GetBaselineOffset()
        {
            Font font = Style.Font;
            FontFamily family = font.FontFamily;
            return ToUnits(font.SizeInPoints * family.GetCellAscent(font.Style) / family.GetEmHeight(font.Style));
        }

        private class PlainTextItem : TextItem
        {
            private readonly string _fontFamilyName;

            internal PlainTextItem(TextLayoutBase owner, Style style, int start, int length, string fontFamilyName, C1Hyperlink link, C1LinkTarget linkTarget)
                : base(owner, style, start, length, link, linkTarget)
            {
                _fontFamilyName = fontFamilyName;
            }

            public override string FontFamilyName
            {
                get { return _fontFamilyName ?? Style.Font.Name; }
            }

            public override FontStyle FontStyle
            {
                get { return Style.Font.Style; }
            }

            public override Style.FontHandle GetFontHandle()
            {
                return Style.GetFontHandle(null);
            }
        }

        private class PlainShapeItem : ShapeItem
        {
            internal PlainShapeItem(TextLayoutBase owner, Style style, LayoutObject shape, int start, C1Hyperlink link, C1LinkTarget linkTarget)
                : base(owner, style, shape, start, link, linkTarget)
            {
            }
        }

        private class PlainLine : LayoutLine
        {
            internal PlainLine(int start, int verticalLength, int length, int horizontalLength, bool isWrapped)
                : base(start, verticalLength, length, horizontalLength, isWrapped)
            {
            }

            protected override LayoutRun CreateRun(LayoutItem item, int start, int length)
            {
                return new PlainRun(item, start, length);
            }
        }

        private class PlainRun : LayoutRun
        {
            private readonly int _length;

            internal PlainRun(LayoutItem item, int start, int length)
                : base(item, start)
            {
                _length = length;
            }

            public override int Length
            {
                get { return _length; }
            }
        }
    }

    /// <summary>A tab stop of a text object.</summary>
    public class TabPosition
    {
        public TabPosition(Unit position)
        {
            Position = position;
        }

        public Unit Position { get; private set; }
    }

    /// <summary>A render object that shows text: its text and tab stops.</summary>
    public class TextRenderObject : RenderParagraph
    {
        public List<TabPosition> TabPositions { get; set; }

        public bool HasText
        {
            get { return !string.IsNullOrEmpty(Text); }
        }
    }

    /// <summary>
    /// A fragment of a text object: the part of the text it shows (TextIndex, TextLength; -1 for the
    /// rest), its resolved tab positions and indent, and whether its lines are transposed.
    /// CreateMeasurer lays that text out.
    /// </summary>
    public class FragmentState : RenderParagraphFragment
    {
        public FragmentState(TextRenderObject renderObject)
            : base(renderObject)
        {
            TextLength = -1;
        }

        public int TextIndex { get; set; }

        public int TextLength { get; set; }

        public double[] TabPositions { get; set; }

        public double TextIndent { get; set; }

        public bool TextIndentContinue { get; set; }

        /// <summary>Whether the text's own orientation applies (lines rotated by 270 degrees).</summary>
        public bool TextOrientation { get; set; }

        public bool TextOrientationTranspose { get; set; }

        private string VisibleText
        {
            get
            {
                string text = ((TextRenderObject)base.RenderObject).Text ?? string.Empty;
                int start = Math.Min(TextIndex, text.Length);
                return TextLength < 0 ? text.Substring(start) : text.Substring(start, Math.Min(TextLength, text.Length - start));
            }
        }

        /// <summary>A layout of the fragment's text; forDrawing keeps hyperlink styles.</summary>
        internal TextLayoutBase CreateMeasurer(bool forDrawing)
        {
            PlainTextLayout layout = new PlainTextLayout(base.RenderObject.Style, null);
            layout.OwnAlignment = TextOrientation;
            layout.AddText(Document, VisibleText, base.RenderObject.Style, true);
            return layout;
        }

        /// <summary>Gives the new fragment the text after the split found by a vertical split.</summary>
        internal void SelectTextV(RenderFragment fragment, SplitParams sp)
        {
            // In this stub sp is ignored and the new fragment gets this fragment's own TextIndex
            // and TextLength, so both show the same text, unlike the library, where the new
            // fragment gets only the text after the split.
            FragmentState next = (FragmentState)fragment;
            next.TextIndex = TextIndex;
            next.TextLength = TextLength;
        }

        /// <summary>Gives the new fragment the text after the split found by a horizontal split.</summary>
        internal void SelectTextH(RenderFragment fragment, SplitParams sp)
        {
            SelectTextV(fragment, sp);
        }
    }

    /// <summary>The result of trying to split a fragment.</summary>
    public class SplitResult : SplitParams
    {
        /// <summary>The whole remaining content fits.</summary>
        public bool RemainderFits { get; set; }

        public int BestTextLength { get; set; }

        public bool BestTextIndentContinuation { get; set; }

        internal bool isWriteEntire;

        internal int entireRenderContentCount;
    }

    /// <summary>A render object whose content is a list of rows (lines of text) in one font.</summary>
    public class FragmentRenderObject : RenderObject
    {
        public List<string> Rows { get; } = new List<string>();

        public bool HasContent
        {
            get { return Rows.Count > 0; }
        }
    }

    /// <summary>Measures and draws rows of a FragmentRenderObject.</summary>
    public class FragmentMeasurer : IDisposable
    {
        /// <summary>The size of the rows that fit, whether all fitted, and how many.</summary>
        public struct MeasureResult
        {
            public RectangleD rect;
            public bool isEntire;
            public int breakPos;
        }

        private readonly FragmentRenderObject _content;

        internal FragmentMeasurer(FragmentRenderObject content)
        {
            _content = content;
        }

        private Font Font
        {
            get { return _content.Style.Font; }
        }

        /// <summary>
        /// Measures the rows from start (count rows, or all with -1) at the width; with a height of
        /// -1 all of them fit, else only the rows within the height.
        /// </summary>
        public MeasureResult measureContent(Graphics g, RectangleD bounds, UnitTypeEnum unit, int start, int count)
        {
            int end = count < 0 ? _content.Rows.Count : Math.Min(_content.Rows.Count, start + count);
            double rowHeight = Utils.ConvertUnits(Font.GetHeight(72f), UnitTypeEnum.Point, unit, g.DpiX, g.DpiX);
            MeasureResult result = new MeasureResult();
            double height = 0d;
            int rows = 0;
            for (int i = start; i < end; i++)
            {
                if (bounds.Height >= 0 && height + rowHeight > bounds.Height)
                    break;
                height += rowHeight;
                rows++;
            }
            result.rect = new RectangleD(0, 0, bounds.Width, height);
            result.breakPos = rows;
            result.isEntire = start + rows >= _content.Rows.Count;
            return result;
        }

        /// <summary>Draws count rows from start (all with -1) into rect on hdc.</summary>
        public void render(IntPtr hdc, IntPtr hdcCreation, Rectangle rect, UnitTypeEnum unit, int start, int count)
        {
            using (GraphicsUtils.GdiDc dc = new GraphicsUtils.GdiDc(hdc))
            {
                int end = count < 0 ? _content.Rows.Count : Math.Min(_content.Rows.Count, start + count);
                int rowHeight = (int)Math.Ceiling(Font.GetHeight(dc.DpiY));
                int y = rect.Top;
                for (int i = start; i < end; i++, y += rowHeight)
                    dc.DrawText(_content.Rows[i], new Rectangle(rect.Left, y, rect.Width, rowHeight), Font, Color.Black, 0x20);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>A fragment of a row-based object: the rows from StartIndex (Count rows, -1 for the rest).</summary>
    public class SplitFragment : RenderFragment
    {
        public SplitFragment(FragmentRenderObject renderObject)
            : base(renderObject)
        {
            Count = -1;
        }

        public int StartIndex { get; set; }

        public int Count { get; set; }

        internal FragmentMeasurer CreateMeasurer()
        {
            return new FragmentMeasurer((FragmentRenderObject)RenderObject);
        }

        /// <summary>Makes this fragment hold all its rows, before the split is applied.</summary>
        internal void prepareForWriteEntire(RenderFragment other, SplitParams sp)
        {
            SplitResult result = sp as SplitResult;
            if (result != null && result.isWriteEntire)
                Count = -1;
        }

        /// <summary>Hands all remaining rows to dest.</summary>
        internal void writeEntire(RenderFragment dest, SplitParams sp)
        {
            SplitFragment target = (SplitFragment)dest;
            target.StartIndex = StartIndex;
            target.Count = -1;
        }
    }
}
