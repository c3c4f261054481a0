class CachedSubrIndex : CffIndexBase
{
    private int charStringType;
    private ushort bias;
    private byte[][] cache;
    public CachedSubrIndex(long a, int b)
        : base(a)
    {
        this.charStringType = b;
    }

    public byte[] GetCharString(FontReader a, ushort b)
    {
        // Adds the bias in ushort arithmetic, so a large sum wraps around rather than failing.
        b += this.bias;
        // An empty index or an out-of-range number yields an empty array, not an exception.
        if (this.cache == null || b >= this.cache.Length)
            return new byte[0];
        // Each subroutine is read from the font once and then served from the cache.
        if (this.cache[b] == null)
            this.cache[b] = this.ReadCharString(a, b);
        return this.cache[b];
    }

    private byte[] ReadCharString(FontReader a, ushort b)
    {
        a.Position = this.Offset + this.ItemOffsets[b];
        return a.ReadBytes(this.GetItemLength(b));
    }

    public override void InitializeSubrs(FontReader a)
    {
        base.InitializeSubrs(a);
        if (this.Count == 0)
            return;
        this.cache = new byte[this.Count][];
        ushort num = this.Count;
        if (this.charStringType == 1)
        {
            this.bias = 0;
        }
        else
        {
            // Type 2 bias grows with the count: for example, 1500 subroutines give a bias of 1131.
            if (num < 1240)
                this.bias = 107;
            else if (num < 33900)
                this.bias = 1131;
            else
                this.bias = 32768;
        }
    }
}
