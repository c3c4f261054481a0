/*
 * Holds fields for fragments, byte codes keyed by string, an encoding, entries, and strings keyed
 * by integer id, with the last exposed through a property.
 */
using System.Collections.Generic;
using System.Text;

internal partial class StringTable
{
    internal string[] Fragments;
    private Dictionary<string, byte> codesByName;
    private Encoding encoding;

    private object syncRoot;
    private StringTableSource source;
    private string name;
    internal bool IsActive;
    private List<StringTableEntry> entries;
    private Dictionary<int, string> stringsById;
    internal string Title;
    internal string FilePath;

    internal Dictionary<int, string> StringsById
    {
        get
        {
            // Returns the same dictionary instance, not a copy, so callers who add or remove items
            // change this table's contents.
            return this.stringsById;
        }
    }
}
