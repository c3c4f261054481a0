using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;

/// <summary>
/// A change in an XML tree as an observing node sees it: the changed node, what happened to it
/// and the path from the observer down to it (the observer left out, the changed node last; an
/// empty path for a change of the observer itself).
/// </summary>
internal class NodeChangeArgs
{
	public NodeChangeArgs(XObject node, ScanMode kind)
		: this(node, kind, new XObject[0])
	{
	}

	public NodeChangeArgs(XObject node, ScanMode kind, XObject[] path)
	{
		Node = node;
		Kind = kind;
		Path = path;
	}

	public XObject Node { get; private set; }

	public ScanMode Kind { get; private set; }

	public ScanMode Mode
	{
		get { return Kind; }
	}

	public XObject[] Path { get; private set; }

	/// <summary>
	/// The same change as seen from an observer <paramref name="depth"/> levels further down the
	/// path.
	/// </summary>
	public NodeChangeArgs Rebase(int depth)
	{
		if (depth <= 0)
			return this;
		return new NodeChangeArgs(Node, Kind, Path.Skip(Math.Min(depth, Path.Length)).ToArray());
	}

	public override string ToString()
	{
		return Kind + " " + Node;
	}
}

/// <summary>
/// A rename of a node: the change with the name the node had before.
/// </summary>
internal sealed class NodeRenameArgs : NodeChangeArgs
{
	public NodeRenameArgs(XObject node, XObject[] path, XName oldName)
		: base(node, ScanMode.Range, path)
	{
		OldName = oldName;
	}

	public XName OldName { get; private set; }
}

/// <summary>
/// The live state that a node carries as an annotation: the view made over it and the changes in
/// its subtree, which it sends to its subscribers unless an update is in progress.
/// </summary>
internal sealed class NodeViewState
{
	private readonly XObject _node;
	private int _updateLevel;
	private XObject[] _removedPath;
	private XName _oldName;

	public NodeViewState(XObject node)
	{
		_node = node;
		Changes = new ChangeEventSource<NodeChangeArgs>(node);
		node.Changing += OnNodeChanging;
		node.Changed += OnNodeChanged;
	}

	/// <summary>
	/// The view made over the node, if any.
	/// </summary>
	public View View { get; set; }

	public ChangeEventSource<NodeChangeArgs> Changes { get; private set; }

	public void BeginUpdate()
	{
		_updateLevel++;
	}

	public void EndUpdate()
	{
		if (_updateLevel == 0)
			throw new InvalidOperationException();
		_updateLevel--;
		// The subtree may have changed in any way meanwhile: the node itself is reported changed.
		if (_updateLevel == 0)
			Changes.Send(new NodeChangeArgs(_node, ScanMode.Custom));
	}

	/// <summary>
	/// A node that is about to be removed loses its parent; its path is taken now.
	/// </summary>
	private void OnNodeChanging(object sender, XObjectChangeEventArgs e)
	{
		if (e.ObjectChange == XObjectChange.Remove)
			_removedPath = GetPath((XObject)sender);
		else if (e.ObjectChange == XObjectChange.Name)
			_oldName = ((XObject)sender).GetNodeName();
	}

	private void OnNodeChanged(object sender, XObjectChangeEventArgs e)
	{
		var node = (XObject)sender;
		XObject[] path;
		if (e.ObjectChange == XObjectChange.Remove)
		{
			path = _removedPath ?? new[] { node };
			_removedPath = null;
		}
		else
			path = GetPath(node);

		if (_updateLevel > 0 || path == null)
			return;
		if (e.ObjectChange == XObjectChange.Name)
			Changes.Send(new NodeRenameArgs(node, path, _oldName));
		else
			Changes.Send(new NodeChangeArgs(node, e.ObjectChange.ToChangeKind(), path));
	}

	/// <summary>
	/// The nodes from just below the observed node down to the given one; null when the node is
	/// not under it.
	/// </summary>
	private XObject[] GetPath(XObject node)
	{
		var path = new List<XObject>();
		for (XObject current = node; current != null && current != _node; current = (XObject)current.Parent ?? current.Document)
		{
			path.Add(current);
			if (current.Parent == null && current.Document == current)
				return null;
		}
		path.Reverse();
		return path.ToArray();
	}
}

/// <summary>
/// A collection that nested collections can be added to as items.
/// </summary>
internal class NestedCollection<T> : IEnumerable<T>
{
	private readonly List<T> _items = new List<T>();

	public virtual void AddNested(T item)
	{
		_items.Add(item);
	}

	public int Count
	{
		get { return _items.Count; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		return _items.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

internal static class NodeChangeHelper
{
	/// <summary>
	/// The node changes in a nested collection of changes.
	/// </summary>
	public static IEnumerable<NodeChangeArgs> Flatten(NestedCollection changes)
	{
		return changes.OfType<NodeChangeArgs>();
	}
}
