/*
 * Links a field to its report and turns its background, border, margins and direction into a style
 * key. SetCoreProperties fills a FieldBaseStyle from the field, and Apply later copies that key
 * into a document Style. Equals and GetHashCode let keys be compared and hashed by value.
 * FieldSerializerBase maps the geometry and layout keys to the field's backing fields for writing
 * and reading.
 */
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    public abstract partial class FieldBase
    {
        /// <summary>
        /// Set by the report's field collection when a field is added. While it is null,
        /// ActualRightToLeft reads false.
        /// </summary>
        private C1FlexReport _parentReport;

        /// <summary>
        /// Gets the report that holds the field.
        /// </summary>
        public override C1FlexReport ParentReport
        {
            get { return _parentReport; }
            internal set { _parentReport = value; }
        }

        /// <summary>
        /// Copies the background, border, margins and direction of the field into a style key.
        /// </summary>
        internal void SetCoreProperties(FieldBaseStyle style)
        {
            // Background and Border are stored as the same references the field holds. Apply
            // clones them only when the key is applied to a Style.
            style.Background = Background;
            style.Border = Border;
            style.MarginLeft = MarginLeft;
            style.MarginTop = MarginTop;
            style.MarginRight = MarginRight;
            style.MarginBottom = MarginBottom;
            style.ActualRightToLeft = ActualRightToLeft;
        }

        /// <summary>
        /// Property table of the fields: the box, section, visibility, sizing, splitting and margins, then the
        /// keys a derived table adds.
        /// </summary>
        internal class FieldSerializerBase<T> : VisualReportObjectSerializer<T> where T : FieldBase
        {
            public FieldSerializerBase()
            {
                // Each registration pairs a key with a write lambda and a read lambda. The third
                // write argument is the key's default. Readers assign backing fields directly, so
                // loading skips the property setters: no OnLayoutChanged and no negative-size
                // check from Width or Height.
                RegisterProp("Left", (w, f) => w.WriteDouble("Left", f._left, 0), (r, f) => f._left = r.ReadDouble());
                RegisterProp("Top", (w, f) => w.WriteDouble("Top", f._top, 0), (r, f) => f._top = r.ReadDouble());
                RegisterProp("Width", (w, f) => w.WriteDouble("Width", f._width, 0), (r, f) => f._width = r.ReadDouble());
                RegisterProp("Height", (w, f) => w.WriteDouble("Height", f._height, 0), (r, f) => f._height = r.ReadDouble());
                // Section and SubSection are written through the internal fields, since Section
                // has no public setter.
                RegisterProp("Section", (w, f) => w.WriteEnum("Section", f.sectionValue, SectionTypeEnum.Detail), (r, f) => f.sectionValue = r.ReadEnum<SectionTypeEnum>());
                RegisterProp("SubSection", (w, f) => w.WriteInt("SubSection", f.subSectionIndexValue, 0), (r, f) => f.subSectionIndexValue = r.ReadInt());
                RegisterProp("Visible", (w, f) => w.WriteBool("Visible", f._visible, true), (r, f) => f._visible = r.ReadBool());
                RegisterProp("AutoHeight", (w, f) => w.WriteEnum("AutoHeight", f._autoHeight, AutoSizeBehavior.None), (r, f) => f._autoHeight = r.ReadEnum<AutoSizeBehavior>());
                RegisterProp("AutoWidth", (w, f) => w.WriteEnum("AutoWidth", f._autoWidth, AutoSizeBehavior.None), (r, f) => f._autoWidth = r.ReadEnum<AutoSizeBehavior>());
                RegisterProp("Anchor", (w, f) => w.WriteEnum("Anchor", f._anchor, AnchorEnum.Top), (r, f) => f._anchor = r.ReadEnum<AnchorEnum>());
                RegisterProp("SplitHorzBehavior", (w, f) => w.WriteEnum("SplitHorzBehavior", f._splitHorzBehavior, SplitBehavior.SplitIfNeeded), (r, f) => f._splitHorzBehavior = r.ReadEnum<SplitBehavior>());
                RegisterProp("SplitVertBehavior", (w, f) => w.WriteEnum("SplitVertBehavior", f._splitVertBehavior, SplitBehavior.SplitIfNeeded), (r, f) => f._splitVertBehavior = r.ReadEnum<SplitBehavior>());
                RegisterProp("MarginLeft", (w, f) => w.WriteDouble("MarginLeft", f._marginLeft, 0), (r, f) => f._marginLeft = r.ReadDouble());
                RegisterProp("MarginTop", (w, f) => w.WriteDouble("MarginTop", f._marginTop, 0), (r, f) => f._marginTop = r.ReadDouble());
                RegisterProp("MarginRight", (w, f) => w.WriteDouble("MarginRight", f._marginRight, 0), (r, f) => f._marginRight = r.ReadDouble());
                RegisterProp("MarginBottom", (w, f) => w.WriteDouble("MarginBottom", f._marginBottom, 0), (r, f) => f._marginBottom = r.ReadDouble());
                RegisterProp("ZOrder", (w, f) => w.WriteInt("ZOrder", f._zOrder, 0), (r, f) => f._zOrder = r.ReadInt());
            }
        }

        /// <summary>
        /// The style of a field's render object: background, border, margins and direction. Equal keys share one
        /// style.
        /// </summary>
        internal class FieldBaseStyle : StyleApplier
        {
            /// <summary>
            /// The fields are public so SetCoreProperties can fill them one by one before Apply or
            /// Equals runs.
            /// </summary>
            public C1Brush Background;
            public Border Border;
            public double MarginLeft;
            public double MarginTop;
            public double MarginRight;
            public double MarginBottom;
            public bool ActualRightToLeft;

            public override void Apply(C1.WPF.Document.Style style)
            {
                // The style gets copies, so later changes of the field do not reach it.
                if (Border != null)
                {
                    style.Borders = (Border)Border.Clone();
                }
                // A solid brush becomes a plain BackColor. Any other brush is cloned into Brush. A
                // null Background leaves both untouched on the style.
                C1SolidBrush solid = Background as C1SolidBrush;
                if (solid != null)
                {
                    style.BackColor = solid.Color;
                }
                else if (Background != null)
                {
                    style.Brush = Background.Clone();
                }
                // Margins become the style's padding, so content sits inside them; MarginLeft 10
                // and MarginTop 5 give a Thickness with left 10 and top 5.
                style.Padding = new Thickness(MarginLeft, MarginTop, MarginRight, MarginBottom);
                style.RightToLeft = ActualRightToLeft;
            }

            public override bool Equals(object obj)
            {
                FieldBaseStyle other = obj as FieldBaseStyle;
                // The exact-type check keeps a derived key from equalling a base key whose shared
                // members match. Border and Background are compared with VisualPrimitive.Compare,
                // not by reference.
                return other != null && other.GetType() == GetType()
                    && VisualPrimitive.Compare(Border, other.Border)
                    && VisualPrimitive.Compare(Background, other.Background)
                    && MarginLeft == other.MarginLeft && MarginTop == other.MarginTop
                    && MarginRight == other.MarginRight && MarginBottom == other.MarginBottom
                    && ActualRightToLeft == other.ActualRightToLeft;
            }

            public override int GetHashCode()
            {
                // Parts are combined with XOR, and a null Border or Background adds 0. Swapped
                // margins, such as left 10 and top 20 against left 20 and top 10, hash alike;
                // Equals still tells them apart.
                return (Border == null ? 0 : Border.GetHashCodeInt()) ^ (Background == null ? 0 : Background.GetHashCodeInt())
                    ^ MarginLeft.GetHashCode() ^ MarginTop.GetHashCode() ^ MarginRight.GetHashCode() ^ MarginBottom.GetHashCode()
                    ^ (ActualRightToLeft ? 1 : 0);
            }
        }
    }
}
