/*
 * Writes markup annotations, whose subtype comes from their AnnotationData, as a run of
 * consecutive PDF objects: the annotation dictionary; then an array of the page's annotation
 * references if this is the first of its page to be written; then a popup, a form XObject
 * appearance and, when the line width is above 1, a border-style object. The dictionary refers to
 * the later objects by fixed offsets from its own object number, so their write order must not
 * change. The appearance is captured by redirecting a RenderContext's output while the data draws
 * itself, and it is optionally deflate-compressed. DrawText and WriteGlyph emit text line by line
 * and glyph by glyph as PDF text operators.
 */
using C1.Util;
using C1.Zip;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

internal class MarkupAnnotation : Annotation
{
  internal System.DateTime CreatedDate;
  internal System.DateTime ModifiedDate;
  internal AnnotationData Data;
  internal FormField Field;
  /// <summary>
  /// This is set when a page's reference array has included this annotation, so only one array is
  /// written per page.
  /// </summary>
  internal bool IsReferenced;

  internal MarkupAnnotation(AnnotationData data, PdfPage page, System.Drawing.RectangleF bounds)
    : base(page, bounds)
  {
    // Both dates start as the same local time.
    this.CreatedDate = this.ModifiedDate = System.DateTime.Now;
    this.Data = data;
  }

  internal override void WriteBody(PdfWriter writer)
  {
    // An annotation without data writes no body.
    if (this.Data == null)
      return;
    this.Data.WriteBody(writer);
  }

