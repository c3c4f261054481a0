using C1.Font.OpenType;

class LocalSubrsProvider : CffTableBase
{
    private int charStringType;
    private CachedSubrIndex subrs;
    public LocalSubrsProvider(long a, int b, int c)
        :base(a, b)
    {
        this.charStringType = c;
    }

    public byte[] GetLocalSubr(FontReader a, ushort b)
    {
        if (this.subrs == null)
        {
            // The Subrs operand is relative to this dict's Offset. The index is built and read
            // only on the first call, then reused.
            this.subrs = new CachedSubrIndex(this.Offset + this.GetOperatorValue(OperatorType.Subrs), this.charStringType);
            a.ReadTable(this.subrs);
        }
        return this.subrs.GetCharString(a, b);
    }
}
