/// <summary>
/// Why the latest measure or draw of a barcode failed (TextStyle.ErrorCode).
/// </summary>
internal enum BarcodeErrorCode
{
  None,
  InvalidChar
}
