/// <summary>
/// The family of a workbook font; the value is the FONT record's family byte.
/// </summary>
internal enum FontFamilyKind : byte
{
    None = 0,
    Roman = 1,
    Swiss = 2,
    Modern = 3,
    Script = 4,
    Decorative = 5
}
