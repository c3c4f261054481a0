// Stand-in for the preview engine's document object model (outside code): the document, its pages,
// render objects and fragments, styles, hyperlinks and data binding, with the members this part's
// layout, table and metafile classes call. The engine's pagination and rendering are not rebuilt:
// these classes hold the values the callers set and read.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Preview.Scripting;

namespace C1.C1Preview
{
    /// <summary>What the document is busy with.</summary>
    public enum BusyStateEnum
    {
        Idle,
        Generating,
        Rendering
    }

    /// <summary>How render objects are stacked in a container.</summary>
    public enum StackingRulesEnum
    {
        BlockTopToBottom,
        BlockLeftToRight,
        InlineLeftToRight
    }

    /// <summary>Options kept for documents made by older versions.</summary>
    public class CompatibilityOptions
    {
        /// <summary>Keep image objects rather than their (compressed) bytes.</summary>
        public bool KeepImages { get; set; }
    }

    /// <summary>
    /// The document: its units and resolution, the graphics it measures with, its pages and the
    /// state of generation. Generation itself (the engine) is not rebuilt; the layout steps call the
    /// page members below.
    /// </summary>
    public class C1PrintDocument
    {
        private readonly List<string> _errors = new List<string>();
        private readonly Graphics _creationGraphics = Graphics.FromImage(new Bitmap(1, 1));

        public C1PrintDocument()
        {
            Pages = new List<C1Page>();
            CreationDpi = _creationGraphics.DpiX;
            ResolvedUnit = UnitTypeEnum.Document;
            DefaultUnit = UnitTypeEnum.Document;
            CompatibilityOptions = new CompatibilityOptions();
            Comparer = new Utils.FC(1e-6);
            Body = new DocumentBody(this);
        }

        /// <summary>Collects the styles a document uses, before they are saved.</summary>
        public class StyleCollector
        {
            private readonly List<Style> _styles = new List<Style>();

            /// <summary>Records a style that is saved before the objects referring to it.</summary>
            public void ImportForwardReference(Style style)
            {
                if (!_styles.Contains(style))
                    _styles.Add(style);
            }

            public IList<Style> Styles
            {
                get { return _styles; }
            }
        }

        /// <summary>Creates the fonts a metafile page uses, at the document's resolution.</summary>
        public class FontCreator
        {
            public Font CreateFont(string familyName, float emSize, FontStyle style)
            {
                return new Font(familyName, emSize, style, GraphicsUnit.Point);
            }

            public Font CreateFont(string familyName, float emSize, bool bold, bool italic, bool underline, bool strikeout)
            {
                FontStyle style = (bold ? FontStyle.Bold : 0) | (italic ? FontStyle.Italic : 0)
                    | (underline ? FontStyle.Underline : 0) | (strikeout ? FontStyle.Strikeout : 0);
                return CreateFont(familyName, emSize, style);
            }
        }

        /// <summary>The font a part of a text is drawn in; IsInvalid when no font has its characters.</summary>
        public class FontInfo
        {
            internal FontInfo(string familyName)
            {
                FontFamilyName = familyName;
            }

            public string FontFamilyName { get; private set; }

            public bool IsInvalid
            {
                get { return FontFamilyName == null; }
            }
        }

        /// <summary>A part of a text in one font: its Length and its Font.</summary>
        public class FontRun
        {
            internal FontRun(int length, FontInfo font)
            {
                Length = length;
                Font = font;
            }

            public int Length { get; private set; }

            public FontInfo Font { get; private set; }
        }

        public List<C1Page> Pages { get; private set; }

        public Dictionary Dictionary { get; } = new Dictionary();

        public EmbeddedFontCollection EmbeddedFonts { get; } = new EmbeddedFontCollection();

        internal DocumentBody Body { get; private set; }

        public Graphics CreationGraphics
        {
            get { return _creationGraphics; }
        }

        public float CreationDpi { get; set; }

        public UnitTypeEnum ResolvedUnit { get; set; }

        public UnitTypeEnum DefaultUnit { get; set; }

        /// <summary>0: no font substitution; otherwise text is split by the fonts that have its characters.</summary>
        public int FontHandling { get; set; }

