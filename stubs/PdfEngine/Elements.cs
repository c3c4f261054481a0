// Stand-in for the PDF document engine's element and handler bases that 009's files derive from.
using System.Collections.Generic;

/// <summary>Describes an element's slot in its layout.</summary>
public class ElementDefinition
{
    public readonly int Index;

    public ElementDefinition(int index) => Index = index;
}

/// <summary>An element read from an array (layout) of a document.</summary>
public class ElementBase
{
    public readonly int Index;

    public ElementBase()
    {
    }

    public ElementBase(int index) => Index = index;

    public ElementBase(ElementDefinition definition) => Index = definition.Index;

    public DocumentContext Context { get; private set; }

    internal virtual void ApplyState(DocumentContext context, IPageLayout layout) => Context = context;

    /// <summary>The value the element prefers: the given one.</summary>
    protected float? GetPrefValue(float? value) => value;
}

/// <summary>A dictionary of handlers that fills itself on demand.</summary>
public class OrdinalDictionaryBase<TKey, TValue> : Dictionary<TKey, TValue>
{
    public OrdinalDictionaryBase(IEqualityComparer<TKey> comparer) : base(comparer)
    {
    }

    /// <summary>Creates the handlers; derived registries add theirs.</summary>
    protected virtual void CreateHandlers()
    {
    }

    public void EnsureHandlers() => CreateHandlers();
}

public class LabeledCountBase
{
    public readonly string Name;
    public readonly string Label;
    public readonly int Count;

    public LabeledCountBase(string name, string label, int count)
    {
        Name = name;
        Label = label;
        Count = count;
    }
}

/// <summary>Writes objects of a document.</summary>
public class ObjectWriter
{
}

/// <summary>A PDF object as the writer holds it.</summary>
public class Obj
{
}

/// <summary>Encryption parameters of one stream.</summary>
public class BorderStyle
{
}

public class FilterOptions
{
}

/// <summary>Reads a stream's data row by row.</summary>
public class PdfStreamReader
{
}

/// <summary>The base of the writer-side encryptors.</summary>
public class BaseEncryptor
{
    protected readonly ObjectWriter Writer;
    protected readonly Obj EncryptObj;

    public BaseEncryptor(ObjectWriter writer, Obj encryptObj)
    {
        Writer = writer;
        EncryptObj = encryptObj;
    }
}
