/*
 * Base for axes that pick nodes of one type out of an XML container, with an optional name filter,
 * and turn tree change notifications into row changes through Editor. Visit looks at the change
 * path. A one-entry path concerns the changed node itself; a longer path goes to the row of the
 * entry second from the end. Editor is used without null checks, so it must be set before changes
 * arrive.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews.Xml;

internal abstract class XAxis<TContainer, TElement> : IIndexVisitor<TContainer>
    where TContainer : XContainer where TElement : XObject
{
    protected const bool EmptyNameFilter = false;
    private NodeViewBase<TContainer, TElement> _groupingItem;
    private XName _name;

    public abstract IEnumerable<TElement> SelectNodes(TContainer item);

    public NodeViewBase<TContainer, TElement> Editor
    {
        get { return this._groupingItem; }
        set { this._groupingItem = value; }
    }
    public bool HasNameFilter
    {
        // Name equals the UnspecifiedName sentinel when no filter was given; the parameterless
        // constructors of the axes pass that sentinel.
        get { return this.Name != XAxis<TContainer, TElement>.UnspecifiedName; }
    }
    public XName Name 
    { 
        get { return this._name; } 
        private set { this._name = value; } 
    }
    internal XAxis(XName name)
    {
        this.Name = name;
    }

    // Does TElement satisfy the criterion and is not null.
    public bool Matches(TElement element)
    {
        // Null never matches; without a filter, any non-null node of type TElement matches.
        return element != null && this.MatchesName(element, XmlExtensions.GetNodeName(element));
    }

    /// <summary>
    /// Takes the name separately so ApplyUpdate can test the name a node had before a rename.
    /// </summary>
    public bool MatchesName(TElement element,XName name)
    {
        return element != null && (!this.HasNameFilter || name == this.Name);
    }

    public virtual void Visit(Row<TContainer> row, NodeChangeArgs info)
    {
        switch (info.Path.Length)
        {
            case 0:
                return;
            case 1:
                TElement elem = info.Node as TElement;
                // Range passes even when the current name fails, because ApplyUpdate also checks
                // the old name.
                if (elem != null && (Matches(elem) || info.Kind == ScanMode.Range))
                    OnIsSelfChanged(row, info);
                break;
            default:
                TElement containerElem = info.Path[info.Path.Length - 2] as TElement;
                if (Matches(containerElem))
                    OnParentChanged(row, containerElem, info);
                break;
        }
    }

    private void OnIsSelfChanged(Row<TContainer> row, NodeChangeArgs info)
    {
        TElement element = info.Node as TElement;
        switch (info.Kind)
        {
            case ScanMode.Full:
                if (Matches(element))
                    this.Editor.AddRow(row, element);
                break;
            case ScanMode.Prefix:
                if (Matches(element))
                    this.RemoveMatch(row, element);
                break;
            case ScanMode.Range:
                this.ApplyUpdate(row, info, 1);
                break;
            case ScanMode.Point:
                this.ApplyInsert(row, info);
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    protected void ApplyInsert(Row<TContainer> row, NodeChangeArgs info)
    {
        TElement element = info.Node as TElement;
        if (Matches(element))
            OnParentChanged(row, element, info);
    }

    /// <summary>
    /// Both old and new names matching updates the row in place; only the old one removes the row;
    /// only the new one adds a row; neither does nothing. Example: with filter "item", renaming
    /// item to entry removes the row.
    /// </summary>
    protected void ApplyUpdate(Row<TContainer> row, NodeChangeArgs info, int depth)
    {
        NodeRenameArgs rename = info as NodeRenameArgs;
        TElement element = info.Node as TElement;
        bool matchesNow = this.Matches(element);
        bool matchedBefore = this.MatchesName(element, rename.OldName);
        if (matchedBefore & matchesNow)
        {
            this.ApplyAtOffset(row, element, info, depth);
            return;
        }
        if (matchedBefore)
        {
            this.RemoveMatch(row, element);
            return;
        }
        if (matchesNow)
            this.Editor.AddRow(row, element);
    }

    protected NodeRow<TContainer, TElement> FindMatch(Row<TContainer> row, TElement element)
    {
        return this.Editor.CreateRow(row, element);
    }

    protected IEnumerable<NodeRow<TContainer, TElement>> GetMatches(Row<TContainer> row)
    {
        return this.Editor.GetRowsFor(row);
    }

    private void OnParentChanged(Row<TContainer> row, TElement oldParent, NodeChangeArgs info)
    {
        this.ApplyAtOffset(row, oldParent, info, 1);
    }

    /// <summary>
    /// The change is passed on as info.Rebase(depth), together with the position FindRow reports
    /// for the row.
    /// </summary>
    protected void ApplyAtOffset(Row<TContainer> row, TElement element, NodeChangeArgs info, int depth)
    {
        int index;
        NodeRow<TContainer, TElement> item = this.Editor.FindRow(row, element, out index);
        this.Editor.RaiseChange(item, info.Rebase(depth), index);
    }

    protected bool RemoveMatch(Row<TContainer> row, TElement element)
    {
        return this.Editor.RemoveRow(row, element);
    }

    internal virtual XAxis<TContainer, TElement> CloneAxis()
    {
        // MemberwiseClone copies fields shallowly, so reference fields stay shared unless a
        // subclass replaces them; Editor is reset so the copy is not tied to the original's
        // editor.
        XAxis<TContainer, TElement> copy = this.MemberwiseClone() as XAxis<TContainer, TElement>;
        copy._groupingItem = null;
        return copy;
    }

    public virtual bool IsUniqueSelection { get { return true; } }

    public TElement CreateNode()
    {
        // Without a filter the new node gets a default name; attribute types also get a default
        // value.
        XName name = this.HasNameFilter ? this.Name : null;
        if (typeof(XAttribute).IsAssignableFrom(typeof(TElement)))
            return new XAttribute(name ?? (XName)"newAttribute", "newValue") as TElement;
        else
            return new XElement(name ?? (XName)"newElement") as TElement;
    }

    public virtual void RemoveNodes(TContainer item)
    {
        foreach (TElement element in this.SelectNodes(item))
            XmlExtensions.RemoveNode(element);
    }

    /// <summary>
    /// Sentinel meaning no name filter; static fields are initialized before any constructor runs,
    /// so constructors can pass it.
    /// </summary>
    internal static readonly XName UnspecifiedName = "NameNotSpecified";
}