        public BusyStateEnum BusyState { get; set; }

        public C1.Zip.CompressionLevelEnum ImageCompression { get; set; }

        public CompatibilityOptions CompatibilityOptions { get; private set; }

        internal Utils.FC Comparer { get; private set; }

        public StackingRulesEnum Stacking { get; set; }

        /// <summary>Set when generation was cancelled.</summary>
        public bool Aborted { get; set; }

        /// <summary>Set when the pages are spread into a panel and no further page is made.</summary>
        public bool IsPanded { get; set; }

        internal PageLayout CurrentPageLayout { get; private set; }

        internal RenderObject BreakRenderObject { get; private set; }

        /// <summary>The problems found while generating.</summary>
        public IList<string> GenerateErrors
        {
            get { return _errors; }
        }

        public FontCreator GetFontCreator()
        {
            return new FontCreator();
        }

        /// <summary>
        /// The parts of a text by the font that draws them. Fonts are not substituted here, so the
        /// whole text is one part in the named font.
        /// </summary>
        internal IEnumerable<FontRun> SplitByFont(string text, string fontName, bool bold, bool italic, bool generating)
        {
            if (string.IsNullOrEmpty(text))
                yield break;
            yield return new FontRun(text.Length, new FontInfo(fontName));
        }

        internal void SetCurrentPageLayout(PageLayout layout, RenderObject renderObject)
        {
            CurrentPageLayout = layout;
            BreakRenderObject = renderObject;
        }

        internal void SetBreakRenderObject(RenderObject renderObject)
        {
            BreakRenderObject = renderObject;
        }

        /// <summary>Makes the page layout current, with its resolved pages.</summary>
        internal void Resolve(PageLayout layout, RenderObject renderObject)
        {
            SetCurrentPageLayout(layout, renderObject);
        }

        internal void AppendGenerateError(GenerateErrorEnum code, object source, string description)
        {
            _errors.Add(string.Format("{0}: {1}", code, description));
        }
    }

    /// <summary>A page of the document: its resolved areas (ResolvedPage) and number.</summary>
    public class C1Page
    {
        internal C1Page(C1PrintDocument document, int index)
        {
            Document = document;
            Index = index;
            ResolvedPage = new ResolvedPage(this);
        }

        public C1PrintDocument Document { get; private set; }

        public int Index { get; private set; }

        public int PageNo
        {
            get { return Index + 1; }
        }

        internal ResolvedPage ResolvedPage { get; private set; }

        /// <summary>True while nothing was placed on the page.</summary>
        public bool IsEmpty { get; internal set; } = true;
    }

    /// <summary>The areas of a page after its layout is resolved: Body holds its columns.</summary>
    internal class ResolvedPage
    {
        internal ResolvedPage(C1Page page)
        {
            Body = new List<PageAreaBase> { new PageColumn(page, RectangleD.Empty) };
        }

        internal List<PageAreaBase> Body { get; private set; }
    }

    /// <summary>An area of a page content is placed in.</summary>
    public class PageAreaBase
    {
        internal PageAreaBase(C1Page page, RectangleD bounds)
        {
            Page = page;
            Bounds = bounds;
        }

        public C1Page Page { get; private set; }

        public RectangleD Bounds { get; internal set; }
    }

    /// <summary>A column of a page body.</summary>
    public class PageColumn : PageAreaBase
    {
        internal PageColumn(C1Page page, RectangleD bounds)
            : base(page, bounds)
        {
        }
    }

    /// <summary>The layout of pages: size, margins and columns.</summary>
    public class PageLayout
    {
        public PageColumnDefCollection Columns { get; } = new PageColumnDefCollection();
    }

    /// <summary>Where generation stands in the document body: the current page and position.</summary>
    internal class BodyState
    {
        internal C1Page FirstPage { get; set; }

        internal PageAreaBase PageStart { get; set; }

        internal double CurrentVertical { get; set; }

        internal double CurrentHorizontal { get; set; }
    }

    /// <summary>
    /// The body of a document as it is paginated: the layout steps ask it for the next page, column
    /// or line.
    /// </summary>
    public class DocumentBody
    {
        internal readonly BodyState _owner = new BodyState();

