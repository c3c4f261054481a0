// Stand-in for the document engine's object model (C1.WPF.Document): the document a report generates into, its
// styles, render objects and their page fragments, pages, outlines, dictionary and document information. It
// holds what the report's layout code sets and reads; it draws nothing (the renderer itself is not rebuilt).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.Document
{
    /// <summary>Font style of a text.</summary>
    public enum C1FontStyle { Normal, Italic }

    /// <summary>Font weight of a text.</summary>
    public enum C1FontWeight { Normal, Bold }

    /// <summary>Decorations of a text.</summary>
    [Flags]
    public enum C1TextDecoration { None = 0, Underline = 1, Strikeout = 2, Strikethrough = Strikeout }

    /// <summary>Units of the document's measures.</summary>
    public enum UnitTypeEnum { Twip, Document }

    /// <summary>
    /// A set of formatting attributes. A style takes the attributes it does not set from its parent styles.
    /// </summary>
    public class Style
    {
        private StyleCollection _children;

        /// <summary>Gets or sets the collection that holds the style.</summary>
        public StyleCollection Owner { get; set; }
        /// <summary>Gets or sets the style the unset attributes come from.</summary>
        public Style Parents { get; set; }

        /// <summary>Gets the styles derived from this one.</summary>
        public StyleCollection Children
        {
            get { return _children ?? (_children = new StyleCollection(this)); }
        }

        public Color BackColor { get; set; }
        public C1Brush Brush { get; set; }
        public Border Borders { get; set; }
        public Thickness Padding { get; set; }
        public bool RightToLeft { get; set; }
        public CultureInfo Culture { get; set; }
        public Color ForeColor { get; set; }
        public string FontName { get; set; }
        public float FontSize { get; set; }
        public byte[] FontData { get; set; }
        public C1FontStyle FontStyle { get; set; }
        public C1FontWeight FontWeight { get; set; }
        public C1TextDecoration TextDecoration { get; set; }
        public object TextAlignHorz { get; set; }
        public object TextAlignVert { get; set; }
        public float TextAngle { get; set; }
        public WritingMode WritingMode { get; set; }
        public TextFitMode TextFitMode { get; set; }
        public float LineSpacing { get; set; }
        public bool WordWrap { get; set; }
        public ImageAlign ImageAlign { get; set; }
        public Line ShapeLine { get; set; }
        public Color ShapeFillColor { get; set; }
        public C1Brush ShapeFillBrush { get; set; }

        /// <summary>Gets the border of the style, or of its parents, or an empty border.</summary>
        public Border GetBorder()
        {
            for (Style s = this; s != null; s = s.Parents)
            {
                if (s.Borders != null)
                {
                    return s.Borders;
                }
            }
            return new Border();
        }
    }

    /// <summary>The styles derived from a style.</summary>
    public class StyleCollection : Collection<Style>
    {
        public StyleCollection(Style owner)
        {
            OwnerStyle = owner;
        }

        /// <summary>Gets the style the collection belongs to.</summary>
        public Style OwnerStyle { get; }
    }

    /// <summary>How images are placed in their box.</summary>
    public class ImageAlign
    {
        public ImageAlignHorzEnum AlignHorz { get; set; }
        public ImageAlignVertEnum AlignVert { get; set; }
        public bool KeepAspectRatio { get; set; }
        public bool StretchHorz { get; set; }
        public bool StretchVert { get; set; }
        public bool TileHorz { get; set; }
        public bool TileVert { get; set; }
    }

    /// <summary>Compares the drawing primitives (lines, borders, brushes) by value.</summary>
    public static class VisualPrimitive
    {
        public static bool Compare(Line a, Line b)
        {
            return a == null ? b == null : b != null && a.GetHashCodeInt() == b.GetHashCodeInt();
        }

        public static bool Compare(Border a, Border b)
        {
            return a == null ? b == null : b != null && a.GetHashCodeInt() == b.GetHashCodeInt();
        }

        public static bool Compare(C1Brush a, C1Brush b)
        {
            return a == null ? b == null : b != null && a.GetType() == b.GetType() && a.GetHashCodeInt() == b.GetHashCodeInt();
        }
    }

    /// <summary>Converts measures between units.</summary>
    public static class Unit
    {
        /// <summary>Converts a measure; twips and document units are both twips here.</summary>
        public static double Convert(double value, UnitTypeEnum from, UnitTypeEnum to)
        {
            return value;
        }
    }

    /// <summary>
    /// Base of the objects of a document that have a style.
    /// </summary>
    public abstract class DocumentObject
    {
        private Style _style;

        /// <summary>Gets the object's own style.</summary>
        public Style Style
        {
            get { return _style ?? (_style = new Style()); }
        }
    }

    /// <summary>
    /// An object of the document's body: an area, a text, an image...; areas hold child objects.
    /// </summary>
    public abstract class RenderObject : DocumentObject
    {
        private List<RenderObject> _children;

        /// <summary>Gets the child objects.</summary>
        public IList<RenderObject> ChildObjects
        {
            get { return _children ?? (_children = new List<RenderObject>()); }
        }

        /// <summary>Gets or sets the object that holds this one.</summary>
        public object Owner { get; set; }
        /// <summary>Gets or sets the bookmark other objects link to.</summary>
        public string Bookmark { get; set; }
        /// <summary>Gets or sets an object stored with the render object.</summary>
        public object Tag { get; set; }
        /// <summary>Gets or sets the page break around the object.</summary>
        public ForcePageBreakEnum LayoutBreak { get; set; }
        public BordersSplitMode BordersSplitHorzMode { get; set; }
        public BordersSplitMode BordersSplitVertMode { get; set; }
    }

    public class RenderArea : RenderObject { }
    public class RenderImage : RenderObject
    {
        public C1Image Image { get; set; }
        public string ImageName { get; set; }
    }
    public class RenderRtf : RenderObject
    {
        public string Rtf { get; set; }
        public bool DetectUrls { get; set; }
    }
    public class RenderShape : RenderObject
    {
        public ShapeBase Shape { get; set; }
    }
    public class RenderBarCode : RenderObject
    {
        public string Text { get; set; }
        public object BarCodeType { get; set; }
        public BarcodeSizeOptionsHolder Options { get; } = new BarcodeSizeOptionsHolder();
    }
    public class RenderFlexChart : RenderObject
    {
        public FlexChart.ChartBase Chart { get; set; }
    }
    public class RenderValue : RenderTextBase
    {
    }

    /// <summary>The options of a barcode render object, copied from the report field's options.</summary>
    public class BarcodeSizeOptionsHolder
    {
        public object Source { get; private set; }

        public void AssignFrom(object options)
        {
            Source = options;
        }
    }

    /// <summary>A section of the document's body, with its page layouts.</summary>
    public class RenderSection : RenderArea
    {
        public PageLayouts PageLayouts { get; } = new PageLayouts();
    }

    /// <summary>The page layouts of a section.</summary>
    public class PageLayouts
    {
        public PageLayout Default { get; } = new PageLayout();
    }

    /// <summary>A page layout: the objects repeated on every page.</summary>
    public class PageLayout
    {
        public RenderObject PageHeader { get; set; }
        public RenderObject PageFooter { get; set; }
        public RenderObject Watermark { get; set; }
    }

    /// <summary>
    /// The part of a render object placed on one page; the fragments of an area hold the fragments of its
    /// children.
    /// </summary>
    public abstract class RenderFragment
    {
        private List<RenderFragment> _children;

        protected RenderFragment(RenderObject renderObject)
        {
            RenderObject = renderObject;
        }

        public RenderObject RenderObject { get; }
        public RenderFragment ParentFragment { get; set; }
        public C1Page Page { get; set; }
        public Rect Bounds { get; set; }
        public Thickness BackgroundOffset { get; set; }
        public Thickness ContentOffset { get; set; }
        public int EdgeFlags { get; set; }
        public bool IsLeftEdge { get; set; }
        public bool IsTopEdge { get; set; }
        public bool IsRightEdge { get; set; }
        public bool IsBottomEdge { get; set; }

        /// <summary>Gets the fragments of the child objects.</summary>
        public IList<RenderFragment> ChildFragments
        {
            get { return _children ?? (_children = new List<RenderFragment>()); }
        }

        /// <summary>Creates a fragment of the same object.</summary>
        public virtual RenderFragment CreateSame()
        {
            return (RenderFragment)MemberwiseClone();
        }

        /// <summary>Copies the placement of another fragment.</summary>
        public void AssignFrom(RenderFragment source)
        {
            Bounds = source.Bounds;
            BackgroundOffset = source.BackgroundOffset;
            ContentOffset = source.ContentOffset;
            EdgeFlags = source.EdgeFlags;
        }
    }

    public class RenderAreaFragment : RenderFragment { public RenderAreaFragment(RenderObject o) : base(o) { } }
    public class RenderSectionFragment : RenderAreaFragment { public RenderSectionFragment(RenderSection o) : base(o) { } }
    public class RenderImageFragment : RenderFragment { public RenderImageFragment(RenderImage o) : base(o) { } }
    public class RenderRtfFragment : RenderFragment
    {
        public RenderRtfFragment(RenderRtf o) : base(o) { }
        public int FirstCharIndex { get; set; }
        public int Length { get; set; }
    }
    public class RenderShapeFragment : RenderFragment { public RenderShapeFragment(RenderShape o) : base(o) { } }
    public class RenderBarCodeFragment : RenderFragment { public RenderBarCodeFragment(RenderBarCode o) : base(o) { } }
    public class RenderFlexChartFragment : RenderFragment { public RenderFlexChartFragment(RenderFlexChart o) : base(o) { } }

    /// <summary>A page of the generated document.</summary>
    public class C1Page
    {
        public C1Page(C1Document document)
        {
            Document = document;
        }

        public C1Document Document { get; }
        public object Owner { get; set; }
        public IList<RenderFragment> Fragments { get; } = new List<RenderFragment>();
        public double FullWidth { get; set; }
        public double FullHeight { get; set; }
        public Thickness Margins { get; set; }
        public int PageIndex { get; set; }
        public int PageNo { get; set; }
        public int PageCount { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
    }

    /// <summary>An entry of the document's outline.</summary>
    public class OutlineNode
    {
        public string Caption { get; set; }
        public object LinkTarget { get; set; }
        public IList<OutlineNode> Children { get; } = new List<OutlineNode>();
    }

    /// <summary>Information about the document.</summary>
    public class DocumentInfo
    {
        public string Title { get; set; }
        public string Subject { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
        public string Keywords { get; private set; }

        public void SetKeywordsAsText(string keywords)
        {
            Keywords = keywords;
        }
    }

    /// <summary>An image kept once in a document's dictionary.</summary>
    public class C1Image
    {
        public C1Image(C1ImageHelper image)
        {
            Image = image;
        }

        public C1ImageHelper Image { get; }
    }

    /// <summary>A named entry of a document's dictionary.</summary>
    public class DictionaryImage
    {
        public DictionaryImage(string name)
        {
            Name = name;
        }

        public DictionaryImage(string name, C1Image image)
        {
            Name = name;
            Image = image;
        }

        public string Name { get; }
        public C1Image Image { get; set; }
    }

    /// <summary>The named resources of a document.</summary>
    public class Dictionary
    {
        private readonly List<DictionaryImage> _items = new List<DictionaryImage>();

        /// <summary>Gets the entry with a name, or null.</summary>
        public DictionaryImage this[string name]
        {
            get { return _items.Find(d => d.Name == name); }
        }

        public int Count
        {
            get { return _items.Count; }
        }

        public void Add(DictionaryImage item)
        {
            _items.Add(item);
        }

        /// <summary>Gets a name that no entry has: the given one, else with a number appended.</summary>
        public string GetUniqueName(string name)
        {
            string result = name;
            for (int i = 1; _items.Exists(d => d.Name == result); i++)
            {
                result = name + i.ToString(CultureInfo.InvariantCulture);
            }
            return result;
        }
    }

    /// <summary>The body of a document: its sections.</summary>
    public class C1Body
    {
        public IList<RenderSection> Sections { get; } = new List<RenderSection>();
    }

    /// <summary>
    /// A generated document: its style, body, pages' outline, dictionary and information.
    /// </summary>
    public class C1Document
    {
        public Style Style { get; } = new Style();
        public C1Body Body { get; } = new C1Body();
        public Dictionary Dictionary { get; } = new Dictionary();
        public DocumentInfo DocumentInfo { get; set; } = new DocumentInfo();
        public IList<OutlineNode> Outlines { get; } = new List<OutlineNode>();
        public MeasurementDevice MeasurementDevice { get; set; }
        public string MeasurementPrinterName { get; set; }
    }

    /// <summary>Raised to stop the generation of a document.</summary>
    public class RenderAbortException : Exception
    {
    }
}

namespace C1.WPF.Document
{
    /// <summary>Base of the text render objects: a value, its text and the format that made the text.</summary>
    public abstract class RenderTextBase : RenderObject
    {
        public object Value { get; set; }
        public string Text { get; set; }
        public string Format { get; set; }
        public object SpecialInfo { get; set; }

        public void SetValue(object value, string text, string format)
        {
            Value = value;
            Text = text;
            Format = format;
        }
    }

    /// <summary>Page-number formatting of a text that shows page numbers.</summary>
    public class PageNumberingInfo
    {
        public string FormatString { get; set; }
    }

    public class RenderText : RenderTextBase { }

    /// <summary>The part of a text placed on one page: a range of its characters.</summary>
    public class RenderTextFragment : RenderFragment
    {
        public RenderTextFragment(RenderTextBase o) : base(o) { }
        public int FirstCharIndex { get; set; }
        public int Length { get; set; }
        public bool? VerticalLines { get; set; }

        public bool HasText()
        {
            return Length > 0;
        }

        /// <summary>Lays the fragment's characters out in a text layout, within the given sizes (pixels).</summary>
        public void BuildTextLayout(IC1TextMeasurementContext context, C1TextLayout layout, double? maxWidth, double? maxHeight, IC1HighlightingManager highlighting, bool measureOnly, UnitTypeEnum unit)
        {
            layout.Clear();
            layout.MaxWidth = maxWidth;
            layout.MaxHeight = maxHeight;
            string text = RenderObject.Text ?? string.Empty;
            int first = Math.Min(FirstCharIndex, text.Length);
            int length = Length <= 0 ? text.Length - first : Math.Min(Length, text.Length - first);
            Style s = RenderObject.Style;
            layout.AddText(text.Substring(first, length), new C1TextFormat(new Util.Font(s.FontName ?? "Arial", s.FontSize > 0 ? s.FontSize : 10)));
        }

        /// <summary>Gets the text object the fragment shows.</summary>
        public new RenderTextBase RenderObject
        {
            get { return (RenderTextBase)base.RenderObject; }
        }
    }

    public class RenderValueFragment : RenderTextFragment { public RenderValueFragment(RenderTextBase o) : base(o) { } }
}
