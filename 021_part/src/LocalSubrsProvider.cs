/*
 * Creates the local subroutine index the first time a subroutine is requested, then passes every
 * lookup to it.
 */
using C1.Font.OpenType;

class LocalSubrsProvider : CffTableBase
{
    private int charStringType;
    private CachedSubrIndex subrs;
    public LocalSubrsProvider(long offset, int length, int charStringType)
        :base(offset, length)
    {
        this.charStringType = charStringType;
    }

    public byte[] GetLocalSubr(FontReader reader, ushort index)
    {
        if (this.subrs == null)
        {
            // The Subrs operator value is an offset relative to this table's own offset, so the
            // two are added.
            this.subrs = new CachedSubrIndex(this.Offset + this.GetOperatorValue(OperatorType.Subrs), this.charStringType);
            reader.ReadTable(this.subrs);
        }
        return this.subrs.GetCharString(reader, index);
    }
}
