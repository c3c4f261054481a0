/*
 * Holds the text attributes shared by text fields and measures text with them. Each setter stores
 * its value, invalidates layout and raises a change notification. MeasureText uses the report's
 * text-measurement context, or a new default context when the report has none: it converts twips
 * to pixels for layout and converts the result back. AssignFrom and the generic props table both
 * handle the same eight attributes, and a derived table registers its own keys after these because
 * the base constructor runs first.
 */
using System.Windows;
using System.Windows.Media;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// Base of the fields that show text: the text's font, colour, alignment, angle, line spacing and wrapping.
    /// </summary>
    public abstract class TextFieldBase : FieldBase
    {
        /// <summary>
        /// Has no parent until the field joins a report; while it has one, unset font settings
        /// follow the report's font.
        /// </summary>
        private readonly FontHolder _font = new FontHolder(null);
        private Color _foreColor = C1Colors.Black;
        private FieldAlignEnum _align = FieldAlignEnum.LeftTop;
        private float _textAngle;
        /// <summary>
        /// MeasureText divides by this default, so the default spacing gives a layout factor of 1,
        /// and a value twice the default gives 2.
        /// </summary>
        private double _lineSpacing = Field.DefaultLineSpacing;
        private bool _wordWrap = true;
        private WritingMode _writingMode;
        private TextFitMode _textFitMode;

        /// <summary>Gets the text shown.</summary>
        public abstract string GetText();

        public override C1FlexReport ParentReport
        {
            get { return base.ParentReport; }
            internal set
            {
                base.ParentReport = value;
                // An unset font follows the report's font.
                _font.Parent = value == null ? null : value.Font;
            }
        }

        /// <summary>Gets the font of the text.</summary>
        public FontHolder Font
        {
            // There is no setter; font changes are made through the holder.
            get { return _font; }
        }

        public Color ForeColor
        {
            get { return _foreColor; }
            // No equality check: setting the same value still invalidates layout and notifies.
            set { _foreColor = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        public FieldAlignEnum Align
        {
            get { return _align; }
            set { _align = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        public float TextAngle
        {
            get { return _textAngle; }
            set { _textAngle = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        /// <summary>Gets or sets the line spacing, in percent of single spacing.</summary>
        public double LineSpacing
        {
            get { return _lineSpacing; }
            set { _lineSpacing = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        public bool WordWrap
        {
            get { return _wordWrap; }
            set { _wordWrap = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        public WritingMode WritingMode
        {
            get { return _writingMode; }
            set { _writingMode = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        public TextFitMode TextFitMode
        {
            get { return _textFitMode; }
            set { _textFitMode = value; InvalidateLayout(); OnPropertyChanged(); }
        }

        /// <summary>
        /// Measures a text in the field's font, wrapped within <paramref name="width"/> (twips) when given.
        /// </summary>
        internal Size MeasureText(string text, double? width)
        {
            // ParentReport must be set. When it has no measurement context, a new default one is
            // created on every call.
            IC1TextMeasurementContext context = ParentReport.TextMeasurement ?? new C1DXTextMeasurementContext();
            C1TextLayout layout = context.TextLayout;
            // The context's layout object is reused, so it is cleared before each measurement.
            layout.Clear();
            // The width is converted from twips to pixels; a null width means lines are not
            // wrapped at any width.
            layout.MaxWidth = width == null ? null : (double?)context.ToPixelsX(width.Value, UnitTypeEnum.Twip);
            layout.WordWrap = _wordWrap;
            layout.LineSpacing = _lineSpacing / Field.DefaultLineSpacing;
            // A null text is measured as an empty string.
            layout.AddText(text ?? string.Empty, GetTextFormat(_font));
            layout.MeasureAutoSize();
            // A given width is returned unchanged, so a width of 1440 twips gives a Size width of
            // 1440 however short the text is; the height is always the measured one.
            return new Size(width ?? context.FromPixelsX(layout.Width, UnitTypeEnum.Twip), context.FromPixelsY(layout.Height, UnitTypeEnum.Twip));
        }

        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);
            TextFieldBase src = source as TextFieldBase;
            if (src != null)
            {
                // The holder field is readonly, so the source font is applied to it in place.
                _font.UpdateFrom(src._font);
                // Plain field copies: no layout invalidation or change notifications, unlike the
                // setters.
                _foreColor = src._foreColor;
                _align = src._align;
                _textAngle = src._textAngle;
                _lineSpacing = src._lineSpacing;
                _wordWrap = src._wordWrap;
                _writingMode = src._writingMode;
                _textFitMode = src._textFitMode;
            }
        }

        /// <summary>
        /// Property table of the text fields: the text attributes, then the keys a derived table adds.
        /// </summary>
        internal class PropsTable<T> : FieldSerializerBase<T> where T : TextFieldBase
        {
            private const string FontKey = "Font";
            private const string ForeColorKey = "ForeColor";
            private const string AlignKey = "Align";
            private const string TextAngleKey = "TextAngle";
            private const string LineSpacingKey = "LineSpacing";
            private const string WordWrapKey = "WordWrap";
            private const string WritingModeKey = "WritingMode";
            private const string TextFitModeKey = "TextFitMode";

            public PropsTable()
            {
                // The font has its own serializer, which reads into the existing holder.
                RegisterProp(FontKey, (w, f) => FontSerializer2.WriteFont(w, FontKey, f._font), (r, f) => FontSerializer2.ReadFont(r, f._font));
                // Each default passed to a writer matches the field's initializer: Black, LeftTop,
                // 0, DefaultLineSpacing, true, and the enum defaults. The readers assign fields
                // directly, without invalidating layout.
                RegisterProp(ForeColorKey, (w, f) => w.WriteColor(ForeColorKey, f._foreColor, C1Colors.Black), (r, f) => f._foreColor = r.ReadColor());
                RegisterProp(AlignKey, (w, f) => w.WriteEnum(AlignKey, f._align, FieldAlignEnum.LeftTop), (r, f) => f._align = r.ReadEnum<FieldAlignEnum>());
                RegisterProp(TextAngleKey, (w, f) => w.WriteFloat(TextAngleKey, f._textAngle, 0f), (r, f) => f._textAngle = r.ReadFloat());
                RegisterProp(LineSpacingKey, (w, f) => w.WriteDouble(LineSpacingKey, f._lineSpacing, Field.DefaultLineSpacing), (r, f) => f._lineSpacing = r.ReadDouble());
                RegisterProp(WordWrapKey, (w, f) => w.WriteBool(WordWrapKey, f._wordWrap, true), (r, f) => f._wordWrap = r.ReadBool());
                RegisterProp(WritingModeKey, (w, f) => w.WriteEnum(WritingModeKey, f._writingMode, default(WritingMode)), (r, f) => f._writingMode = r.ReadEnum<WritingMode>());
                RegisterProp(TextFitModeKey, (w, f) => w.WriteEnum(TextFitModeKey, f._textFitMode, default(TextFitMode)), (r, f) => f._textFitMode = r.ReadEnum<TextFitMode>());
            }
        }
    }
}
