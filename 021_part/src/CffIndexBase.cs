/// <summary>
/// A CFF INDEX: a 16-bit count, an offset size, count + 1 offsets and the object data.
/// <see cref="ItemOffsets"/> hold each object's start relative to <see cref="FontTable.Offset"/>.
/// </summary>
internal class CffIndexBase : FontTable
{
    protected ushort Count;
    protected int[] ItemOffsets;

    public CffIndexBase(long offset)
        : base(offset)
    {
    }

    public override void ReadFrom(FontReader reader)
    {
        this.InitializeSubrs(reader);
    }

    /// <summary>
    /// Reads the count and the offsets; an empty INDEX is only its two count bytes.
    /// </summary>
    public virtual void InitializeSubrs(FontReader reader)
    {
        reader.Position = this.Offset;
        this.Count = (ushort)((reader.m() << 8) | reader.m());
        if (this.Count == 0)
        {
            this.ItemOffsets = new int[0];
            return;
        }
        int offSize = reader.m();
        // Offsets count from the byte before the data, which starts after the offset array.
        int dataStart = 3 + (this.Count + 1) * offSize - 1;
        this.ItemOffsets = new int[this.Count + 1];
        for (int i = 0; i <= this.Count; i++)
        {
            int value = 0;
            for (int j = 0; j < offSize; j++)
                value = (value << 8) | reader.m();
            this.ItemOffsets[i] = dataStart + value;
        }
    }

    protected int GetItemLength(int index)
    {
        return this.ItemOffsets[index + 1] - this.ItemOffsets[index];
    }
}
