/// <summary>
/// BIFF8 record identifiers (the opcode written in each record header).
/// </summary>
internal enum RecordType : ushort
{
    /// <summary>Continues the data of the previous record.</summary>
    XLCONTINUE = 0x003C,
    /// <summary>Frozen or split pane position.</summary>
    XLPANE = 0x0041,
    /// <summary>Shared string table.</summary>
    SST = 0x00FC,
    /// <summary>Conditional formatting header: the ranges and the number of rules that follow.</summary>
    CFHEADER = 0x01B0,
    /// <summary>One conditional formatting rule.</summary>
    CF = 0x01B1,
    /// <summary>Beginning of a workbook globals or sheet substream.</summary>
    XLBOF = 0x0809,
}

/// <summary>
/// Substream kind written in the BOF record.
/// </summary>
internal enum WorkbookKind : short
{
    /// <summary>Workbook globals.</summary>
    Globals = 0x0005,
    /// <summary>Worksheet.</summary>
    Worksheet = 0x0010,
}