  internal void WriteMarkupAnnotation(PdfWriter writer)
  {
    // The first annotation of a page written with the flag unset emits the page's reference array
    // as object N+1, which moves its own popup, appearance and border objects up by one.
    bool writeReferences = !this.IsReferenced;
    this.ObjectNumber = writer.BeginObject(string.Format("{0} annotation", this.Data.SubtypeName));
    writer.BeginDictionary();
    // A PDF date string in which the offset colon becomes an apostrophe and a closing apostrophe
    // is added, e.g. "+02:00" ends as "+02'00'".
    writer.WriteEntry("CreationDate", "D:" + this.CreatedDate.ToString("yyyyMMddHHmmsszzz").Replace(':', '\'') + "'", true);
    writer.Write("/Rect [{0} {1} {2} {3}]\r\n", writer.FormatNumber(this.Bounds.Left), writer.FormatNumber(this.Bounds.Top), writer.FormatNumber(this.Bounds.Right), writer.FormatNumber(this.Bounds.Bottom));
    // A new GUID is created on every write, so writing the same annotation twice gives different
    // names.
    writer.WriteEntry("NM", System.Guid.NewGuid().ToString("D"), true);
    writer.WriteEntry("Subtype", string.Format("/{0}", this.Data.SubtypeName));
    // The layout is N annotation, N+1 reference array (only when writeReferences is set), then
    // popup, appearance and border style; the border style is always last.
    if (this.Data.LineWidth > 1)
      writer.WriteEntry("BS", writer.FormatReference(this.ObjectNumber + (writeReferences ? 4 : 3)));
    // Opacity is on a 0–100 scale, e.g. 50 writes CA 0.5; a value of 100 writes nothing.
    if (this.Data.Opacity != 100.0)
      writer.WriteEntry("CA", writer.FormatNumber(this.Data.Opacity / 100f));
    // The interior color is written for square-type data other than free text; free text instead
    // uses its fill color as C.
    if (this.Data is SquareAnnotationData && !(this.Data is FreeTextAnnotationData))
      writer.WriteEntry("IC", string.Format("[{0}]", writer.FormatColor(((SquareAnnotationData) this.Data).FillColor)));
    if (this.Data is FreeTextAnnotationData)
      writer.WriteEntry("C", string.Format("[{0}]", writer.FormatColor(((FreeTextAnnotationData) this.Data).FillColor)));
    else
      writer.WriteEntry("C", string.Format("[{0}]", writer.FormatColor(this.Data.Color)));
    // Annotation flag 4 is the PDF Print flag.
    writer.WriteEntry("F", "4");
    if (!string.IsNullOrEmpty(this.Data.Contents))
      writer.WriteEntry("Contents", this.Data.Contents, true);
    // The L entry needs a RenderContext to convert the line's end points to PDF coordinates, so
    // other writers omit it.
    if (writer is RenderContext && this.Data is LineAnnotationData)
    {
      System.Drawing.PointF startPoint = ((RenderContext) writer).ToPdfPoint(((LineAnnotationData) this.Data).StartPoint);
      System.Drawing.PointF endPoint = ((RenderContext) writer).ToPdfPoint(((LineAnnotationData) this.Data).EndPoint);
      writer.Write("/L [{0} {1} {2} {3}]\r\n", writer.FormatNumber(startPoint.X), writer.FormatNumber(startPoint.Y), writer.FormatNumber(endPoint.X), writer.FormatNumber(endPoint.Y));
    }
    writer.WriteEntry("M", "D:" + this.ModifiedDate.ToString("yyyyMMddHHmmsszzz").Replace(':', '\'') + "'", true);
    // The author entry is the current operating-system user name.
    writer.WriteEntry("T", System.Environment.UserName, true);
    writer.WriteEntry("Subj", this.Data.Subject, true);
    if (this.Data is FreeTextAnnotationData)
    {
      FreeTextAnnotationData freeText = (FreeTextAnnotationData) this.Data;
      System.Drawing.Font font = freeText.Font;
      // Without a font, the default appearance falls back to Helv at 12 points.
      string fontName = font != null ? font.Name : "Helv";
      float fontSize = font != null ? font.Size : 12f;
      writer.WriteEntry("DA", string.Format("{0}/{1} {2} Tf", writer.FormatColorOperator(freeText.TextColor, false), fontName, writer.FormatNumber(fontSize)), true);
      string textAlign;
      switch (freeText.Alignment)
      {
        case StringAlignment.Center:
          textAlign = "center";
          break;
        case StringAlignment.Far:
          textAlign = "right";
          break;
        default:
          textAlign = "left";
          break;
      }
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat("font: {0} {1}pt; ", fontName, fontSize.ToString("F01", CultureInfo.InvariantCulture));
      // The color becomes six hex digits after dropping alpha; for example, ToArgb 0xFF3366CC
      // formats as "FF3366CC" and becomes "3366CC".
      stringBuilder.AppendFormat("text-align:{0}; color:#{1} ", textAlign, freeText.Color.ToArgb().ToString("X8").Substring(2));
      writer.WriteEntry("DS", stringBuilder.ToString(), true);
    }
    if (this.Data is SquareAnnotationData)
      writer.Write("/RD [{0} {0} {0} {0}]\r\n", writer.FormatNumber(0.5001530051231384));
    writer.WriteEntry("Type", "/Annot");
    // Popup is at N+2 after a reference array and at N+1 without one; AP follows one object later.
    writer.WriteEntry("Popup", writer.FormatReference(this.ObjectNumber + (writeReferences ? 2 : 1)));
    writer.WriteEntry("AP", string.Format("<</N {0}>>", writer.FormatReference(this.ObjectNumber + (writeReferences ? 3 : 2))));
    writer.EndDictionary();
    writer.EndObject();
    if (writeReferences)
    {
      // This object's number R is N+1, directly after the annotation just written.
      int objectNumber = writer.BeginObject(string.Format("{0} page annotation references", this.PageIndex));
      List<MarkupAnnotation> pageAnnotations = new List<MarkupAnnotation>();
      foreach (MarkupAnnotation annotation in writer.Annotations)
      {
        // Page identity is compared by reference; every annotation on this page, this one
        // included, is marked so it will not write its own array.
        if ((object) annotation.Page == (object) this.Page)
        {
          pageAnnotations.Add(annotation);
          annotation.IsReferenced = true;
        }
      }
      StringBuilder stringBuilder = new StringBuilder("[");
      for (int index = 0; index < pageAnnotations.Count; ++index)
      {
        // The first pair is R-1 (this annotation) and R+1 (its popup), because the array sits
        // between them; later pairs take the current number and the next one.
        if (index == 0)
          stringBuilder.Append(writer.FormatReference(objectNumber - 1)).Append(' ').Append(writer.FormatReference(objectNumber + 1));
        else
          stringBuilder.Append(' ').Append(writer.FormatReference(objectNumber)).Append(' ').Append(writer.FormatReference(objectNumber + 1));
        // The counter advances by the block size. For example, with R = 11 and width 1 the next
        // annotation is taken to be 14 with its popup at 15. This holds only if the page's
        // annotations are written right after one another in list order.
        objectNumber += pageAnnotations[index].Data.LineWidth > 1 ? 4 : 3;
      }
      stringBuilder.Append("]\r\n");
      writer.Write(stringBuilder.ToString());
      writer.EndObject();
    }
    writer.BeginObject(string.Format("{0} annotation popup", this.Data.SubtypeName));
    writer.BeginDictionary();
    System.Drawing.RectangleF pageBounds = writer.PageBounds;
    float right = pageBounds.Right;
    // The popup is 180 by 120 at the page's right edge; for example, Bounds.Top 500 on a page with
    // bottom 792 gives min(407.75, 672) = 407.75.
    float top = System.Math.Min(this.Bounds.Top - 92.25f, pageBounds.Bottom - 120f);
    System.Drawing.RectangleF popupBounds = new System.Drawing.RectangleF(right, top, 180f, 120f);
    writer.Write("/Rect [{0} {1} {2} {3}]\r\n", writer.FormatNumber(popupBounds.Left), writer.FormatNumber(popupBounds.Top), writer.FormatNumber(popupBounds.Right), writer.FormatNumber(popupBounds.Bottom));
    writer.WriteEntry("Subtype", "/Popup");
    writer.WriteEntry("Parent", writer.FormatReference(this.ObjectNumber));
    // The popup flags are 4 + 8 + 16: Print, NoZoom and NoRotate.
    writer.WriteEntry("F", "28");
    writer.WriteEntry("Open", this.Data.IsOpen ? "true" : "false");
    writer.WriteEntry("Type", "/Annot");
    writer.EndDictionary();
    writer.EndObject();
    // The appearance is written right after the popup, matching the AP offset above.
    this.WriteAppearance(writer, false);
    // The border-style object exists only for widths above 1, which matches the +4 or +3 offset
    // used for BS.
    if (this.Data.LineWidth <= 1)
      return;
    writer.BeginObject(string.Format("{0} annotation thickness", this.Data.SubtypeName));
    writer.BeginDictionary();
    writer.WriteEntry("W", writer.FormatNumber(this.Data.LineWidth));
    writer.EndDictionary();
    writer.EndObject();
  }

