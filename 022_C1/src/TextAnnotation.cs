/*
 * Writes a note annotation of PDF subtype Text as a single dictionary object holding its
 * rectangle, optional contents, color and dates. Unlike MarkupAnnotation, it writes no popup,
 * appearance or page reference array.
 */
using System;
using System.Drawing;

internal class TextAnnotation : Annotation
{
  internal AnnotationStyle Style;
  internal System.DateTime CreatedDate;
  internal System.DateTime ModifiedDate;
  internal System.Drawing.Color Color;
  internal string Text;
  internal AnnotationData Data;

  internal TextAnnotation(System.String text, AnnotationStyle style, AnnotationData data, PdfPage page, System.Drawing.RectangleF bounds)
    : base(page, bounds)
  {
    this.CreatedDate = this.ModifiedDate = System.DateTime.Now;
    // The default color is opaque yellow (red 255, green 255, blue 0).
    this.Color = System.Drawing.Color.FromArgb(byte.MaxValue, byte.MaxValue, byte.MaxValue, 0);
    this.Text = text;
    this.Style = style;
    this.Data = data;
  }

  /// <summary>
  /// The body is empty, so AnnotationList.UpdateIndices writes nothing for this type.
  /// </summary>
  internal override void WriteBody(PdfWriter writer)
  {
  }

  internal void WriteTextAnnotation(PdfWriter writer)
  {
    // The object number is kept so other objects can refer to this annotation.
    this.ObjectNumber = writer.BeginObject("Comment annotation");
    writer.BeginDictionary();
    writer.WriteEntry("Type", "/Annot");
    writer.WriteEntry("Subtype", "/Text");
    writer.Write("/Rect [{0} {1} {2} {3}]\r\n", writer.FormatNumber(this.Bounds.Left), writer.FormatNumber(this.Bounds.Top), writer.FormatNumber(this.Bounds.Right), writer.FormatNumber(this.Bounds.Bottom));
    if (!string.IsNullOrEmpty(this.Text))
      writer.WriteEntry("Contents", this.Text, true);
    writer.WriteEntry("C", string.Format("[{0}]", writer.FormatColor(this.Color)));
    // PDF date format, written as MarkupAnnotation writes it.
    writer.WriteEntry("CreationDate", "D:" + this.CreatedDate.ToString("yyyyMMddHHmmsszzz").Replace(':', '\'') + "'", true);
    writer.WriteEntry("M", "D:" + this.ModifiedDate.ToString("yyyyMMddHHmmsszzz").Replace(':', '\'') + "'", true);
    writer.EndDictionary();
    writer.EndObject();
  }
}
