using System;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    public abstract partial class FieldBase
    {
        private double _left;
        private double _top;
        private double _width;
        private double _height;
        private bool _visible = true;
        private AutoSizeBehavior _autoHeight;
        private AutoSizeBehavior _autoWidth;
        private AnchorEnum _anchor;
        private SplitBehavior _splitHorzBehavior;
        private SplitBehavior _splitVertBehavior;
        private double _marginLeft;
        private double _marginTop;
        private double _marginRight;
        private double _marginBottom;
        private int _zOrder;
        private bool _flipHorz;
        private bool _flipVert;

        /// <summary>The section the field is in.</summary>
        internal SectionTypeEnum sectionValue;
        /// <summary>The index of the subsection the field is in.</summary>
        internal int subSectionIndexValue;
        /// <summary>The field's position in the report's fields, which breaks ties when fields are sorted.</summary>
        internal int orderIndex;
        /// <summary>The field's box in its subsection after growing and shrinking, in twips.</summary>
        internal Rect calculatedBounds;
        /// <summary>Flags that derived fields keep their boolean settings in.</summary>
        internal int flags;

        #region ** designed geometry

        /// <summary>Gets or sets the left edge of the field in its subsection, in twips.</summary>
        public double Left
        {
            get { return _left; }
            set { if (_left != value) { _left = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets the top edge of the field in its subsection, in twips.</summary>
        public double Top
        {
            get { return _top; }
            set { if (_top != value) { _top = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets the width of the field, in twips.</summary>
        public double Width
        {
            get { return _width; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.InvalidFieldDimensions);
                if (_width != value) { _width = value; OnLayoutChanged(); }
            }
        }

        /// <summary>Gets or sets the height of the field, in twips.</summary>
        public double Height
        {
            get { return _height; }
            set
            {
                if (value < 0) throw new ArgumentOutOfRangeException("value", Strings.InvalidFieldDimensions);
                if (_height != value) { _height = value; OnLayoutChanged(); }
            }
        }

        /// <summary>Gets the right edge of the field.</summary>
        public double Right
        {
            get { return _left + _width; }
        }

        /// <summary>Gets the bottom edge of the field.</summary>
        public double Bottom
        {
            get { return _top + _height; }
        }

        /// <summary>Gets the section the field is in.</summary>
        public SectionTypeEnum Section
        {
            get { return sectionValue; }
        }

        /// <summary>Gets the index of the subsection the field is in.</summary>
        public int SubSectionIndex
        {
            get { return subSectionIndexValue; }
            internal set { subSectionIndexValue = value; }
        }

        /// <summary>Gets or sets whether the field is shown.</summary>
        public bool Visible
        {
            get { return _visible; }
            set { if (_visible != value) { _visible = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets how the field's height follows its content.</summary>
        public AutoSizeBehavior AutoHeight
        {
            get { return _autoHeight; }
            set { if (_autoHeight != value) { _autoHeight = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets how the field's width follows its content.</summary>
        public AutoSizeBehavior AutoWidth
        {
            get { return _autoWidth; }
            set { if (_autoWidth != value) { _autoWidth = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets which edges of its subsection the field follows when the subsection grows.</summary>
        public AnchorEnum Anchor
        {
            get { return _anchor; }
            set { if (_anchor != value) { _anchor = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets how the field's content splits across columns.</summary>
        public SplitBehavior SplitHorzBehavior
        {
            get { return _splitHorzBehavior; }
            set { if (_splitHorzBehavior != value) { _splitHorzBehavior = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets how the field's content splits across pages.</summary>
        public SplitBehavior SplitVertBehavior
        {
            get { return _splitVertBehavior; }
            set { if (_splitVertBehavior != value) { _splitVertBehavior = value; OnLayoutChanged(); } }
        }

        public double MarginLeft
        {
            get { return _marginLeft; }
            set { if (_marginLeft != value) { _marginLeft = value; OnLayoutChanged(); } }
        }

        public double MarginTop
        {
            get { return _marginTop; }
            set { if (_marginTop != value) { _marginTop = value; OnLayoutChanged(); } }
        }

        public double MarginRight
        {
            get { return _marginRight; }
            set { if (_marginRight != value) { _marginRight = value; OnLayoutChanged(); } }
        }

        public double MarginBottom
        {
            get { return _marginBottom; }
            set { if (_marginBottom != value) { _marginBottom = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets the drawing order of the field among overlapping fields.</summary>
        public int ZOrder
        {
            get { return _zOrder; }
            set { if (_zOrder != value) { _zOrder = value; OnPropertyChanged(); } }
        }

        /// <summary>Gets or sets whether the content is mirrored left to right.</summary>
        public bool FlipHorz
        {
            get { return _flipHorz; }
            set { if (_flipHorz != value) { _flipHorz = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets or sets whether the content is mirrored top to bottom.</summary>
        public bool FlipVert
        {
            get { return _flipVert; }
            set { if (_flipVert != value) { _flipVert = value; OnLayoutChanged(); } }
        }

        /// <summary>Gets whether the field's text runs right to left, as its report's does.</summary>
        public bool ActualRightToLeft
        {
            get { return ParentReport != null && ParentReport.ActualRightToLeft; }
        }

        private void OnLayoutChanged()
        {
            InvalidateLayout();
            OnPropertyChanged();
        }

        internal bool GetFlag(int mask)
        {
            return C1.WPF.Document.Utils.GetFlag(flags, mask);
        }

        internal void SetFlag(int mask, bool value)
        {
            C1.WPF.Document.Utils.SetFlag(ref flags, mask, value);
        }

        #endregion

        #region ** laid-out geometry

        /// <summary>Gets the field's box after growing and shrinking.</summary>
        internal Rect LayoutBounds
        {
            get { return calculatedBounds; }
        }

        /// <summary>Gets the designed width of the field.</summary>
        internal double GetFieldWidth()
        {
            return _width;
        }

        /// <summary>Gets the designed height of the field.</summary>
        internal double GetFieldHeight()
        {
            return _height;
        }

        /// <summary>Gets the smallest width of the field: a shrinking field may become narrower.</summary>
        internal double CellMinWidth()
        {
            return (_autoWidth & AutoSizeBehavior.CanShrink) != 0 ? 0 : _width;
        }

        /// <summary>Gets the smallest height of the field: a shrinking field may become lower.</summary>
        internal double CellMinHeight()
        {
            return (_autoHeight & AutoSizeBehavior.CanShrink) != 0 ? 0 : _height;
        }

        /// <summary>Gets the largest width of the field: a growing field may become as wide as its report.</summary>
        internal double CellMaxWidth
        {
            get
            {
                if ((_autoWidth & AutoSizeBehavior.CanGrow) == 0 || ParentReport == null)
                {
                    return _width;
                }
                return Math.Max(_width, ParentReport.Layout.Width - _left);
            }
        }

        /// <summary>Gets the largest height of the field.</summary>
        internal double CellMaxHeight
        {
            get { return (_autoHeight & AutoSizeBehavior.CanGrow) != 0 ? double.MaxValue : _height; }
        }

        /// <summary>Gets the space between the field's edges and its content.</summary>
        internal Thickness CellMargins()
        {
            return new Thickness(_marginLeft, _marginTop, _marginRight, _marginBottom);
        }

        /// <summary>Gets the format a text is laid out with in a font.</summary>
        internal C1TextFormat GetTextFormat(FontHolder font)
        {
            return new C1TextFormat(font.EffectiveFont);
        }

        /// <summary>
        /// Gets the size a barcode needs. The barcode engine is not part of this build, so a barcode takes the
        /// size it is given, else the field's designed size.
        /// </summary>
        internal void MeasureBarCode(string text, BarCodeEnum barCode, C1TextFormat format, BarcodeOptions options, double? width, double? height, out double requiredWidth, out double requiredHeight)
        {
            requiredWidth = width ?? Width;
            requiredHeight = height ?? Height;
        }

        /// <summary>Gets the widths of the field's border lines.</summary>
        internal Thickness GetBorderThickness()
        {
            Border b = Border;
            return new Thickness(b.Left.ActualWidth, b.Top.ActualWidth, b.Right.ActualWidth, b.Bottom.ActualWidth);
        }

        #endregion

        #region ** rendering steps

        internal override void InitializeChildren()
        {
            base.InitializeChildren();
            orderIndex = ParentReport.UnboundFields.Items.IndexOf(this);
            ResetRuntimeState();
        }

        internal override void Release()
        {
            ReleaseResources();
            base.Release();
        }

        /// <summary>Drops what the field laid out for the previous page or group.</summary>
        internal void ResetPageInfo()
        {
            OutlineLabel.InvalidateValue();
            Bookmark.InvalidateValue();
            ClearRenderState();
        }

        /// <summary>
        /// Makes the field compute its value for the current record, so the aggregates over the records see it.
        /// </summary>
        internal void AddToAggregateList()
        {
            RefreshValue();
        }

        /// <summary>
        /// Sets the field's laid-out size from its content: a growing field may become larger, a shrinking one
        /// smaller than designed.
        /// </summary>
        internal void PrepareGrowShrink()
        {
            double width = _width;
            AutoSizeBehavior horizontal = GetHorizontalAutoSize();
            if (horizontal != AutoSizeBehavior.None)
            {
                double required = MeasureWidth(_height);
                if ((horizontal & AutoSizeBehavior.CanGrow) != 0 && required > width)
                {
                    width = Math.Min(required, CellMaxWidth);
                }
                else if ((horizontal & AutoSizeBehavior.CanShrink) != 0 && required < width)
                {
                    width = required;
                }
            }
            double height = _height;
            AutoSizeBehavior vertical = GetVerticalAutoSize();
            if (vertical != AutoSizeBehavior.None)
            {
                double required = MeasureHeight(width);
                if ((vertical & AutoSizeBehavior.CanGrow) != 0 && required > height)
                {
                    height = required;
                }
                else if ((vertical & AutoSizeBehavior.CanShrink) != 0 && required < height)
                {
                    height = required;
                }
            }
            calculatedBounds.Width = width;
            calculatedBounds.Height = height;
        }

        /// <summary>
        /// Lays the field out in a subsection fragment: creates its element with its split rules.
        /// </summary>
        internal FieldElement RenderCompleteLayout(SubSectionFragment layout)
        {
            FieldElement element = CreateRenderObject(layout);
            element.SplitRule = GetHorizontalSplit();
            element.PageSplitRule = GetVerticalSplit();
            element.AnchorMode = _anchor;
            return element;
        }

        /// <summary>
        /// Refreshes an element once its subsection's styles are set, so it takes the styles' current values.
        /// </summary>
        internal void ClearLayoutCache(FieldElement element)
        {
            UpdateRenderObject(element);
        }

        #endregion
    }
}
