/// <summary>
/// Why the latest measure or draw of a barcode failed (TextStyle.Stage).
/// </summary>
internal enum BarcodeErrorCode
{
  None,
  InvalidChar
}