        internal DocumentBody(C1PrintDocument document)
        {
            Document = document;
            C1Page first = new C1Page(document, 0);
            document.Pages.Add(first);
            _owner.FirstPage = first;
            _owner.PageStart = first.ResolvedPage.Body[0];
        }

        public C1PrintDocument Document { get; private set; }

        private C1Page AddPage()
        {
            C1Page page = new C1Page(Document, Document.Pages.Count);
            Document.Pages.Add(page);
            return page;
        }

        /// <summary>Starts content on the page; the first page of the body becomes the start.</summary>
        internal void CreateNextPage(C1Page page, bool isFirst)
        {
            page.IsEmpty = false;
            if (isFirst)
                _owner.PageStart = page.ResolvedPage.Body[0];
        }

        /// <summary>Adds the page after current (in the direction) and returns it.</summary>
        internal void CreateNextPage(PageDirectionEnum direction, C1Page current, out C1Page page)
        {
            page = AddPage();
            page.IsEmpty = false;
        }

        /// <summary>Moves to the next column: pages have one column here, so it starts a new page.</summary>
        internal void CreateNextPage(PageColumn current, out PageColumn next)
        {
            C1Page page = AddPage();
            page.IsEmpty = false;
            next = (PageColumn)page.ResolvedPage.Body[0];
        }

        /// <summary>Makes sure the page after current has its resolved areas, and returns it.</summary>
        internal void CacheResolvedPage(PageDirectionEnum direction, C1Page current, out C1Page resolved)
        {
            int index = current == null ? 0 : current.Index + 1;
            resolved = index < Document.Pages.Count ? Document.Pages[index] : AddPage();
        }

        /// <summary>Starts a new line of inline content.</summary>
        internal void CreateNextLine()
        {
            _owner.CurrentHorizontal = _owner.PageStart.Bounds.Left;
            _owner.CurrentVertical += 1;
        }
    }

    /// <summary>
    /// The look of a render object or table part: font, text angle, line spacing, wrapping,
    /// hyperlink looks. Values not set are taken from the AmbientParent style.
    /// </summary>
    public class Style
    {
        /// <summary>A font taken from a style (Font), disposed after use.</summary>
        public class FontHandle : IDisposable
        {
            internal FontHandle(Font font)
            {
                Font = font;
            }

            public Font Font { get; private set; }

            public void Dispose()
            {
            }
        }

        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        private Style(object owner, bool active)
        {
            Owner = owner;
            IsActive = active;
        }

        /// <summary>A new style of the owner.</summary>
        public static Style Create(object owner)
        {
            return new Style(owner, true);
        }

        /// <summary>A style that counts only once a value is set on it.</summary>
        public static Style CreateInactiveStyle(object owner)
        {
            return new Style(owner, false);
        }

        public object Owner { get; private set; }

        public bool IsActive { get; private set; }

        public Style AmbientParent { get; set; }

        private T Get<T>(string name, T fallback)
        {
            object value;
            if (_values.TryGetValue(name, out value))
                return (T)value;
            return AmbientParent != null ? AmbientParent.Get(name, fallback) : fallback;
        }

        private void Set(string name, object value)
        {
            _values[name] = value;
            IsActive = true;
        }

