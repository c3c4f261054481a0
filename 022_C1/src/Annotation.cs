/// <summary>
/// Base type for page annotations: it holds the object number, bounds and owning page, and its page
/// index starts at -1 until it is resolved.
/// </summary>
internal abstract class Annotation
{
  internal int ObjectNumber;
  internal System.Drawing.RectangleF Bounds;
  internal PdfPage Page;
  internal int PageIndex;

  internal abstract void WriteBody(PdfWriter writer);

  internal Annotation(PdfPage page, System.Drawing.RectangleF bounds)
  {
    this.Bounds = bounds;
    this.Page = page;
    this.PageIndex = -1;
  }
}
