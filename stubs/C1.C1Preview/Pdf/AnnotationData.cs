// Stand-in for the PDF engine's markup annotation data (outside code): what a markup annotation
// shows (subtype, colours, opacity, line width, text) and how its appearance is drawn.
using System.Drawing;

/// <summary>
/// The content of a markup annotation. WriteBody writes the annotation that holds this data.
/// </summary>
internal abstract class AnnotationData
{
    protected AnnotationData()
    {
        Color = Color.Red;
        Opacity = 100f;
        FillOpacity = 100f;
        LineWidth = 1;
        Subject = string.Empty;
    }

    /// <summary>The PDF subtype, such as "Square" or "Circle".</summary>
    internal abstract string SubtypeName { get; }

    internal string Subject { get; set; }

    internal string Contents { get; set; }

    internal Color Color { get; set; }

    /// <summary>Opacity in percent.</summary>
    internal float Opacity { get; set; }

    internal float FillOpacity { get; set; }

    internal float LineWidth { get; set; }

    /// <summary>Whether the popup is open.</summary>
    internal bool IsOpen { get; set; }

    /// <summary>Writes the markup annotation of the writer that holds this data.</summary>
    internal virtual void WriteBody(PdfWriter writer)
    {
        foreach (MarkupAnnotation annotation in writer.Annotations)
        {
            if (annotation.Data == this)
            {
                annotation.WriteMarkupAnnotation(writer);
                return;
            }
        }
    }

    /// <summary>Draws the appearance stream into the context's output.</summary>
    internal abstract void DrawAppearance(RenderContext context, MarkupAnnotation annotation);
}

/// <summary>A rectangle annotation; it has an interior colour.</summary>
internal class SquareAnnotationData : AnnotationData
{
    internal Color FillColor { get; set; }

    internal override string SubtypeName
    {
        get { return "Square"; }
    }

    internal override void DrawAppearance(RenderContext context, MarkupAnnotation annotation)
    {
        RectangleF bounds = annotation.Bounds;
        context.Write(context.FormatColorOperator(Color, true));
        context.Write("{0} w\r\n", context.FormatNumber(LineWidth));
        if (FillColor.A != 0)
            context.Write(context.FormatColorOperator(FillColor, false));
        context.Write("{0} {1} {2} {3} re\r\n", context.FormatNumber(bounds.Left), context.FormatNumber(bounds.Top), context.FormatNumber(bounds.Width), context.FormatNumber(bounds.Height));
        context.Write(FillColor.A != 0 ? "B\r\n" : "S\r\n");
    }
}

/// <summary>A text box annotation: its text is drawn in the box.</summary>
internal class FreeTextAnnotationData : SquareAnnotationData
{
    internal Font Font { get; set; }

    internal Color TextColor { get; set; }

    internal StringAlignment Alignment { get; set; }

    internal override string SubtypeName
    {
        get { return "FreeText"; }
    }

    internal override void DrawAppearance(RenderContext context, MarkupAnnotation annotation)
    {
        base.DrawAppearance(context, annotation);
        context.Write("BT\r\n");
        context.Write(context.FormatColorOperator(TextColor, false));
        annotation.DrawText(context, annotation.Bounds, Contents ?? string.Empty, true);
        context.Write("ET\r\n");
    }
}

/// <summary>A line annotation between two points.</summary>
internal class LineAnnotationData : AnnotationData
{
    internal PointF StartPoint { get; set; }

    internal PointF EndPoint { get; set; }

    internal override string SubtypeName
    {
        get { return "Line"; }
    }

    internal override void DrawAppearance(RenderContext context, MarkupAnnotation annotation)
    {
        context.Write(context.FormatColorOperator(Color, true));
        context.Write("{0} w\r\n", context.FormatNumber(LineWidth));
        context.Write("{0} {1} m {2} {3} l S\r\n", context.FormatNumber(StartPoint.X), context.FormatNumber(StartPoint.Y), context.FormatNumber(EndPoint.X), context.FormatNumber(EndPoint.Y));
    }
}

/// <summary>
/// An annotation drawn as a shape (CircleShape): Color is its line colour, FillColor its fill colour,
/// LineWidth its line width and Opacity its opacity; ElementName is its subtype.
/// </summary>
internal abstract class PdfShape : SquareAnnotationData
{
    internal abstract string ElementName { get; }

    internal abstract string ElementLabel { get; }

    internal override string SubtypeName
    {
        get { return ElementName; }
    }

    internal abstract void WriteElement(PdfWriter writer, MarkupAnnotation annotation);

    internal override void DrawAppearance(RenderContext context, MarkupAnnotation annotation)
    {
        WriteElement(context, annotation);
    }
}
