/*
 * Holds a report field whose content is a script value, either plain text or an expression, and
 * turns it into render objects, sizes and serialized settings. The value object is created once
 * per field, and the setter, AssignFrom and legacy loading all copy into it, so it keeps this
 * field as its Owner. CreateRenderObject builds the text fragment, adds its parts to the parent
 * subsection and sets up the style, then calls UpdateRenderObject to push the current value.
 * Measuring always goes through GetText and the base class's MeasureText.
 */
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// A field that shows a text or the value of an expression.
    /// </summary>
    public class TextField : TextFieldBase
    {
        /// <summary>
        /// One static table is shared by every TextField; it keeps no per-field state, because its
        /// lambdas get the field as an argument.
        /// </summary>
        private static readonly TextFieldPropsTable _propsTable = new TextFieldPropsTable();
        private ScriptObjectValue _text;

        public TextField()
        {
            _text = new ScriptObjectValue { Owner = this };
        }

        /// <summary>Gets or sets the text, or the expression (starting with "=") whose value is shown.</summary>
        public ScriptObjectValue Text
        {
            get { return _text; }
            set
            {
                // Copies into the existing object instead of storing the reference, so Owner stays
                // this field; layout is invalidated because the text's size may change.
                _text.AssignFrom(value);
                InvalidateLayout();
                OnPropertyChanged();
            }
        }

        public override string GetText()
        {
            // Rendering and all three measuring methods read the text here, so they always agree
            // on the string.
            return _text.ValueAsString;
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return _propsTable;
        }

        protected internal override ReportObject CreateSame()
        {
            // Returns a field with default settings; copying another field's settings is left to
            // AssignFrom.
            return new TextField();
        }

        public override void AssignFrom(ReportObject source, bool assignName)
        {
            // The base copies the text attributes; the text itself is copied only when the source
            // is a TextField, so any other source leaves this field's text unchanged.
            base.AssignFrom(source, assignName);
            TextField src = source as TextField;
            if (src != null)
            {
                _text.AssignFrom(src._text);
            }
        }

        internal override void LoadLegacy(XmlNodeWrapperBase node)
        {
            ReadLegacyXml(node);
        }

        /// <summary>Reads the field's name, box and text from a legacy report definition.</summary>
        internal override void ReadLegacyXml(XmlNodeWrapperBase node)
        {
            // Missing attributes fall back to defaults: name null, box 0, Section 0 cast to the
            // enum, Visible true; name and section are written to fields directly.
            name = Legacy.Utils.ReadString(node, "Name", null);
            Left = Legacy.Utils.ReadDouble(node, "Left", 0);
            Top = Legacy.Utils.ReadDouble(node, "Top", 0);
            Width = Legacy.Utils.ReadDouble(node, "Width", 0);
            Height = Legacy.Utils.ReadDouble(node, "Height", 0);
            sectionValue = (SectionTypeEnum)Legacy.Utils.ReadInt(node, "Section", 0);
            Visible = Legacy.Utils.ReadBool(node, "Visible", true);
            string text = Legacy.Utils.ReadString(node, "Text", null);
            // A missing Text attribute leaves the current text as it is; the string is converted
            // to a script value and then copied in.
            if (text != null)
            {
                _text.AssignFrom((ScriptObjectValue)text);
            }
        }

        internal override FieldElement CreateRenderObject(SubSectionFragment parent)
        {
            // The fragment pairs a RenderValue, which carries the content, with a
            // RenderValueFragment for layout; both go into the parent's lists.
            TextFieldFragment element = new TextFieldFragment(this);
            element.RenderText = new RenderValue();
            element.TextFragment = new RenderValueFragment(element.RenderText);
            parent.Render.ChildObjects.Add(element.RenderText);
            parent.Fragment.ChildFragments.Add(element.TextFragment);
            element.SetHorizontalAlign(Align, FlipHorz, WritingMode);
            element.SetVerticalAlign(Align, FlipVert, WritingMode);
            // A style is built only when the cache has no current style; it combines the core
            // properties with the field's alignment, colour and effective font.
            if (StyleSheets.CurrentStyle == null)
            {
                TextStyle style = new TextStyle();
                SetCoreProperties(style);
                style.align = Align;
                style.foreColor = ForeColor;
                style.font = Font.EffectiveFont;
                StyleSheets.Resolve(style);
            }
            // Runs on both paths, so the render text always takes its style from the cache's
            // current style.
            element.RenderText.Style.Parents = StyleSheets.CurrentStyle;
            element.Bounds = LayoutBounds;
            // Fills in the first value; the same method sets later values.
            UpdateRenderObject(element);
            return element;
        }

        internal override void UpdateRenderObject(FieldElement element)
        {
            TextFieldFragment text = (TextFieldFragment)element;
            object value = _text.Value;
            string s = GetText();
            // Passes the raw value and its string form together, so the render text gets both.
            text.RenderText.SetValue(value, s, null);
            // Set up with the field's font and the same string that is shown.
            ParentReport.InitializeKinsoku(Font, s);
        }

        internal override double MeasureHeight(double width)
        {
            return MeasureText(GetText(), width).Height;
        }

        internal override double MeasureWidth(double height)
        {
            // The height argument is not used; the width is that of the text laid out with no
            // width limit.
            return MeasureText(GetText(), null).Width;
        }

        internal override void MeasureContent(out double requiredWidth, out double requiredHeight)
        {
            // Measured with no width limit, so this is the text's own size.
            Size size = MeasureText(GetText(), null);
            requiredWidth = size.Width;
            requiredHeight = size.Height;
        }

        /// <summary>The text style of the field: alignment, colour and font over the core style.</summary>
        private class TextStyle : FieldBaseStyle
        {
            public FieldAlignEnum align;
            public System.Windows.Media.Color foreColor;
            public C1.WPF.Document.Util.Font font;

            public override void Apply(C1.WPF.Document.Style style)
            {
                base.Apply(style);
                AlignHorzEnum horz;
                AlignVertEnum vert;
                // Splits the combined field alignment into horizontal and vertical text alignment.
                ReportConverter.SplitFieldAlign(align, null, out horz, out vert);
                style.TextAlignHorz = horz;
                style.TextAlignVert = vert;
                style.ForeColor = foreColor;
                ApplyFont(font, style, null);
            }

            public override bool Equals(object obj)
            {
                TextStyle other = obj as TextStyle;
                // Two styles are equal only if both are TextStyles, the base settings match, and
                // the alignment, colour and font match.
                return other != null && base.Equals(obj) && align == other.align && foreColor == other.foreColor && Equals(font, other.font);
            }

            public override int GetHashCode()
            {
                // XORs together the same parts that Equals compares, so equal styles give equal
                // hash codes.
                return base.GetHashCode() ^ (int)align ^ C1Colors.ToArgb(foreColor) ^ (font == null ? 0 : font.GetHashCode());
            }
        }

        private class TextFieldPropsTable : PropsTable<TextField>
        {
            private const string TextKey = "Text";

            public TextFieldPropsTable()
            {
                // The Text key is written only when ShouldSerialize(null) allows it; reading fills
                // the field's existing value object.
                RegisterProp(TextKey, (w, f) => { if (f._text.ShouldSerialize(null)) w.WriteObject(TextKey, f._text); }, (r, f) => r.ReadObject(f._text));
            }
        }
    }
}
