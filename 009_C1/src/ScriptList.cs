/*
 * Parses a tree of script records. A list of 6-byte entries, each a 4-byte tag plus a 16-bit
 * offset, leads to Script objects. Each Script holds optional feature indices, an optional default
 * LangSys and a list of tagged LangSys entries. Each LangSys holds FeatureTable objects reached
 * through 16-bit offsets. Every offset is measured from the start of the structure that contains
 * it. A zero offset leaves the matching field null rather than empty.
 */
using GrapeCity.Documents.Text;
internal class ScriptList : FontTable
{
  private readonly ScriptList.Script[] scripts;
  internal unsafe ScriptList(byte* data)
  {
    // The count sits at offset 4, and the 6-byte entries start at offset 6.
    int count = BigEndianReader.g(data + 4);
    this.scripts = new ScriptList.Script[count];
    // Entry offsets are relative to the list start, so it is kept before data advances.
    byte* start = data;
    data += 6;
    for (int i = 0; i < count; i++)
    {
      ScriptTag tag = OpenTypeTags.ToScriptTag(BigEndianReader.p(data));
      this.scripts[i] = new ScriptList.Script(start + BigEndianReader.g(data + 4), tag);
      data += 6;
    }
  }

  public ScriptList.Script[] Scripts
  {
    get
    {
      return this.scripts;
    }
  }

  public class Script
  {
    private ushort[] defaultFeatureIndices;
    private readonly ScriptList.LangSys defaultLangSys;
    private readonly ScriptList.LangSys[] langSysRecords;
    private readonly ScriptTag scriptTag;
    internal unsafe Script(byte* data, ScriptTag tag)
    {
      this.scriptTag = tag;
      // A zero offset leaves DefaultFeatureIndices null. A zero count inside ReadFeatureIndices
      // also leaves it null.
      int offset = BigEndianReader.g(data);
      if (offset != 0)
      {
        this.ReadFeatureIndices(data + offset);
      }

      offset = BigEndianReader.g(data + 2);
      // DefaultLangSys stays null when this offset is 0.
      if (offset > 0)
      {
        this.defaultLangSys = new ScriptList.LangSys(data + offset, LangSysTag.Default);
      }

      int count = BigEndianReader.g(data + 4);
      // With a count of 0, LangSysRecords stays null rather than becoming an empty array.
      if (count > 0)
      {
        this.langSysRecords = new ScriptList.LangSys[count];
        byte* start = data;
        data += 6;
        for (int i = 0; i < count; i++)
        {
          LangSysTag langSysTag = OpenTypeTags.ToLangSysTag(BigEndianReader.p(data));
          this.langSysRecords[i] = new ScriptList.LangSys(start + BigEndianReader.g(data + 4), langSysTag);
          data += 6;
        }
      }
    }

    public ScriptTag ScriptTag
    {
      get
      {
        return this.scriptTag;
      }
    }

    public ushort[] DefaultFeatureIndices
    {
      get
      {
        return this.defaultFeatureIndices;
      }
    }

    public ScriptList.LangSys DefaultLangSys
    {
      get
      {
        return this.defaultLangSys;
      }
    }

    public ScriptList.LangSys[] LangSysRecords
    {
      get
      {
        return this.langSysRecords;
      }
    }

    private unsafe void ReadFeatureIndices(byte* data)
    {
      int count = BigEndianReader.g(data);
      if (count > 0)
      {
        this.defaultFeatureIndices = new ushort[count];
        data += 2;
        for (int i = 0; i < count; i++)
        {
          this.defaultFeatureIndices[i] = BigEndianReader.e(data);
          data += 2;
        }
      }
    }
  }

  public class LangSys
  {
    private readonly LangSysTag tag;
    private readonly ScriptList.FeatureTable[] features;
    internal unsafe LangSys(byte* data, LangSysTag tag)
    {
      this.tag = tag;
      // The count comes first, then one 16-bit offset per feature measured from the LangSys start.
      // A count of 0 gives an empty array, not null.
      int count = BigEndianReader.g(data);
      byte* start = data;
      data += 2;
      this.features = new ScriptList.FeatureTable[count];
      for (int i = 0; i < count; i++)
      {
        this.features[i] = new ScriptList.FeatureTable(start + BigEndianReader.g(data));
        data += 2;
      }
    }

    public LangSysTag Tag
    {
      get
      {
        return this.tag;
      }
    }

    public ScriptList.FeatureTable[] Features
    {
      get
      {
        return this.features;
      }
    }
  }

  public class FeatureTable
  {
    private readonly ushort[] firstIndices;
    private readonly ushort[] secondIndices;
    private readonly ushort[] thirdIndices;
    private readonly ushort[] fourthIndices;
    private readonly OpenTypeTags.ClassDefinition[] rangeSets;
    private readonly ushort[] fifthIndices;
    private readonly ushort[] sixthIndices;
    private readonly ushort[] seventhIndices;
    private readonly ushort[] eighthIndices;
    private readonly OpenTypeTags.ClassDefinition[] classSets;
    internal unsafe FeatureTable(byte* data)
    {
      // Ten 16-bit offsets sit at bytes 0 to 18, each measured from the FeatureTable start. The
      // ones at 8 and 18 go to ClassDefinitionReader.ReadLookups, and the other eight go to
      // ReadIndices. A zero offset leaves that field null.
      int offset = BigEndianReader.g(data);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.firstIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 2);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.secondIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 4);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.thirdIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 6);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.fourthIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 8);
      if (offset != 0)
      {
        this.rangeSets = ClassDefinitionReader.ReadLookups(data + offset);
      }

      offset = BigEndianReader.g(data + 10);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.fifthIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 12);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.sixthIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 14);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.seventhIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 16);
      if (offset != 0)
      {
        ScriptList.FeatureTable.ReadIndices(ref this.eighthIndices, data + offset);
      }

      offset = BigEndianReader.g(data + 18);
      if (offset != 0)
      {
        this.classSets = ClassDefinitionReader.ReadLookups(data + offset);
      }
    }

    public ushort[] FirstIndices
    {
      get
      {
        return this.firstIndices;
      }
    }

    public ushort[] SecondIndices
    {
      get
      {
        return this.secondIndices;
      }
    }

    public ushort[] ThirdIndices
    {
      get
      {
        return this.thirdIndices;
      }
    }

    public ushort[] FourthIndices
    {
      get
      {
        return this.fourthIndices;
      }
    }

    public OpenTypeTags.ClassDefinition[] RangeSets
    {
      get
      {
        return this.rangeSets;
      }
    }

    public ushort[] FifthIndices
    {
      get
      {
        return this.fifthIndices;
      }
    }

    public ushort[] SixthIndices
    {
      get
      {
        return this.sixthIndices;
      }
    }

    public ushort[] SeventhIndices
    {
      get
      {
        return this.seventhIndices;
      }
    }

    public ushort[] EighthIndices
    {
      get
      {
        return this.eighthIndices;
      }
    }

    public OpenTypeTags.ClassDefinition[] ClassSets
    {
      get
      {
        return this.classSets;
      }
    }

    /// <summary>
    /// Reads a 16-bit count followed by that many 16-bit entries. A count of 0 gives an empty
    /// array, so a null field means only that its offset was zero.
    /// </summary>
    private static unsafe void ReadIndices(ref ushort[] indices, byte* data)
    {
      int count = BigEndianReader.g(data);
      indices = new ushort[count];
      data += 2;
      for (int i = 0; i < count; i++)
      {
        indices[i] = BigEndianReader.e(data);
        data += 2;
      }
    }
  }
}
