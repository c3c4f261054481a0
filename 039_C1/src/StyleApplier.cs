using C1.WPF.Document;
using C1.WPF.Document.Util;

// Internal class for storing the formating information that identifies a Style.
internal abstract class StyleApplier
{
  // Style creation method. Assigns the attributes that constitute the object identity
  // to the Style object passed as parameter.
  public abstract void Apply(Style style);

  // Static method. Assign font information to a Style object.
  protected static void ApplyFont(Font font, Style style, byte[] fontData)
  {
    style.FontData = (fontData);
    style.FontName = (font.Name);
    // Only italic versus normal and bold versus normal carry over. Any other font style or weight
    // collapses to these two values.
    style.FontStyle = (font.Italic ? C1FontStyle.Italic : C1FontStyle.Normal);
    style.FontWeight = (font.Bold ? C1FontWeight.Bold : C1FontWeight.Normal);

    // Start from no decoration flags and OR in each one, so strikeout and underline can both be
    // set.
    C1.WPF.Document.C1TextDecoration decoration = default(C1TextDecoration);
    if (font.Strikeout)
      decoration |= C1TextDecoration.Strikeout;
    if (font.Underline)
      decoration |= C1TextDecoration.Underline;

    style.TextDecoration = (decoration);
    style.FontSize = (font.Size);
  }
}
