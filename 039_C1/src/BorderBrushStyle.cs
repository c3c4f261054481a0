/*
 * Pairs a border with a brush as a key that identifies a style; equality and hashing combine both
 * parts, and Apply writes them onto a Style.
 */
using C1.WPF.Document;

// Internal class for storing the formating information that identifies a Style.
internal class BorderBrushStyle : StyleApplier
{
  public Border Border;
  public C1Brush Brush;

  public override int GetHashCode()
  {
    return (Border.GetHashCodeInt() & Brush.GetHashCodeInt());
  }

  public override bool Equals(object obj)
  {
    BorderBrushStyle other = (obj as BorderBrushStyle);
    // A null argument, or an object that is not a BorderBrushStyle, compares unequal.
    if (other == null)
      return (false);


    return (VisualPrimitive.Compare(Border, other.Border) && VisualPrimitive.Compare(Brush, other.Brush));
  }

  public override void Apply(Style style)
  {
    Border = (Border)Border.Clone();
    Brush = (C1Brush)Brush.Clone();

    style.Borders = (Border);
    // A solid brush is stored only as its Color in BackColor; any other brush type is assigned
    // whole to Brush.
    var solidBrush = (Brush as C1SolidBrush);
    if (solidBrush != null)
      style.BackColor = (solidBrush.Color);
    else
      style.Brush = (Brush);
  }
}
