/// <summary>
/// Holds a de-duplicated list of strings with a reverse lookup from text to position, and reads or
/// writes it as one SST record. Write emits the revision, then the count, then each string through
/// the palette. Read expects that same order and rebuilds both collections.
/// </summary>
internal class StringTable
{
    internal int Revision;

    private System.Collections.Generic.Dictionary<string, int> indexByString;

    private System.Collections.Generic.List<string> strings;

    private ColorPalette palette;
    private StringTable()
    {
        indexByString = new System.Collections.Generic.Dictionary<string, int>();
        strings = new System.Collections.Generic.List<string>();
        Revision = 0;
    }

    public StringTable(ColorPalette palette) : this()
    {
        this.palette = palette;
    }

    public int Count => strings.Count;

    public int Version => Revision;

	public string this[int index] => strings[index];

	public void Clear()
    {
        Revision = 0;
        strings.Clear();
        indexByString.Clear();
    }

    public void Add(string text)
    {
        // The revision counts every Add call, including repeats of text already stored.
        Revision++;
        if (!indexByString.ContainsKey(text))
        {
            // Count before the append is the new string's position, so stored indices match list
            // positions.
            indexByString.Add(text, Count);
            strings.Add(text);
        }
    }

    public int IndexOf(string text)
    {
        return indexByString[text];
    }

    internal void Read(RecordReader reader)
    {
        Clear();
        Revision = reader.ReadInt32();
        for (int i = reader.ReadInt32(), j = 0; j < i; j++)
        {
            string text = reader.ReadString(palette);
            // Indexer assignment tolerates repeated text in the stream; the map then holds its
            // last position.
            indexByString[text] = Count;
            strings.Add(text);
        }
    }

    internal void Write(RecordWriter writer)
    {
        writer.BeginRecord(RecordKind.SST);
        writer.Write(Revision);
        writer.Write(Count);
        for (int i = 0; i < Count; i++)
        {
            writer.WriteString(palette, this[i]);
        }

        writer.EndRecord();
    }
}