  private void WriteAppearance(PdfWriter writer, bool pressed)
  {
    // Drawing the appearance needs a RenderContext; other writers get an empty appearance, as they
    // get no L entry.
    byte[] bytes = this.GetAppearanceBytes(writer, pressed);
    int objectNumber = writer.BeginObject("Form view (acrofield)");
    writer.BeginDictionary();
    writer.WriteEntry("Subtype", "/Form");
    // Length is the size of the bytes as returned, meaning the compressed size when Compress is
    // set.
    writer.WriteEntry("Length", (long) bytes.Length);
    if (writer.Compress)
      writer.WriteEntry("Filter", "/FlateDecode");
    // The matrix shifts the form's bounds-based coordinates by (-Left, -Top).
    writer.WriteEntry("Matrix", string.Format("[1.0 0.0 0.0 1.0 {0} {1}]", writer.FormatNumber(-this.Bounds.Left), writer.FormatNumber(-this.Bounds.Top)));
    StringBuilder stringBuilder = new StringBuilder();
    // The free-text font resource is named F plus the field's index in FontFields and refers to
    // the field's object, so Field must be set here.
    if (this.Data is FreeTextAnnotationData)
      stringBuilder.AppendFormat("/Font<</F{0} {1}>>/ProcSet[/PDF/Text]", writer.FontFields.IndexOf(this.Field), writer.FormatReference(this.Field.ObjectNumber));
    else
      stringBuilder.Append("/ProcSet[/PDF]");
    stringBuilder.Append("/ExtGState<<");
    if (this.Data.Opacity != 100.0)
      stringBuilder.AppendFormat("/R0<</CA {0}/ca {0}/AIS false/Type/ExtGState>>", writer.FormatNumber(this.Data.FillOpacity / 100f));
    int colorSpaceObject;
    // GetResources adds its entries inside the ExtGState dictionary and returns a color-space
    // object number through the out parameter.
    stringBuilder.Append(writer.GraphicsStates.GetResources(out colorSpaceObject)).Append(">>");
    // DevRGBCS refers to the object after the returned one; it is left out in grayscale mode or
    // when no number above 0 came back.
    if (colorSpaceObject > 0 && writer.ColorMode != PdfColorMode.Grayscale)
      stringBuilder.AppendFormat("/ColorSpace<</DevRGBCS {0}>>", writer.FormatReference(colorSpaceObject + 1));
    // The accumulated entries are wrapped into one resource dictionary.
    stringBuilder.Insert(0, "<<").Append(">>");
    writer.WriteEntry("Resources", stringBuilder.ToString());
    writer.WriteEntry("Type", "/XObject");
    writer.WriteEntry("BBox", string.Format("[{0} {1} {2} {3}]", writer.FormatNumber(this.Bounds.Left), writer.FormatNumber(this.Bounds.Top), writer.FormatNumber(this.Bounds.Right), writer.FormatNumber(this.Bounds.Bottom)));
    writer.WriteEntry("FormType", 1L);
    writer.EndDictionary();
    writer.WriteStream(objectNumber, bytes);
    writer.EndObject();
  }

