using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// A field that shows a barcode of its value.
    /// </summary>
    public class BarCodeField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new BarCodeField();
        }

        /// <summary>
        /// The style of a barcode: the core style with the barcode's alignment, font and colour.
        /// </summary>
        internal class BarCodeState : FieldBaseStyle
        {
            public PictureAlignEnum pictureAlign;
            public C1.WPF.Document.Util.Font font;
            public Color foreColor;

            public override void Apply(C1.WPF.Document.Style style)
            {
                base.Apply(style);
                style.ImageAlign = ReportConverter.CreateImageAlign(PictureScaleEnum.Clip, pictureAlign);
                style.ForeColor = foreColor;
                ApplyFont(font, style, null);
            }

            public override bool Equals(object obj)
            {
                BarCodeState other = obj as BarCodeState;
                return other != null && base.Equals(obj) && pictureAlign == other.pictureAlign && foreColor == other.foreColor && Equals(font, other.font);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode() ^ (int)pictureAlign ^ C1Colors.ToArgb(foreColor) ^ (font == null ? 0 : font.GetHashCode());
            }
        }
    }

    /// <summary>
    /// A field that shows a picture.
    /// </summary>
    public class ImageField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new ImageField();
        }

        /// <summary>
        /// The style of a picture: the core style with the picture's alignment and scaling.
        /// </summary>
        internal class ImageFieldState : FieldBaseStyle
        {
            public PictureAlignEnum pictureAlign;
            public PictureScaleEnum pictureScale;

            public override void Apply(C1.WPF.Document.Style style)
            {
                base.Apply(style);
                style.ImageAlign = ReportConverter.CreateImageAlign(pictureScale, pictureAlign);
            }

            public override bool Equals(object obj)
            {
                ImageFieldState other = obj as ImageFieldState;
                return other != null && base.Equals(obj) && pictureAlign == other.pictureAlign && pictureScale == other.pictureScale;
            }

            public override int GetHashCode()
            {
                return base.GetHashCode() ^ (int)pictureAlign ^ ((int)pictureScale << 8);
            }
        }
    }

    /// <summary>
    /// A field that shows rich text.
    /// </summary>
    public class RtfField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new RtfField();
        }

        /// <summary>
        /// Gets the rich text of a plain text in a font, colour and alignment (RTF text is returned as it is).
        /// </summary>
        internal static string ToRtf(string text, C1.WPF.Document.Util.Font font, Color color, FieldAlignEnum align)
        {
            text = text ?? string.Empty;
            if (text.StartsWith("{\\rtf", StringComparison.Ordinal))
            {
                return text;
            }
            string alignment;
            switch (align)
            {
                case FieldAlignEnum.CenterTop:
                case FieldAlignEnum.CenterMiddle:
                case FieldAlignEnum.CenterBottom:
                    alignment = "\\qc";
                    break;
                case FieldAlignEnum.RightTop:
                case FieldAlignEnum.RightMiddle:
                case FieldAlignEnum.RightBottom:
                    alignment = "\\qr";
                    break;
                case FieldAlignEnum.JustTop:
                case FieldAlignEnum.JustMiddle:
                case FieldAlignEnum.JustBottom:
                    alignment = "\\qj";
                    break;
                default:
                    alignment = "\\ql";
                    break;
            }
            StringBuilder sb = new StringBuilder();
            sb.Append("{\\rtf1\\ansi{\\fonttbl{\\f0 ").Append(font.Name).Append(";}}");
            sb.AppendFormat(CultureInfo.InvariantCulture, "{{\\colortbl;\\red{0}\\green{1}\\blue{2};}}", color.R, color.G, color.B);
            sb.AppendFormat(CultureInfo.InvariantCulture, "\\f0\\fs{0}\\cf1{1}", (int)Math.Round(font.Size * 2), alignment);
            if (font.Bold) sb.Append("\\b");
            if (font.Italic) sb.Append("\\i");
            if (font.Underline) sb.Append("\\ul");
            sb.Append(' ');
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\\\"); break;
                    case '{': sb.Append("\\{"); break;
                    case '}': sb.Append("\\}"); break;
                    case '\n': sb.Append("\\par "); break;
                    case '\r': break;
                    default:
                        if (c > 127)
                        {
                            sb.Append("\\u").Append(((int)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append("\\par}");
            return sb.ToString();
        }

        /// <summary>
        /// Gets the height (twips) a text needs within <paramref name="width"/> twips, as rich text.
        /// </summary>
        internal static double GetRequiredHeight(string text, double width, GraphicsHolder graphics, bool isRtf, C1.WPF.Document.Util.Font font, Color color, FieldAlignEnum align)
        {
            using (C1RichText rt = new C1RichText())
            {
                rt.SetRtf(isRtf ? ToRtf(text, font, color, align) : text);
                C1RichText.MeasureInfo info = rt.DrawOrMeasure(graphics.Graphics, graphics.Graphics, new Rect(0, 0, width, double.MaxValue), 0, -1, true);
                return info.BoundsRectTw.Height;
            }
        }
    }

    /// <summary>A field that shows another report.</summary>
    public class SubreportField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new SubreportField();
        }
    }

    /// <summary>A field that shows paragraphs of text.</summary>
    public class ParagraphField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new ParagraphField();
        }
    }

    /// <summary>A field that shows a shape.</summary>
    public class ShapeField : Field
    {
        protected internal override ReportObject CreateSame()
        {
            return new ShapeField();
        }
    }

    /// <summary>A field of a data source whose value is an expression over the other fields.</summary>
    public class CalculatedField
    {
    }

    /// <summary>A run of text of a paragraph field.</summary>
    public class ParagraphText
    {
    }

    /// <summary>A sort order of a data source: an expression and a direction.</summary>
    public class SortDefinition
    {
    }
}
