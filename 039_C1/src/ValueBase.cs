using C1.WPF.Document;
using C1.WPF.Document.Util;

// Base class that holds a single position value.
internal class ValueBase
{
  // Position value.
  public double Value;

  // Constructor.
  protected ValueBase()
  {
  }
}
