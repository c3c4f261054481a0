using System.ComponentModel;

/// <summary>
/// Base of the per-symbology styles a renderer creates (CharWidthStyle, HeightStyle, ...).
/// </summary>
[TypeConverter (typeof (ExpandableObjectConverter))]
internal class BarcodeSettings
{
  public BarcodeSettings ()
  {
  }
}