        public Font Font { get { return Get<Font>("Font", new Font("Arial", 10f)); } set { Set("Font", value); } }
        public float TextAngle { get { return Get("TextAngle", 0f); } set { Set("TextAngle", value); } }
        public float LineSpacing { get { return Get("LineSpacing", 100f); } set { Set("LineSpacing", value); } }
        public bool VerticalMetrics { get { return Get("VerticalMetrics", false); } set { Set("VerticalMetrics", value); } }
        public bool CharacterSpacing { get { return Get("CharacterSpacing", false); } set { Set("CharacterSpacing", value); } }
        public bool HasBorders { get { return Get("HasBorders", false); } set { Set("HasBorders", value); } }
        public WordWrapMode WordWrap { get { return Get("WordWrap", WordWrapMode.Normal); } set { Set("WordWrap", value); } }
        public bool Mirrored { get { return Get("Mirrored", false); } set { Set("Mirrored", value); } }
        public TextPositionEnum TextPosition { get { return Get("TextPosition", TextPositionEnum.Normal); } set { Set("TextPosition", value); } }
        public AlignVertEnum TextAlignVert { get { return Get("TextAlignVert", AlignVertEnum.Top); } set { Set("TextAlignVert", value); } }
        public LengthBase TextIndent { get { return Get("TextIndent", LengthBase.Auto); } set { Set("TextIndent", value); } }
        public int Orphans { get { return Get("Orphans", 2); } set { Set("Orphans", value); } }
        public C1HyperlinkAttrs HyperlinkAttrs { get { return Get("HyperlinkAttrs", new C1HyperlinkAttrs()); } set { Set("HyperlinkAttrs", value); } }
        public C1HyperlinkAttrs VisitedHyperlinkAttrs { get { return Get<C1HyperlinkAttrs>("VisitedHyperlinkAttrs", null); } set { Set("VisitedHyperlinkAttrs", value); } }
        public C1HyperlinkAttrs HoverHyperlinkAttrs { get { return Get<C1HyperlinkAttrs>("HoverHyperlinkAttrs", null); } set { Set("HoverHyperlinkAttrs", value); } }
        public C1HyperlinkAttrs ActiveHyperlinkAttrs { get { return Get<C1HyperlinkAttrs>("ActiveHyperlinkAttrs", null); } set { Set("ActiveHyperlinkAttrs", value); } }

        /// <summary>Copies the values set on source (not those it inherits).</summary>
        public void AssignNonInheritedFrom(Style source)
        {
            foreach (KeyValuePair<string, object> value in source._values)
                Set(value.Key, value.Value);
        }

        /// <summary>Whether the style has values of its own to save.</summary>
        public bool ShouldSerialize()
        {
            return _values.Count > 0;
        }

        public float GetTextOrientation(RenderFragment fragment) { return TextAngle; }
        public AlignVertEnum GetTextAlignVert(RenderFragment fragment) { return TextAlignVert; }
        public LengthBase GetTextIndent(RenderFragment fragment) { return TextIndent; }
        public int GetOrphans(RenderFragment fragment) { return Orphans; }

        internal float GetLineSpacing(IScriptContext ctx) { return LineSpacing; }
        internal bool GetVerticalMetrics(IScriptContext ctx) { return VerticalMetrics; }
        internal bool GetCharacterSpacing(IScriptContext ctx) { return CharacterSpacing; }
        internal bool GetHasBorders(IScriptContext ctx) { return HasBorders; }
        internal WordWrapMode GetWordWrap(IScriptContext ctx) { return WordWrap; }
        internal bool GetMirrored(IScriptContext ctx) { return Mirrored; }
        internal float GetTextAngle(IScriptContext ctx) { return TextAngle; }
        internal TextPositionEnum GetTextPosition(IScriptContext ctx) { return TextPosition; }
        internal float GetFontSize(IScriptContext ctx) { return Font.SizeInPoints; }
        internal C1HyperlinkAttrs GetHyperlinkAttrs(IScriptContext ctx) { return HyperlinkAttrs; }
        internal C1HyperlinkAttrs GetVisitedHyperlinkAttrs(IScriptContext ctx) { return VisitedHyperlinkAttrs; }
        internal C1HyperlinkAttrs GetHoverHyperlinkAttrs(IScriptContext ctx) { return HoverHyperlinkAttrs; }
        internal C1HyperlinkAttrs GetActiveHyperlinkAttrs(IScriptContext ctx) { return ActiveHyperlinkAttrs; }
        internal FontHandle GetFontHandle(IScriptContext ctx) { return new FontHandle(Font); }
    }

    /// <summary>The dimension a length is resolved against.</summary>
    public enum RefDim
    {
        Width,
        Height
    }

    /// <summary>The margins of a fragment, in document units.</summary>
    public class Margins
    {
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>The sizes a render object was given, resolved when known.</summary>
    public class ResolvedLayoutInfo
    {
        private bool _hasWidth;
        private bool _hasHeight;
        private double _width;
        private double _height;

