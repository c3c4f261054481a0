// Stand-in for the PDF document engine's object model (document context, dictionaries, arrays, references): the members 009's files call, over plain collections.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("009_C1")]

/// <summary>A PDF dictionary object.</summary>
public interface IPageContent
{
    /// <summary>The object's reference in its document; empty for a direct object.</summary>
    ObjectReference Margins { get; }

    /// <summary>The dictionary itself (a referenced object resolves to its body).</summary>
    IPageContent Body { get; }

    IDictionary<string, object> Entries { get; }
}

/// <summary>A PDF array object.</summary>
public interface IPageLayout
{
    IList<object> Header { get; }
}

/// <summary>A dictionary held in memory.</summary>
public class PageContent : IPageContent
{
    private readonly Dictionary<string, object> entries = new Dictionary<string, object>();

    public ObjectReference Margins { get; set; } = new ObjectReference(0, 0);

    public IPageContent Body => this;

    public IDictionary<string, object> Entries => entries;
}

/// <summary>An array held in memory.</summary>
public class PageLayout : IPageLayout
{
    public PageLayout(params object[] items)
    {
        Header = new List<object>(items);
    }

    public IList<object> Header { get; }
}

/// <summary>An object number and generation; number 0 is no reference.</summary>
public struct ObjectReference : IEquatable<ObjectReference>
{
    public readonly int Number;
    public readonly int Generation;

    public ObjectReference(int number, int generation)
    {
        Number = number;
        Generation = generation;
    }

    /// <summary>True for no reference.</summary>
    public bool a() => Number == 0;

    public bool Equals(ObjectReference other) => Number == other.Number && Generation == other.Generation;

    public override bool Equals(object obj) => obj is ObjectReference && Equals((ObjectReference)obj);

    public override int GetHashCode() => Number * 31 + Generation;
}

/// <summary>An indirect reference to a dictionary.</summary>
public class PdfIndirectRef
{
    public IPageContent Target;

    public bool f(out IPageContent content)
    {
        content = Target;
        return content != null;
    }
}

/// <summary>Records the objects a document has loaded, by reference.</summary>
public class ObjectRegistry
{
    public readonly Dictionary<ObjectReference, ResourceNode> Loaded = new Dictionary<ObjectReference, ResourceNode>();

    public void n(ObjectReference reference, ResourceNode node) => Loaded[reference] = node;
}

/// <summary>Traces the loading of objects when set.</summary>
public class LoadTrace
{
    public readonly List<Type> Started = new List<Type>();
    public int Finished;

    public void f(Type type, IPageContent content) => Started.Add(type);

    public void i() => Finished++;
}

public class DocumentInfo
{
    public TextHandler textHandler;
}

/// <summary>The document being read or written.</summary>
public class DocumentContext
{
    public static LoadTrace ao;

    public readonly ObjectRegistry au = new ObjectRegistry();

    public readonly DocumentInfo docInfo = new DocumentInfo();

    public DefaultHandler defaultHandler;

    /// <summary>True when the document is written for a conformance level, which needs text handling.</summary>
    public bool canConformance;

    public readonly List<ResourceNode> Resources = new List<ResourceNode>();
}

public class TextHandler
{
    public readonly DocumentContext Context;

    public TextHandler(DocumentContext context) => Context = context;
}

public class DefaultHandler
{
    public readonly DocumentContext Context;

    public DefaultHandler(DocumentContext context) => Context = context;
}

/// <summary>A loaded object that belongs to a document.</summary>
public class ResourceNode
{
    public DocumentContext Document { get; private set; }

    /// <summary>Attaches the node to its document.</summary>
    protected void dl(DocumentContext document)
    {
        Document = document;
        document.Resources.Add(this);
    }
}

public delegate T ObjectFactory<T, TContent>(DocumentContext document, TContent content);

/// <summary>A page of a document.</summary>
public class PageObject : ResourceNode
{
    public readonly IPageContent Content;

    public PageObject(IPageContent content) => Content = content;

    public static class PageFactory
    {
        public static readonly ObjectFactory<PageObject, IPageContent> a = (document, content) => content == null ? null : new PageObject(content);
    }
}

/// <summary>A map kept in ascending key order; a() and b() bracket a batch of changes.</summary>
public class SortedEntryMap<TKey, TValue> : SortedDictionary<TKey, TValue>
{
    public int PendingBatches { get; private set; }

    public void a() => PendingBatches++;

    public void b() => PendingBatches--;
}

/// <summary>Typed reads from arrays.</summary>
public static class LayoutHelper
{
    public static T a<T, TItem, TContent>(IPageLayout layout, DocumentContext document, int index, ObjectFactory<TItem, TContent> factory) where T : class where TContent : class
    {
        object item = layout.Header[index];
        TContent content = item as TContent ?? (item is PdfIndirectRef reference ? reference.Target as TContent : null);
        return factory(document, content) as T;
    }

    public static string ak(IPageLayout layout, int index, string fallback) => layout.Header[index] as string ?? fallback;

    public static bool h(IPageLayout layout, int index, out int value, bool allowReal)
    {
        object item = layout.Header[index];
        if (item is int number || (allowReal && item is double real && (number = (int)real) == real))
        {
            value = number;
            return true;
        }
        value = 0;
        return false;
    }

    public static float? GetValue(IPageLayout layout, int index, float? fallback)
    {
        object item = layout.Header[index];
        return item is int || item is double || item is float ? Convert.ToSingle(item) : fallback;
    }
}

/// <summary>Typed reads from dictionaries.</summary>
public static class PdfObjectUtils
{
    public static bool bv(IPageContent content, string key, out PdfIndirectRef[] references, bool skipOthers)
    {
        references = null;
        if (!content.Entries.TryGetValue(key, out object value) || !(value is IPageLayout array))
            return false;
        List<PdfIndirectRef> list = new List<PdfIndirectRef>();
        foreach (object item in array.Header)
        {
            if (item is PdfIndirectRef reference)
                list.Add(reference);
            else if (!skipOthers)
                return false;
        }
        references = list.ToArray();
        return true;
    }

    public static bool bc(IPageContent content, string key, out IPageLayout array)
    {
        array = content.Entries.TryGetValue(key, out object value) ? value as IPageLayout : null;
        return array != null;
    }

    public static bool GetString(IPageContent content, string key, out string value, bool allowName)
    {
        value = content.Entries.TryGetValue(key, out object item) ? item as string : null;
        return value != null;
    }

    public static string GetName(IPageContent content, string key) => content.Entries.TryGetValue(key, out object item) ? item as string : null;

    public static bool GetInt32(IPageContent content, string key, out int value)
    {
        if (content.Entries.TryGetValue(key, out object item) && item is int number)
        {
            value = number;
            return true;
        }
        value = 0;
        return false;
    }
}

public class PdfException : Exception
{
    public PdfException(string message) : base(message)
    {
    }
}
