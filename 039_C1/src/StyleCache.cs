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

  // Set the internal style object to a null reference.
  public void Reset()
  {
    current = (null);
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
}
