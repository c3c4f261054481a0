// Stand-in for the font engine's FontTable: the base of every font table, read from its offset in the font.
public class FontTable
{
    /// <summary>Position of the table's first byte in the font data.</summary>
    public long Offset;

    public FontTable()
    {
    }

    public FontTable(long offset)
    {
        Offset = offset;
    }

    /// <summary>Reads the table from <paramref name="reader"/>, positioned at <see cref="Offset"/>; tables that read nothing keep this one.</summary>
    public virtual void ReadFrom(FontReader reader)
    {
    }
}
