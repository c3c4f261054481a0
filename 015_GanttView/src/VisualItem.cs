using System.Windows.Media;

/// <summary>
/// A value shown in a combo box as a picture (line styles, bar shapes, patterns).
/// </summary>
internal class VisualItem
{
    public object Value { get; set; }
    public Brush Visual { get; set; }
}
