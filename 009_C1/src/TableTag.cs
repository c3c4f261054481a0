/// <summary>
/// Font table tags, valued by the four tag bytes read big-endian, so sorting by value gives the
/// order of a table directory.
/// </summary>
internal enum TableTag
{
    LTSH = 0x4C545348,
    MERG = 0x4D455247,
    VORG = 0x564F5247,
    cvt = 0x63767420,
    head = 0x68656164,
    hhea = 0x68686561,
    hmtx = 0x686D7478,
    maxp = 0x6D617870,
    name = 0x6E616D65,
    vmtx = 0x766D7478,
}
