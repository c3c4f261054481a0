/// <summary>
/// The barcode symbologies TextStyle.Symbology picks a renderer for.
/// </summary>
internal enum BarcodeSymbology
{
  Composite,
  Code39,
  Code93,
  Codabar,
  Ean13,
  Ean8,
  Interleaved2Of5,
  Standard2Of5,
  UpcA,
  UpcE,
  Gs1128
}
