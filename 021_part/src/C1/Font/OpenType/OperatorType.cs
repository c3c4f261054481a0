namespace C1.Font.OpenType
{
    /// <summary>
    /// CFF DICT operators, valued by their operator byte; escaped two-byte operators (12 x) are 1200 + x.
    /// </summary>
    internal enum OperatorType
    {
        /// <summary>Private DICT: offset of the local subroutines INDEX, relative to the Private DICT.</summary>
        Subrs = 19,
    }
}
