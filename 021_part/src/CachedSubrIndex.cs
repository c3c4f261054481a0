/// <summary>
/// Reads subroutine charstrings from an index on demand and caches each one after its first read.
/// InitializeSubrs must run before any lookup, because it sizes the cache and picks the bias that
/// is added to every requested index.
/// </summary>
class CachedSubrIndex : CffIndexBase
{
    private int charStringType;
    private ushort bias;
    private byte[][] cache;
    public CachedSubrIndex(long offset, int charStringType)
        : base(offset)
    {
        this.charStringType = charStringType;
    }

    public byte[] GetCharString(FontReader reader, ushort index)
    {
        index += this.bias;
        // An index past the end, or an empty index whose cache was never created, yields an empty
        // array instead of throwing.
        if (this.cache == null || index >= this.cache.Length)
            return new byte[0];
        if (this.cache[index] == null)
            this.cache[index] = this.ReadCharString(reader, index);
        return this.cache[index];
    }

    private byte[] ReadCharString(FontReader reader, ushort index)
    {
        reader.Position = this.Offset + this.ItemOffsets[index];
        return reader.ReadBytes(this.GetItemLength(index));
    }

    public override void InitializeSubrs(FontReader reader)
    {
        base.InitializeSubrs(reader);
        if (this.Count == 0)
            return;
        this.cache = new byte[this.Count][];
        if (this.charStringType == 1)
        {
            this.bias = 0;
        }
        else
        {
            // Type 2 charstrings use a bias chosen by subroutine count, so for example 1500 subrs
            // gives a bias of 1131.
            if (this.Count < 1240)
                this.bias = 107;
            else if (this.Count < 33900)
                this.bias = 1131;
            else
                this.bias = 32768;
        }
    }
}
