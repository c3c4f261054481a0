// Stand-in for the preview engine's render objects, styles, units, hyperlinks and table parts
// (outside code), with the members this part's layout, table and metafile classes call. They hold
// the values set on them; the engine's layout and rendering are not rebuilt.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using C1.C1Preview.Scripting;

namespace C1.C1Preview
{
    /// <summary>A length: a value in a unit, or Auto.</summary>
    public struct Unit
    {
        public static readonly Unit Auto = new Unit(0d, UnitTypeEnum.Document, true);

        private readonly double _value;
        private readonly UnitTypeEnum _unit;
        private readonly bool _isAuto;

        public Unit(double value, UnitTypeEnum unit)
            : this(value, unit, false)
        {
        }

        private Unit(double value, UnitTypeEnum unit, bool isAuto)
        {
            _value = value;
            _unit = unit;
            _isAuto = isAuto;
        }

        public bool IsAuto
        {
            get { return _isAuto; }
        }

        public double Value
        {
            get { return _value; }
        }

        public UnitTypeEnum Units
        {
            get { return _unit; }
        }

        /// <summary>The length as a LengthBase.</summary>
        public LengthBase AsUnit
        {
            get { return _isAuto ? LengthBase.Auto : new LengthBase(_value, _unit); }
        }
    }

    /// <summary>A length a layout resolves against a reference size.</summary>
    public class LengthBase
    {
        public static readonly LengthBase Auto = new LengthBase(0d, UnitTypeEnum.Document) { IsAuto = true };

        public LengthBase(double value, UnitTypeEnum unit)
        {
            Value = value;
            Unit = unit;
        }

        public double Value { get; private set; }

        public UnitTypeEnum Unit { get; private set; }

        public bool IsAuto { get; private set; }
    }

    /// <summary>A page column of a page layout: its width and the spacing after it.</summary>
    public class PageColumnDef
    {
        public PageColumnDef()
            : this(Unit.Auto, Unit.Auto)
        {
        }

        public PageColumnDef(Unit width, Unit spacing)
        {
            Width = width;
            Spacing = spacing;
        }

        public Unit Width { get; set; }

        public Unit Spacing { get; set; }

        /// <summary>True when both columns have the same width and spacing.</summary>
        public bool Compare(PageColumnDef other)
        {
            return other != null && Width.Equals(other.Width) && Spacing.Equals(other.Spacing);
        }
    }

    /// <summary>The merged look of a hyperlink (colour, underline) in one of its states.</summary>
    public class C1HyperlinkAttrs
    {
        public Color? ForeColor { get; set; }

        public bool? Underline { get; set; }

        /// <summary>These attributes, with the ones not set taken from other.</summary>
        internal C1HyperlinkAttrs MergeWith(C1HyperlinkAttrs other)
        {
            if (other == null)
                return this;
            return new C1HyperlinkAttrs
            {
                ForeColor = ForeColor ?? other.ForeColor,
                Underline = Underline ?? other.Underline
            };
        }
    }

    /// <summary>How a page link jumps.</summary>
    public enum PageJumpTypeEnum
    {
        Absolute,
        First,
        Last,
        Next,
        Previous
    }

    /// <summary>Where a hyperlink leads.</summary>
    public abstract class C1LinkTarget
    {
    }

    /// <summary>A link to a page: absolute, or relative (Next/Previous by PageNo pages).</summary>
    public class C1LinkTargetPage : C1LinkTarget
    {
        public C1LinkTargetPage(PageJumpTypeEnum jumpType, int pageNo)
        {
            PageJumpType = jumpType;
            PageNo = pageNo;
        }

        public PageJumpTypeEnum PageJumpType { get; private set; }

        public int PageNo { get; private set; }
    }

    /// <summary>A link to a place in the document.</summary>
    public class C1LinkTargetDocumentLocation : C1LinkTarget
    {
        public C1LinkTargetDocumentLocation(IDocumentLocation location)
        {
            DocumentLocation = location;
        }

        public IDocumentLocation DocumentLocation { get; private set; }
    }