  private byte[] GetAppearanceBytes(PdfWriter writer, bool pressed)
  {
    byte[] defaultBytes = FontSubSet.GetDefaultBytes(writer is RenderContext context ? this.GetAppearanceString(context) : string.Empty);
    if (writer.Compress)
    {
      using (MemoryStream memoryStream = new MemoryStream())
      {
        using (C1ZStreamWriter zipWriter = new C1ZStreamWriter(memoryStream))
        {
          ((Stream) zipWriter).Write(defaultBytes, 0, defaultBytes.Length);
          ((Stream) zipWriter).Close();
          // ToArray runs after the compressor is closed, so the memory stream already holds the
          // complete compressed output.
          return memoryStream.ToArray();
        }
      }
    }
    else
      return defaultBytes;
  }

  private string GetAppearanceString(RenderContext context)
  {
    MemoryStream memoryStream = new MemoryStream();
    StreamWriter output = context.Output;
    // Drawing goes to the context's Output, so a temporary writer over a memory stream captures
    // it.
    context.Output = new StreamWriter(memoryStream);
    try
    {
      this.Data.DrawAppearance(context, this);
      // The flush pushes buffered operators into the memory stream before it is read.
      context.Output.Flush();
      return FontSubSet.GetDefaultString(memoryStream.ToArray());
    }
    finally
    {
      // The original output is restored even if drawing throws.
      context.Output.Dispose();
      context.Output = output;
      memoryStream.Dispose();
    }
  }

