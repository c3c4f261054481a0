/// <summary>
/// The ids of the workbook records the record classes write (RecordWriter.BeginRecord) and read
/// (RecordReader.Kind). Where the file format has a record of its own the id is its number: FONT,
/// IMDATA, the shared string table (SST), HEADER, FOOTER, the four margins, SETUP and HEADERFOOTER;
/// the page settings kept as single values use ids of their own.
/// </summary>
internal enum RecordKind : ushort
{
    HEADER = 0x0014,
    FOOTER = 0x0015,
    LEFTMARGIN = 0x0026,
    RIGHTMARGIN = 0x0027,
    TOPMARGIN = 0x0028,
    BOTTOMMARGIN = 0x0029,
    PrintOptions = 0x002B,
    FONT = 0x0031,
    IMDATA = 0x007F,
    SETUP = 0x00A1,
    SST = 0x00FC,
    BlackAndWhite = 0x1001,
    DraftQuality = 0x1002,
    DifferentOddEven = 0x1003,
    DifferentFirstPage = 0x1004,
    HEADERFOOTER = 0x089C
}
