/// <summary>
/// The ids of the workbook records the record classes write (RecordWriter.BeginRecord) and read
/// (RecordReader.Kind). Where the file format has a record of its own the id is its number: FONT,
/// IMDATA, the shared string table (lji), HEADER (lko), FOOTER (lkp), the four margins (lkt, lku, lkv,
/// lkw), SETUP (lky) and HEADERFOOTER (lkx); the page settings kept as single values use ids of
/// their own.
/// </summary>
internal enum RecordKind : ushort
{
    lko = 0x0014,
    lkp = 0x0015,
    lkt = 0x0026,
    lku = 0x0027,
    lkv = 0x0028,
    lkw = 0x0029,
    lks = 0x002B,
    FONT = 0x0031,
    IMDATA = 0x007F,
    lky = 0x00A1,
    lji = 0x00FC,
    lkq = 0x1001,
    lkr = 0x1002,
    lkl = 0x1003,
    lkm = 0x1004,
    lkx = 0x089C
}
