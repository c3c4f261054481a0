namespace C1.C1Excel
{
    /// <summary>
    /// Whether a row or column of a cell reference is relative ("A1") or absolute ("$A$1").
    /// </summary>
    internal enum XLReferenceType
    {
        Relative,
        Absolute
    }
}
