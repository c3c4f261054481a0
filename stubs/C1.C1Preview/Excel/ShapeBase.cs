// Stand-in for the workbook engine's drawing shape base (outside code): a shape on a worksheet with
// its bounds and the option records (id/value pairs) it is saved as.
using System.Collections;
using System.Drawing;
using C1.C1Excel;

/// <summary>
/// A shape on a worksheet. Derived shapes take the option records they know from ReadOptions and add
/// theirs in WriteOptions; this base keeps the shape's place (Bounds) and its sheet.
/// </summary>
internal abstract class ShapeBase
{
    private static int _nextIndex;

    protected ShapeBase(Worksheet sheet)
    {
        Sheet = sheet;
        Index = ++_nextIndex;
    }

    /// <summary>The id of the shape, unique in the process.</summary>
    internal int Index { get; private set; }

    /// <summary>The sheet the shape is on.</summary>
    internal Worksheet Sheet { get; set; }

    /// <summary>The collection that holds the shape, if any.</summary>
    internal object Owner { get; set; }

    /// <summary>The workbook of the shape's sheet.</summary>
    internal ColorPalette Palette
    {
        get { return Sheet != null ? Sheet.Workbook : null; }
    }

    /// <summary>The shape's name; header and footer pictures are named after their slot ("LH", "CF", ...).</summary>
    internal string Caption { get; set; } = string.Empty;

    /// <summary>Position and size on the sheet, in twips.</summary>
    internal Rectangle Bounds { get; set; }

    public virtual bool IsVisible
    {
        get { return true; }
    }

    internal abstract ShapeType Kind { get; }

    internal virtual AnchorType Anchor
    {
        get { return AnchorType.Shape; }
    }

    internal virtual bool IsGroup
    {
        get { return false; }
    }

    /// <summary>Takes the records this class knows (none) and returns the rest.</summary>
    protected internal virtual IDictionary ReadOptions(IDictionary data)
    {
        return data;
    }

    protected internal virtual void WriteOptions(IDictionary data)
    {
    }

    /// <summary>A copy of the shape with a new id.</summary>
    internal ShapeBase Duplicate()
    {
        ShapeBase copy = (ShapeBase)MemberwiseClone();
        copy.Index = ++_nextIndex;
        copy.Owner = null;
        return copy;
    }
}
