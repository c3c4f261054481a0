/// <summary>
/// Pin count holder: a positive count means pinned and a negative one means unpinning is in
/// progress; Clone copies the count.
/// </summary>
internal class SourceInfo
{
    internal int Count;

    internal bool HasPins
    {
        get { return Count > 0; }
    }

    internal bool IsUnpinning
    {
        get { return Count < 0; }
    }

    public SourceInfo Clone()
    {
        return new SourceInfo { Count = Count };
    }

    public static SourceInfo Default = new SourceInfo();
}