        public double Width { get { return _width; } set { _width = value; _hasWidth = true; } }
        public double Height { get { return _height; } set { _height = value; _hasHeight = true; } }
        public double ChildWidth { get; set; }

        public bool HasDim(RefDim dim)
        {
            return dim == RefDim.Width ? _hasWidth : _hasHeight;
        }

        internal bool IsLinesDirectionResolved { get; set; }
        internal bool IsTabPositionsResolved { get; set; }
        internal bool IsTextIndentResolved { get; set; }
    }

    /// <summary>An object of a document's body: its style, size and parent.</summary>
    public class RenderObject : IStyleOwner, IDictionaryItemLinkOwner
    {
        private Style _style;

        public RenderObject()
        {
            Width = Unit.Auto;
            Height = Unit.Auto;
            SpecifiedSize = new ResolvedLayoutInfo();
            LayoutInfo = SpecifiedSize;
        }

        public C1PrintDocument Document { get; set; }

        public RenderObject Parent { get; set; }

        public Unit Width { get; set; }

        public Unit Height { get; set; }

        public Unit SpecifiedWidth { get { return Width; } }

        public Unit SpecifiedHeight { get { return Height; } }

        public ResolvedLayoutInfo SpecifiedSize { get; private set; }

        public ResolvedLayoutInfo LayoutInfo { get; private set; }

        public Style Style
        {
            get
            {
                if (_style == null)
                {
                    _style = Style.Create(this);
                    if (Parent != null)
                        _style.AmbientParent = Parent.Style;
                }
                return _style;
            }
        }

        object IStyleOwner.GetProp(int propId, IScriptContext ctx) { return null; }
        object IStyleOwner.GetAmbientPropValue(int propId, IScriptContext ctx) { return null; }
        object IStyleOwner.GetNonAmbientPropValue(int propId, IScriptContext ctx) { return null; }
        bool IStyleOwner.HasStyle { get { return _style != null; } }
        Style IStyleOwner.Style { get { return Style; } }
        IStyleOwner IStyleOwner.AmbientParent { get { return Parent; } }
        public Dictionary Dictionary { get { return Document != null ? Document.Dictionary : null; } }
        public EmbeddedFontCollection EmbeddedFonts { get { return Document != null ? Document.EmbeddedFonts : null; } }
    }

    /// <summary>A paragraph of text.</summary>
    public class RenderParagraph : RenderObject
    {
        public string Text { get; set; }
    }

    /// <summary>A paragraph whose lines run vertically.</summary>
    public class RenderVerticalParagraph : RenderParagraph
    {
    }

    /// <summary>The alphabetical index of a document.</summary>
    public class RenderIndex : RenderObject
    {
        private static readonly List<IndexEntry> Entries = new List<IndexEntry>();

        /// <summary>Records an entry added to or replaced in an index entry collection.</summary>
        internal static void UpdateEntry(IndexEntry entry)
        {
            if (entry != null && !Entries.Contains(entry))
                Entries.Add(entry);
        }
    }

    /// <summary>A part of a render object placed on a page.</summary>
    public class RenderFragment
    {
        public RenderFragment()
        {
            Margins = new Margins();
        }

        internal RenderFragment(RenderObject renderObject)
            : this()
        {
            RenderObject = renderObject;
        }

        public RenderObject RenderObject { get; internal set; }

        public C1PrintDocument Document
        {
            get { return RenderObject != null ? RenderObject.Document : null; }
        }

        public RenderFragment Parent { get; internal set; }

        public RectangleD Bounds { get; internal set; }

        public Margins Margins { get; private set; }

        public double FullWidth { get { return Bounds.Width; } }

        public double FullHeight { get { return Bounds.Height; } }

        public double GeneratedLocationVertical { get; internal set; }

        public double GeneratedLocationHorizontal { get; internal set; }