    /// <summary>A link to a URL or file.</summary>
    public class C1LinkTargetFile : C1LinkTarget
    {
        public C1LinkTargetFile(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    /// <summary>A hyperlink: its target and its state (visited, hover, active).</summary>
    public class C1Hyperlink
    {
        public C1Hyperlink(C1LinkTarget target)
        {
            LinkTarget = target;
        }

        public C1LinkTarget LinkTarget { get; set; }

        public C1HyperlinkStateEnum State { get; set; }

        /// <summary>The URL written for the link in a PDF: the file or address of a file target.</summary>
        public string PdfURL
        {
            get
            {
                C1LinkTargetFile file = LinkTarget as C1LinkTargetFile;
                return file != null ? file.FileName : string.Empty;
            }
        }

        /// <summary>
        /// A hyperlink from its text form: "#pageN" (a page), "#next"/"#prev"/"#first"/"#last", or an
        /// address.
        /// </summary>
        public static C1Hyperlink Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            string lower = text.Trim().ToLowerInvariant();
            int page;
            if (lower.StartsWith("#page") && int.TryParse(lower.Substring(5), out page))
                return new C1Hyperlink(new C1LinkTargetPage(PageJumpTypeEnum.Absolute, page));
            switch (lower)
            {
                case "#first": return new C1Hyperlink(new C1LinkTargetPage(PageJumpTypeEnum.First, 1));
                case "#last": return new C1Hyperlink(new C1LinkTargetPage(PageJumpTypeEnum.Last, 1));
                case "#next": return new C1Hyperlink(new C1LinkTargetPage(PageJumpTypeEnum.Next, 1));
                case "#prev": return new C1Hyperlink(new C1LinkTargetPage(PageJumpTypeEnum.Previous, 1));
            }
            return new C1Hyperlink(new C1LinkTargetFile(text.Trim()));
        }
    }

    /// <summary>The data a render object is bound to.</summary>
    public class C1DataBinding
    {
        public C1DataBinding()
        {
            Sorting = new C1.C1Preview.DataBinding.Sorting(this);
        }

        public object DataSource { get; set; }

        public C1.C1Preview.DataBinding.Sorting Sorting { get; private set; }
    }

    /// <summary>The named resources (images, icons) of a document.</summary>
    public class Dictionary
    {
        public Dictionary()
            : this(null)
        {
        }

        private readonly Dictionary<string, DictionaryItem> _items = new Dictionary<string, DictionaryItem>();

        public Dictionary(C1PrintDocument document)
        {
            Document = document;
        }

        public C1PrintDocument Document { get; private set; }

        public DictionaryItem this[string name]
        {
            get
            {
                DictionaryItem item;
                return name != null && _items.TryGetValue(name, out item) ? item : null;
            }
        }

        public void Add(DictionaryItem item)
        {
            _items[item.Name] = item;
        }
    }

    /// <summary>A named resource of a document dictionary.</summary>
    public abstract class DictionaryItem
    {
        protected DictionaryItem(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class DictionaryImage : DictionaryItem
    {
        public DictionaryImage(string name, Image image)
            : base(name)
        {
            Image = image;
        }

        public Image Image { get; private set; }
    }

    public class DictionaryIcon : DictionaryItem
    {
        public DictionaryIcon(string name, Icon icon)
            : base(name)
        {
            Icon = icon;
        }

        public Icon Icon { get; private set; }
    }

    /// <summary>The fonts embedded in a document.</summary>
    public class EmbeddedFontCollection : List<string>
    {
    }

    /// <summary>An object placed inline in a text (an image in a paragraph).</summary>
    public class LayoutObject
    {
        public LayoutObject(SizeF size)
        {
            Size = size;
        }

        public SizeF Size { get; private set; }
    }

    /// <summary>An entry of an alphabetical index: its term and the places it occurs.</summary>
    public class IndexEntry
    {
        public IndexEntry(string term)
        {
            Term = term;
        }

        public string Term { get; private set; }
    }
}
