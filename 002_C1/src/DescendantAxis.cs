/*
 * Selects the descendants of a container, optionally with the container itself, either as elements
 * or as nodes of any type, and keeps rows for them current as the tree changes. SelectNodes builds
 * the initial selection from the LINQ to XML descendant methods. Visit first passes each change to
 * the already selected rows that lie on the change's path. It then adds, removes or updates rows
 * for the changed node itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews.Xml;

internal sealed class DescendantAxis<TContainer, TElement> : XAxis<TContainer, TElement>
    where TContainer : XContainer where TElement : XNode
{
    /// <summary>
    /// True when TElement is XElement or a subtype of it; otherwise DescendantNodes is used, which
    /// also yields text and other non-element nodes.
    /// </summary>
    private static readonly bool SelectsElements = typeof(XElement).IsAssignableFrom(typeof(TElement));

    private readonly bool _isSelf;

    /// <summary>
    /// Yields the node itself first when includeSelf is set and the node passes the type and name
    /// filters, then its matching descendants; a node that is not a container has no descendants.
    /// </summary>
    private IEnumerable<TElement> GetDescendants(XObject item, bool includeSelf)
    {
        if (includeSelf)
        {
            TElement self = item as TElement;
            if (self != null && (!this.HasNameFilter || XmlExtensions.GetNodeName(item) == this.Name))
                yield return self;
        }

        XContainer container = item as XContainer;
        if (container == null)
            yield break;

        IEnumerable nodes;
        if (this.HasNameFilter)
            nodes = container.Descendants(this.Name);
        else if (SelectsElements)
            nodes = container.Descendants();
        else
            nodes = container.DescendantNodes();

        // OfType leaves only the nodes of type TElement.
        foreach (TElement node in nodes.OfType<TElement>())
            yield return node;
    }

    public override IEnumerable<TElement> SelectNodes(TContainer item)
    {
        object result;
        if (this._isSelf)
        {
            XElement element = item as XElement;
            if (SelectsElements)
                result = this.HasNameFilter ? element.DescendantsAndSelf(this.Name) : element.DescendantsAndSelf();
            else
                result = element.DescendantNodesAndSelf();
        }
        else if (SelectsElements)
        {
            result = this.HasNameFilter ? item.Descendants(this.Name) : item.Descendants();
        }
        else
        {
            result = item.DescendantNodes();
        }
        return result as IEnumerable<TElement>;
    }

    /// <summary>
    /// Holds the matching elements on the current change path, each with its path position plus
    /// one; it is cleared in the finally block.
    /// </summary>
    private Dictionary<TElement, int> EscapedFrameworkElements = new Dictionary<TElement, int>();

    public DescendantAxis(XName name, bool isSelf)
        : base(name)
    {
        this._isSelf = isSelf;
    }

    public DescendantAxis(bool isSelf)
        : base(UnspecifiedName)
    {
        this._isSelf = isSelf;
    }

    internal void ApplyDescendantChange(Row<TContainer> row, XObject notify, NodeChangeArgs info)
    {
        try
        {
            // Without self, the last path entry is left out. Example: a three-entry path scans
            // entries 0 and 1; a match at entry 0 is stored as 1 and later rebased by 3 - 1 = 2.
            int count = info.Path.Length;
            if (!this._isSelf)
                count--;
            for (int i = 0; i < count; i++)
            {
                TElement elem = info.Path[i] as TElement;
                if(!this.Matches(elem))
                    continue;
                EscapedFrameworkElements.Add(elem, i+1);
            }
            if(EscapedFrameworkElements.Count == 0)
                return;

            int index = 0;
            // index counts every selected row, matched or not, so it is the row's ordinal passed
            // to RaiseChange.
            foreach (NodeRow<TContainer, TElement> currentItem in this.GetMatches(row))
            {
                int position;
                if(EscapedFrameworkElements.TryGetValue(currentItem.Item, out position))
                {
                    int relativeIndex = info.Path.Length - position;
                    this.Editor.RaiseChange(currentItem, info.Rebase(relativeIndex), index);
                }
                index++;
            }
        }
        finally
        {
            EscapedFrameworkElements.Clear();
        }
    }

    public override void Visit(Row<TContainer> row, NodeChangeArgs info)
    {
        this.ApplyDescendantChange(row, info.Node, info);

        int infoPathLength = info.Path.Length;
        // A non-self axis ignores changes that have an empty path.
        if (infoPathLength == 0 && !this._isSelf)
            return;

        ScanMode kind = info.Kind;
        if (kind == ScanMode.Range)
        {
            this.ApplyUpdate(row, info, 0);
            return;
        }
        if (kind == ScanMode.Point)
        {
            this.ApplyInsert(row, info);
            return;
        }

        if (infoPathLength == 0)
            return;

        switch (kind)
        {
            case ScanMode.Full:
                // An inserted node brings its whole subtree, so the node and all its matching
                // descendants are added.
                this.Editor.AddRows(row, this.GetDescendants(info.Node, true));
                return;
            case ScanMode.Prefix:
                this.RemoveRowsFor(row, info.Node);
                return;
        }
    }

    private void RemoveRowsFor(Row<TContainer> row, XObject source)
    {
        // Removes the row of the removed node and every row r for which IsAncestorOf(r.Item,
        // source) holds.
        this.Editor.RemoveRowsWhere(row, new Predicate<NodeRow<TContainer, TElement>>(
            r => (object)r.Item == (object)source || XmlExtensions.IsAncestorOf(r.Item, source)));
    }

    public override void RemoveNodes(TContainer item)
    {
        // ToList snapshots the selection first, so removing elements does not disturb the lazy
        // descendant walk.
        foreach (TElement element in this.SelectNodes(item).ToList())
            element.Remove();
    }

    public override bool IsUniqueSelection
    {
        get
        {
            return false;
        }
    }
    internal override XAxis<TContainer, TElement> CloneAxis()
    {
        var copy = (DescendantAxis<TContainer, TElement>)base.CloneAxis();
        // MemberwiseClone would otherwise share the scratch dictionary between the two axes.
        copy.EscapedFrameworkElements = new Dictionary<TElement, int>();
        return copy;
    }
}
