/// <summary>
/// The underline of a workbook font; the values are the byte FontSpec writes into the FONT record and reads back.
/// </summary>
internal enum UnderlineKind : byte
{
    None = 0x00,
    Single = 0x01,
    Double = 0x02,
    SingleAccounting = 0x04,
    DoubleAccounting = 0x08
}
