// Stand-in for the PDF engine's named destination (outside code).

/// <summary>An annotation that is found by its name (NamedAnnotationList).</summary>
internal abstract class NamedItem : Annotation
{
    protected NamedItem(string name, PdfPage page, System.Drawing.RectangleF bounds) : base(page, bounds)
    {
        Name = name;
    }

    internal string Name { get; private set; }
}