        /// <summary>
        /// Resolves a length against the fragment's width or height; an auto length is not resolved
        /// (false, 0).
        /// </summary>
        public bool CalcLength(RefDim dim, LengthBase length, bool useContent, out bool isAuto, out double value)
        {
            isAuto = length == null || length.IsAuto;
            if (isAuto)
            {
                value = 0d;
                return false;
            }
            C1PrintDocument doc = Document;
            double dpi = doc != null ? doc.CreationDpi : 96d;
            value = Utils.ConvertUnits(length.Value, length.Unit, doc != null ? doc.ResolvedUnit : UnitTypeEnum.Document, dpi, dpi);
            return true;
        }
    }

    /// <summary>A fragment of a paragraph.</summary>
    public class RenderParagraphFragment : RenderFragment
    {
        internal RenderParagraphFragment()
        {
        }

        internal RenderParagraphFragment(RenderObject renderObject)
            : base(renderObject)
        {
        }

        public new RenderParagraph RenderObject
        {
            get { return (RenderParagraph)base.RenderObject; }
        }

        /// <summary>Lets the layout of a vertical paragraph lay its lines out vertically.</summary>
        internal virtual void ApplyVerticalMode(TextLayoutBase layout, bool selectionCopy)
        {
        }
    }

    /// <summary>A fragment of a table on a page.</summary>
    public class RenderTableFragment : RenderFragment
    {
        internal RenderTableFragment(RenderTable table, C1Page page)
            : base(table)
        {
            Page = page;
        }

        public C1Page Page { get; private set; }

        public double LocOffsetX { get; internal set; }

        public double LocOffsetY { get; internal set; }

        public RectangleD BoundsOnPage { get; internal set; }

        public double FragmentLogicalFirstWidth { get; internal set; }

        public double FragmentLogicalHeight { get; internal set; }
    }

    /// <summary>A laid-out run of text, cached by TextRunCache and shared while referenced.</summary>
    public class TextRun2 : IDisposable
    {
        internal TextRun2(Font font, string text, byte textEncoding, float textWidth, TextPositionEnum textAlignment,
            bool underlineText, float clientWidth, float clientHeight, bool isStackingPage)
        {
            Text = text;
            FontSize = font.Size;
            FontStyle = underlineText ? font.Style | FontStyle.Underline : font.Style;
            FontUnit = font.Unit;
            FontEncoding = textEncoding;
            IsVertical = font.GdiVerticalFont;
            TextWidth = textWidth;
            TextAlignment = textAlignment;
            ClientWidth = clientWidth;
            ClientHeight = clientHeight;
            IsStackingPage = isStackingPage;
            HashCode = GetTextRenderInfoHashCode(textAlignment, textWidth, text, FontSize, FontStyle, FontUnit, textEncoding,
                IsVertical, clientWidth, clientHeight, isStackingPage);
        }

        internal static int GetTextRenderInfoHashCode(TextPositionEnum textAlignment, float textWidth, string text, float fontSize,
            FontStyle fontStyle, GraphicsUnit fontUnit, byte textEncoding, bool isVertical, float clientWidth, float clientHeight, bool isStackingPage)
        {
            unchecked
            {
                int hash = (text ?? string.Empty).GetHashCode();
                hash = hash * 31 + textAlignment.GetHashCode();
                hash = hash * 31 + textWidth.GetHashCode();
                hash = hash * 31 + fontSize.GetHashCode();
                hash = hash * 31 + (int)fontStyle;
                hash = hash * 31 + (int)fontUnit;
                hash = hash * 31 + textEncoding;
                hash = hash * 31 + (isVertical ? 1 : 0);
                hash = hash * 31 + clientWidth.GetHashCode();
                hash = hash * 31 + clientHeight.GetHashCode();
                return hash * 31 + (isStackingPage ? 1 : 0);
            }
        }

        internal int HashCode { get; private set; }
        internal string Text { get; private set; }
        internal float FontSize { get; private set; }
        internal FontStyle FontStyle { get; private set; }
        internal GraphicsUnit FontUnit { get; private set; }
        internal byte FontEncoding { get; private set; }
        internal bool IsVertical { get; private set; }
        internal float TextWidth { get; private set; }
        internal TextPositionEnum TextAlignment { get; private set; }
        internal float ClientWidth { get; private set; }
        internal float ClientHeight { get; private set; }
        internal bool IsStackingPage { get; private set; }

