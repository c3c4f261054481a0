// Stand-in for the RTF document library's document model (outside code): the element, container and
// collection bases the shape, style and table classes derive from, and the document, paragraph,
// section and run elements they are placed in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

/// <summary>Adds elements to a body (a shape's text, a cell).</summary>
internal interface IElementWriter
{
    RtfNode2 Items { get; }

    int Length { get; }

    void Add(RtfNode2 node);
}

/// <summary>An element that reads its content from RTF.</summary>
internal interface IReadable
{
}

/// <summary>An element that holds other elements.</summary>
internal interface IElementStore
{
}

/// <summary>A document element read and written as RTF.</summary>
internal abstract class ElementBase : RtfNode2
{
    internal ElementBase()
    {
    }

    internal ElementBase(RtfNode2 parent)
        : base(parent)
    {
    }
}

/// <summary>
/// An element whose reading and writing is given per format (Read and Write overloads); Apply
/// registers its colours and styles with the document.
/// </summary>
internal abstract class ContainerBase : RtfShadedBorders
{
    internal ContainerBase()
    {
    }

    internal ContainerBase(RtfNode2 parent)
        : base(parent)
    {
    }

    internal abstract void Read(RtfReader reader);
    internal abstract void Write(RtfWriter writer);
    internal abstract void Read(XmlReader reader);
    internal abstract void Write(XmlWriter writer);
    internal abstract void Read(TextReader reader);
    internal abstract void Write(TextWriter writer);

    internal override void ReadRtf(RtfReader reader) { Read(reader); }
    internal override void WriteRtf(RtfWriter writer) { Write(writer); }
    internal override void ReadXml(XmlReader reader) { Read(reader); }
    internal override void WriteXml(XmlWriter writer) { Write(writer); }
    internal override void ReadText(TextReader reader) { Read(reader); }
    internal override void WriteText(TextWriter writer) { Write(writer); }

    internal override void RegisterColors(DocumentSettings settings)
    {
        Apply(settings);
    }

    /// <summary>Registers what the element uses with the document; the base registers nothing of its own.</summary>
    internal virtual void Apply(DocumentSettings settings)
    {
        base.RegisterColors(settings);
    }
}

/// <summary>A list of elements that is itself an element.</summary>
internal abstract class CollectionBase2 : ContainerBase, IEnumerable
{
    private readonly List<object> _items = new List<object>();

    internal CollectionBase2(RtfNode2 owner)
        : base(owner)
    {
    }

    public object this[int index]
    {
        get { return _items[index]; }
        set { _items[index] = value; }
    }

    public int Length
    {
        get { return _items.Count; }
    }

    public override bool IsEmpty
    {
        get { return _items.Count == 0; }
    }

    /// <summary>Adds the element, which then belongs to this list; true when it was added.</summary>
    internal virtual bool Add(RtfNode2 item)
    {
        if (item != null)
            item.Parent = this;
        _items.Add(item);
        return true;
    }

    public void Insert(int index, object item)
    {
        RtfNode2 node = item as RtfNode2;
        if (node != null)
            node.Parent = this;
        _items.Insert(index, item);
    }

    public bool Contains(object item)
    {
        return _items.Contains(item);
    }

    public int IndexOf(object item)
    {
        return _items.IndexOf(item);
    }

    public void Remove(object item)
    {
        _items.Remove(item);
    }

    public void RemoveAt(int index)
    {
        _items.RemoveAt(index);
    }

    public void Clear()
    {
        _items.Clear();
    }

    public IEnumerator GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    /// <summary>A copy of the list for another owner.</summary>
    public virtual CollectionBase2 Clone(RtfNode2 owner)
    {
        CollectionBase2 copy = (CollectionBase2)MemberwiseClone();
        copy.Parent = owner;
        return copy;
    }

    /// <summary>Runs the action on each item that is an element, in order.</summary>
    private void ForEachNode(Action<RtfNode2> action)
    {
        foreach (object item in _items)
        {
            RtfNode2 node = item as RtfNode2;
            if (node != null)
                action(node);
        }
    }

    internal override void Read(RtfReader reader)
    {
    }

    internal override void Write(RtfWriter writer)
    {
        ForEachNode(node => node.WriteRtf(writer));
    }

    internal override void Read(XmlReader reader)
    {
    }

    internal override void Write(XmlWriter writer)
    {
        ForEachNode(node => node.WriteXml(writer));
    }

    internal override void Read(TextReader reader)
    {
    }

    internal override void Write(TextWriter writer)
    {
        ForEachNode(node => node.WriteText(writer));
    }

    internal override void Apply(DocumentSettings settings)
    {
        ForEachNode(node => node.RegisterColors(settings));
    }
}

/// <summary>The child elements of an element (a shape's text, a paragraph's runs).</summary>
internal class ChildList : CollectionBase2, IElementWriter
{
    internal ChildList(RtfNode2 owner)
        : base(owner)
    {
    }

    /// <summary>The element new items belong to: this list.</summary>
    internal RtfNode2 Items
    {
        get { return this; }
    }

    RtfNode2 IElementWriter.Items
    {
        get { return this; }
    }

    /// <summary>The node when it is in the list, else null.</summary>
    internal RtfNode2 Find(RtfNode2 node)
    {
        return Contains(node) ? node : null;
    }

    int IElementWriter.Length
    {
        get { return Length; }
    }

    void IElementWriter.Add(RtfNode2 node)
    {
        Add(node);
    }

    public new RtfNode2 this[int index]
    {
        get { return (RtfNode2)base[index]; }
    }
}
