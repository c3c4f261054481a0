/*
 * Base for report objects that are drawn with a border, a background fill, an outline entry and a
 * bookmark. Each public setter compares against the current value, stores it and raises
 * OnPropertyChanged. The Border and Background objects are also subscribed so that edits made
 * inside them reset the style cache and raise a change on this object. The style cache is built by
 * InitializeChildren from the parent report's document styles and dropped by Release;
 * NotifyChildrenChanged tolerates it being null before or after that window.
 */
namespace C1.WPF.FlexReport
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media;
    using C1.WPF.Document;
    using C1.WPF.Document.Serialization;

    /// <summary>
    /// Base class for report object that has visual repersentatives.
    /// </summary>
    public abstract partial class VisualReportObject : ReportObject, IChartBinding 
    {
        /// <summary>
        /// Default fill used by the constructor, by BackColor for non-solid brushes, and as the
        /// comparison value when writing Background.
        /// </summary>
        internal static readonly Color TransparentColor = C1.WPF.Document.C1Colors.Transparent;
        internal const string TransparentColorName = "Transparent";
        private const BordersSplitMode _DefaultBordersSplitVertMode = BordersSplitMode.Each;
        private const BordersSplitMode _DefaultBordersSplitHorzMode = BordersSplitMode.Each;

        private BordersSplitMode _borderSplitVertMode;
        private BordersSplitMode _borderSplitHorzMode;
        private C1Brush _background;
        private Border _border;
        private ScriptStringValue _outlineLabel;
        private string _outlineParent;
        private ScriptStringValue _bookmark;
        /// <summary>
        /// Null until InitializeChildren runs and again after Release; NotifyChildrenChanged clears
        /// it whenever a border or background change could alter the resolved styles.
        /// </summary>
        internal StyleCache styleCache;

        /// <summary>
        /// Initiliaze instance of <see cref="VisualReportObject"/> class.
        /// </summary>
        public VisualReportObject()
        {
            // Border and background are never null after construction; both setters reject null,
            // which lets the handlers be moved without null checks.
            _border = new Border();
            _border.PropertyChanged += _OnBorderPropertyChanged;
            _background = new C1SolidBrush(TransparentColor);
            _background.PropertyChanged += _OnObjectPropertyChanged;

            // Owner ties the script values back to this object, and AssignFrom and the setters
            // copy into these instances instead of replacing them.
            _outlineLabel = new ScriptStringValue() { Owner = this };
            _bookmark = new ScriptStringValue() { Owner = this };
        }

        internal bool ShouldSerializeBorder()
        {
            return _border.ShouldSerialize();
        }

        internal void ResetBorder()
        {
            _border.Reset();
        }

        /// <summary>
        /// A transparent solid brush counts as the default and is skipped; any other brush type is
        /// always serialized. Example: a solid red brush returns true, while new
        /// C1SolidBrush(Transparent) returns false.
        /// </summary>
        internal bool ShouldSerializeBackground()
        {
            if (_background == null)
                return false;

            C1SolidBrush solidBrush = _background as C1SolidBrush;
            if (solidBrush == null)
                return true;

            return !C1Colors.IsTransparent(solidBrush.Color);
        }

        internal void ResetBackground()
        {
            // Goes through the Background setter so the old brush is unsubscribed, the new one is
            // hooked up and a change is raised.
            this.Background = new C1SolidBrush(C1Colors.Transparent);
        }

        private bool ShouldSerializeBookmark()
        {
            return _bookmark.ShouldSerialize(null);
        }

        private void ResetBookmark()
        {
            _bookmark.ResetAll();
        }

        // to support border sub property changes which are not notified through this property.
        private void _OnBorderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyChildrenChanged();
            OnPropertyChanged();
        }

        // to support some sub property changes which are not notified through this property.
        private void _OnObjectPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyChildrenChanged();
            OnPropertyChanged();
        }

        internal virtual void InitializeChildren()
        {
            // Requires ParentReport and its Document to be set, since both are dereferenced
            // without checks.
            styleCache = new StyleCache(this.ParentReport.Document.Style.Children);
        }

        internal virtual void Release()
        {
            // Clears the style cache and the evaluated results of the outline label and bookmark,
            // while keeping their configured values.
            styleCache = null;
            this._outlineLabel.ResetEvaluation();
            this._bookmark.ResetEvaluation();
        }

        internal virtual void NotifyChildrenChanged()
        {
            if (styleCache != null)
                styleCache.Reset();
        }

        /// <summary>
        /// Assign properties from the source.
        /// </summary>
        /// <param name="source"><see cref="ReportObject"/> object which will provide properties values</param>
        /// <param name="assignName">Should assign Name property or not</param>
        public override void AssignFrom(ReportObject source, bool assignName)
        {
            // Border, outline label and bookmark are copied into the existing instances, which
            // keeps their subscriptions and Owner. The background is cloned and passed through the
            // setter, so the two objects do not share one brush and the handler is moved.
            base.AssignFrom(source, assignName);
            VisualReportObject o = source as VisualReportObject;
            if (o != null)
            {
                _borderSplitHorzMode = o._borderSplitHorzMode;
                _borderSplitVertMode = o._borderSplitVertMode;
                _outlineLabel.AssignFrom(o._outlineLabel);
                _outlineParent = o._outlineParent;
                _border.AssignFrom(o._border);
                _bookmark.AssignFrom(o._bookmark);
                this.Background = (C1Brush)o._background.Clone();
            }
        }

        /// <summary>
        /// Represent a border around the <see cref="VisualReportObject"/> object.
        /// </summary>
        public Border Border
        {
            get { return _border; }
            set
            {
                // Null is refused with ArgumentException, keeping the non-null rule the handlers
                // depend on.
                if (value == null)
                    throw new ArgumentException();
                if (_border == value)
                    return;

                // The handler is detached from the old border before the swap, so edits to a
                // border that has been replaced no longer notify this object.
                _border.PropertyChanged -= _OnBorderPropertyChanged;
                _border = value;
                _border.PropertyChanged += _OnBorderPropertyChanged;
                NotifyChildrenChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Represent how to paint border lines on the near vertical border when <see cref="VisualReportObject"/> object is splited to multiple pages.
        /// </summary>
        [DefaultValue(BordersSplitMode.Each)]
        public BordersSplitMode BordersSplitVertMode
        {
            get { return _borderSplitVertMode; }
            set
            {
                if (_borderSplitVertMode == value)
                    return;

                _borderSplitVertMode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Represent how to paint border lines on the near horizotal border when <see cref="VisualReportObject"/> object is splited to multiple pages.
        /// </summary>
        [DefaultValue(BordersSplitMode.Each)]
        public BordersSplitMode BordersSplitHorzMode
        {
            get { return _borderSplitHorzMode; }
            set
            {
                if (_borderSplitHorzMode == value)
                    return;

                _borderSplitHorzMode = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Repserent a brush to fill color around the object.
        /// </summary>
        public C1Brush Background
        {
            get { return _background; }
            set
            {
                if (value == null)
                    throw new ArgumentException();
                if (_background == value)
                    return;

                // Same unsubscribe-swap-subscribe order as Border, using the shared object
                // handler.
                _background.PropertyChanged -= _OnObjectPropertyChanged;
                _background = value;
                _background.PropertyChanged += _OnObjectPropertyChanged;
                NotifyChildrenChanged();
                OnPropertyChanged();
            }
        }

        /// <summary>Represents fill color.</summary>
        [DefaultValue(typeof(Color), TransparentColorName)]
        public Color BackColor
        {
            get 
            {
                // Only solid brushes have a single color; for a gradient or other brush the getter
                // reports Transparent even though something is painted.
                C1SolidBrush solidBrush = Background as C1SolidBrush;
                if (solidBrush != null)
                    return solidBrush.Color;

                return TransparentColor; 
            }
            set
            {
                // A non-solid brush is replaced by a new solid one through the setter. A solid
                // brush has its Color changed in place, so the Background setter does not run, and
                // any notification has to come through the brush's PropertyChanged subscription.
                C1SolidBrush solidBrush = Background as C1SolidBrush;
                if (solidBrush == null)
                    Background = new C1SolidBrush(value);
                else
                    solidBrush.Color = value;                
            }
        }

        /// <summary>
        /// Represents the outline label of the object.
        /// </summary>
        public ScriptStringValue OutlineLabel
        {
            get { return _outlineLabel; }
            set
            {
                // TryAssignFrom copies into the existing instance, and a change is raised only
                // when it reports true.
                if (_outlineLabel.TryAssignFrom(value))
                    OnPropertyChanged();
            }
        }

        /// <summary>
        /// Represents outline parent
        /// </summary>
        public string OutlineParent
        {
            get { return _outlineParent; }
            set
            {
                if (_outlineParent == value)
                    return;

                _outlineParent = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Represents the bookmark of the object.
        /// </summary>
        public ScriptStringValue Bookmark
        {
            get { return _bookmark; }
            set
            {
                if (_bookmark.TryAssignFrom(value))
                    OnPropertyChanged();
            }
        }

        ReportScriptContext IChartBinding.ActiveReport
        {
            // Throws if the object is not attached to a report, because ParentReport is used
            // without a null check.
            get { return ParentReport.ScriptContext; }
        }

        void IChartBinding.OnObjectChanged(object sernder)
        {
            // Chart changes are reported as a change of this object; the sender is not used.
            this.OnPropertyChanged();
        }
    }
}