  /// <summary>
  /// Draws text inside bounds and returns the index just past the last character written, taken
  /// from the line where it stopped. It returns 0 for empty bounds and int.MaxValue if no line was
  /// marked last or overflowing.
  /// </summary>
  internal int DrawText(RenderContext context, System.Drawing.RectangleF bounds, System.String text, bool setFont)
  {
    if ((double) bounds.Width <= 0.0 || (double) bounds.Height <= 0.0)
      return 0;
    System.Drawing.Font font = this.Field.Font;
    if (setFont)
    {
      if (font == null)
        font = new System.Drawing.Font(this.Field.FontName.Trim('/', ' '), 12f, FontStyle.Regular);
      context.SetFont(font);
      context.Write(context.FontOperator);
    }
    System.Drawing.StringFormat format = new System.Drawing.StringFormat(System.Drawing.StringFormat.GenericDefault);
    format.FormatFlags |= StringFormatFlags.NoClip;
    format.LineAlignment = StringAlignment.Center;
    format.Alignment = !(this.Data is FreeTextAnnotationData freeText) ? StringAlignment.Near : freeText.Alignment;
    // Layout starts at the bottom-left corner of the bounds.
    System.Drawing.PointF point = new System.Drawing.PointF(bounds.X, bounds.Bottom);
    PointF[] ranges = context.GetLineRanges(text, font, bounds, format, 0);
    float lineHeight = context.GetLineHeight(font);
    double baseline;
    if (this.Field != null && this.Field.Ascent > 0)
    {
      int ascent = this.Field.Ascent;
      int capHeight = this.Field.CapHeight;
      int descent = this.Field.Descent;
      // The baseline comes from the field's metrics. For example, lineHeight 14 with cap 700,
      // descent 200 and ascent 900 gives 14 * 900 / 1100 ≈ 11.45; the font size replaces it only
      // when it exceeds 4/3 of that value.
      baseline = (double) (lineHeight * ((float) (capHeight + descent) / (float) (ascent + descent)));
      if ((double) font.Size > 4.0 * baseline / 3.0)
        baseline = (double) font.Size;
    }
    else
      baseline = font != null ? (double) font.Size : 10.0;
    // LineAlignment was set to Center above, so this branch always runs.
    if (format.LineAlignment != StringAlignment.Near)
    {
      float textHeight = (float) ranges.Length * lineHeight;
      float freeSpace = bounds.Height - textHeight;
      // Text is centered only when it fits; for example, height 60 with 2 lines of 14 leaves 32,
      // and Y moves by 16.
      if ((double) freeSpace > 0.0)
      {
        switch (format.LineAlignment)
        {
          case StringAlignment.Center:
            point.Y -= freeSpace / 2f;
            break;
          case StringAlignment.Far:
            point.Y -= freeSpace;
            break;
        }
      }
    }
    float left = point.X;
    float y = point.Y;
    bool started = false;
    int lastIndex = int.MaxValue;
    foreach (System.Drawing.PointF range in ranges)
    {
      // Each later line closes and reopens the text object so its Td moves start from a fresh
      // origin, and the font is set again.
      if (started)
      {
        context.Write("ET\r\n");
        context.Write("BT\r\n");
        if (setFont)
          context.Write(context.FontOperator);
      }
      started = true;
      // A range holds the start in X and the length in Y; a line reaching the text's end is the
      // last one.
      bool isLastLine = (double) range.X + (double) range.Y >= (double) text.Length;
      // A line overflows when the next line would fall below the bottom edge plus the font size
      // (10 without a font).
      bool isOverflow = (double) point.Y - (double) lineHeight < (double) bounds.Y + (font != null ? (double) font.Size : 10.0);
      System.String line = text.Substring((int) range.X, (int) range.Y);
      // The last or overflowing line is trimmed to fit, and the loop ends after it.
      if (isLastLine | isOverflow)
        line = context.TrimLine(line, isLastLine, font, bounds.Width, format);
      float lineWidth = 0.0f;
      SortedList<float, System.String> glyphs = new SortedList<float, System.String>();
      // Each character is measured between brackets and the brackets' own width is subtracted,
      // giving its advance inside a run.
      float bracketWidth = context.MeasureString("[]", font).Width;
      for (int index = 0; index < line.Length; ++index)
      {
        System.String character = line.Substring(index, 1);
        // Keys are the cumulative x offsets of the glyphs, so the sorted keys follow line order.
        glyphs.Add(lineWidth, line.Substring(index, 1));
        lineWidth += context.MeasureString(string.Format("[{0}]", character), font).Width - bracketWidth;
      }
      if (format.Alignment != StringAlignment.Near)
      {
        switch (format.Alignment)
        {
          case StringAlignment.Center:
            point.X += (bounds.Width - lineWidth) / 2f;
            break;
          case StringAlignment.Far:
            point.X += bounds.Width - lineWidth;
            break;
        }
      }
      foreach (float offset in glyphs.Keys)
      {
        System.String glyph = glyphs[offset];
        // Td moves are relative, so each later glyph moves by the previous glyph's advance with y
        // 0; for example, widths 6 and 5 give moves (start) and then (6, 0). lineWidth now holds
        // the previous offset.
        point = (double) offset > 0.0 ? new System.Drawing.PointF(offset - lineWidth, (float) baseline) : point;
        lineWidth = offset;
        this.WriteGlyph(context, glyph, point, font.Size, (float) baseline);
      }
      // The next line is one lineHeight lower and starts again at the left edge.
      y -= lineHeight;
      point.X = left;
      point.Y = y;
      if (isLastLine | isOverflow)
      {
        lastIndex = (int) range.X + (int) range.Y;
        break;
      }
    }
    return lastIndex;
  }

  private void WriteGlyph(PdfWriter writer, System.String glyph, System.Drawing.PointF position, float fontSize, float baseline)
  {
    if (glyph == null || glyph.Length == 0)
      return;
    glyph = RenderContext.EscapeText(glyph);
    // Subtracting the baseline makes later glyphs, whose y equals the baseline, move by 0
    // vertically.
    position.Y -= baseline;
    System.String moveText = string.Format("{0} {1} Td\r\n", writer.FormatNumber(position.X), writer.FormatNumber(position.Y));
    System.String showText = " Tj\r\n";
    writer.Write(moveText);
    byte[] encoded = writer.EncodeText(glyph, false);
    // At most two encoded bytes are written as a hex string, padded with "00"; for example, [0x41]
    // gives "<4100>".
    writer.Write(string.Format("<{0}{1}>", encoded[0].ToString("X2"), encoded.Length > 1 ? encoded[1].ToString("X2") : "00"));
    writer.Write(showText);
  }

  /// <summary>
  /// Builds a box around two points padded by 5.5 on each side; for example, (10,20) and (30,5)
  /// give left 4.5, top -0.5, right 35.5, bottom 25.5.
  /// </summary>
  internal static System.Drawing.RectangleF BoundsFromPoints(System.Drawing.PointF first, System.Drawing.PointF second) => System.Drawing.RectangleF.FromLTRB(System.Math.Min(first.X, second.X) - 5.5f, System.Math.Min(first.Y, second.Y) - 5.5f, System.Math.Max(first.X, second.X) + 5.5f, System.Math.Max(first.Y, second.Y) + 5.5f);
}
