using C1.WPF.Document;
using System.Collections.Generic;

// Helper class that manages the creation of Style objects.
internal class StyleCache
{
  private Style current;

  private StyleCollection styles;

  // A dictionary is used to temporarily store the styles to avoid searching the global style collection.
  private Dictionary<StyleApplier, Style> cache = new Dictionary<StyleApplier, Style>();

  public StyleCache(StyleCollection owner)
  {
    styles = (owner);
  }

  // Set the internal style objects to a null reference.
  public void Reset()
  {
    current = (null);
    chartStyles = null;
    subSectionStyle = null;
  }

  // Determines if there is an existing Style object created by the parameter style
  // applier. Stores the result in a private member variable or creates a new Style object
  // based on the parameter applier.
  public void Resolve(StyleApplier applier)
  {
    // Lookup depends on the applier's Equals and GetHashCode. Two appliers that compare equal
    // share one Style object.
    if (!cache.TryGetValue(applier, out current))
    {
      // Owner is assigned before Apply, so the new style belongs to the owning collection while
      // its attributes are set.
      current = new Style() { Owner = styles };
      applier.Apply(current);
      // The applier becomes the key after Apply has run, so any field changes Apply makes are part
      // of the stored key.
      cache.Add(applier, current);
    }
  }

  // Retrieve the current style object.
  public Style CurrentStyle { get { return (current); } }

  private Style chartStyles;
  private Style subSectionStyle;

  // The style shared by the chart elements, created by RegisterChartStyles.
  public Style ChartStyles { get { return chartStyles; } }

  // Resolves the chart elements' style and keeps it as ChartStyles.
  public void RegisterChartStyles(StyleApplier applier)
  {
    Resolve(applier);
    chartStyles = current;
  }

  // The style of a subsection's area, created by SetSubSectionStyle.
  public Style SubSectionStyle { get { return subSectionStyle; } }

  // Resolves a subsection's area style and keeps it as SubSectionStyle.
  public void SetSubSectionStyle(StyleApplier applier)
  {
    Resolve(applier);
    subSectionStyle = current;
  }
}
