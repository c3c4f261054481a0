using System.Collections.Generic;

/// <summary>
/// OpenType script and language-system tags, valued by their four tag bytes read big-endian.
/// </summary>
internal enum ScriptTag : uint
{
    DFLT = 0x44464C54,
}

/// <summary>
/// OpenType language-system tags; <see cref="Default"/> stands for a script's default language system.
/// </summary>
internal enum LangSysTag : uint
{
    Default = 0x64666C74,
}

/// <summary>
/// Tag conversions and the small OpenType records that the layout tables share.
/// </summary>
internal static class OpenTypeTags
{
    /// <summary>The script tag of four tag bytes.</summary>
    internal static ScriptTag ToScriptTag(uint tag)
    {
        return (ScriptTag)tag;
    }

    /// <summary>The language-system tag of four tag bytes.</summary>
    internal static LangSysTag ToLangSysTag(uint tag)
    {
        return (LangSysTag)tag;
    }

    /// <summary>
    /// A lookup that a justification table names: its type, flags and subtable offsets (relative
    /// to the lookup).
    /// </summary>
    internal class ClassDefinition
    {
        public readonly ushort LookupType;
        public readonly ushort LookupFlag;
        public readonly ushort[] SubtableOffsets;

        internal unsafe ClassDefinition(byte* data)
        {
            this.LookupType = BigEndianReader.e(data);
            this.LookupFlag = BigEndianReader.e(data + 2);
            int count = BigEndianReader.g(data + 4);
            this.SubtableOffsets = new ushort[count];
            for (int i = 0; i < count; i++)
            {
                this.SubtableOffsets[i] = BigEndianReader.e(data + 6 + 2 * i);
            }
        }
    }

    /// <summary>
    /// A class definition table (format 1: a class per glyph from a start glyph; format 2: glyph
    /// ranges with a class each) that gives each glyph its merge class.
    /// </summary>
    internal struct MergeRecord
    {
        private readonly ushort[] starts;
        private readonly ushort[] ends;
        private readonly ushort[] classes;

        /// <param name="data">The class definition table.</param>
        /// <param name="glyphRanges">True when the table is read into glyph ranges; both formats are read that way.</param>
        internal unsafe MergeRecord(byte* data, bool glyphRanges)
        {
            List<ushort> starts = new List<ushort>();
            List<ushort> ends = new List<ushort>();
            List<ushort> classes = new List<ushort>();
            if (BigEndianReader.e(data) == 1)
            {
                int first = BigEndianReader.e(data + 2);
                int count = BigEndianReader.g(data + 4);
                for (int i = 0; i < count; i++)
                {
                    starts.Add((ushort)(first + i));
                    ends.Add((ushort)(first + i));
                    classes.Add(BigEndianReader.e(data + 6 + 2 * i));
                }
            }
            else
            {
                int count = BigEndianReader.g(data + 2);
                for (int i = 0; i < count; i++)
                {
                    byte* range = data + 4 + 6 * i;
                    starts.Add(BigEndianReader.e(range));
                    ends.Add(BigEndianReader.e(range + 2));
                    classes.Add(BigEndianReader.e(range + 4));
                }
            }
            this.starts = starts.ToArray();
            this.ends = ends.ToArray();
            this.classes = classes.ToArray();
        }

        /// <summary>The class of a glyph; 0 for a glyph the table does not list.</summary>
        public int GetClass(ushort glyph)
        {
            for (int i = 0; i < this.starts.Length; i++)
            {
                if (glyph >= this.starts[i] && glyph <= this.ends[i])
                {
                    return this.classes[i];
                }
            }
            return 0;
        }
    }
}

/// <summary>
/// Reads a list of lookups: a count and offsets to the lookups, relative to the list.
/// </summary>
internal static class ClassDefinitionReader
{
    internal static unsafe OpenTypeTags.ClassDefinition[] ReadLookups(byte* data)
    {
        int count = BigEndianReader.g(data);
        OpenTypeTags.ClassDefinition[] lookups = new OpenTypeTags.ClassDefinition[count];
        for (int i = 0; i < count; i++)
        {
            lookups[i] = new OpenTypeTags.ClassDefinition(data + BigEndianReader.g(data + 2 + 2 * i));
        }
        return lookups;
    }
}