        /// <summary>How many users hold the run; 0 lets the cache drop it.</summary>
        internal int References { get; private set; }

        internal void AddReference()
        {
            References++;
        }

        internal void Release()
        {
            if (References > 0)
                References--;
        }

        public void Dispose()
        {
            References = 0;
        }
    }

    /// <summary>Where a fragment is split.</summary>
    public class SplitParams
    {
        public double ContentRealSplitPos { get; set; }

        public double NonSplitDimensionContentSize { get; set; }
    }

    /// <summary>The objects generated for a fragment (headers, footers) while it is laid out.</summary>
    public class GeneratedGroup : List<RenderObject>
    {
    }

    /// <summary>What is known about a metafile: the resolution it was recorded at.</summary>
    public class C1MetafileInfo
    {
        public C1MetafileInfo(float dpiX, float dpiY)
        {
            DpiX = dpiX;
            DpiY = dpiY;
        }

        public float DpiX { get; private set; }

        public float DpiY { get; private set; }
    }

    /// <summary>
    /// Reads the geometry of metafile records: rectangles, points and sizes in device units, mapped
    /// to page units by the scale of the metafile (Scale) and its origin (MetafileRect).
    /// </summary>
    public class MetafileReader
    {
        private readonly List<Font> _knownFonts = new List<Font>();

        public MetafileReader(float scale)
        {
            Scale = scale;
        }

        /// <summary>Page units per device unit.</summary>
        public float Scale { get; set; }

        /// <summary>The area of the metafile on the page; records are mapped into it.</summary>
        public RectangleF MetafileRect { get; set; }

        /// <summary>The device context fonts are created for (Font.FromLogFont).</summary>
        public IntPtr HdcXform { get; set; }

        /// <summary>The fonts the records created.</summary>
        public IList<Font> KnownFonts
        {
            get { return _knownFonts; }
        }

        /// <summary>A RECTL: left, top, right, bottom as 32-bit integers.</summary>
        public RectangleF ReadDeviceRect(System.IO.BinaryReader br)
        {
            int left = br.ReadInt32();
            int top = br.ReadInt32();
            int right = br.ReadInt32();
            int bottom = br.ReadInt32();
            return RectangleF.FromLTRB(left, top, right, bottom);
        }

        /// <summary>A POINTL.</summary>
        public PointF ReadPoint(System.IO.BinaryReader br)
        {
            return new PointF(br.ReadInt32(), br.ReadInt32());
        }

        /// <summary>A SIZEL.</summary>
        public SizeF ReadSize(System.IO.BinaryReader br)
        {
            return new SizeF(br.ReadInt32(), br.ReadInt32());
        }

        /// <summary>A device rectangle placed in the metafile's area on the page.</summary>
        public RectangleF MapDeviceRect(RectangleF rect)
        {
            return new RectangleF(MetafileRect.X + rect.X * Scale, MetafileRect.Y + rect.Y * Scale, rect.Width * Scale, rect.Height * Scale);
        }

        public float ConvertSize(float size)
        {
            return size * Scale;
        }

        public void SetKnownFont(Font font)
        {
            _knownFonts.Add(font);
        }
    }
}

namespace C1.C1Preview.Util
{
    /// <summary>
    /// A list kept sorted by the key of its items; items compare with an int key through
    /// IComparable, and FindObjectIndex finds a key by binary search.
    /// </summary>
    public class FastList : IEnumerable
    {
        private readonly ArrayList _list = new ArrayList();

        protected ArrayList InnerList
        {
            get { return _list; }
        }

        public void Clear()
        {
            _list.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }

        /// <summary>True when an item has the key; pos is its index, or where it would be inserted.</summary>
        protected bool FindObjectIndex(int key, out int pos)
        {
            int low = 0;
            int high = _list.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                int cmp = ((IComparable)_list[mid]).CompareTo(key);
                if (cmp == 0)
                {
                    pos = mid;
                    return true;
                }
                if (cmp < 0)
                    low = mid + 1;
                else
                    high = mid - 1;
            }
            pos = low;
            return false;
        }
    }
}
