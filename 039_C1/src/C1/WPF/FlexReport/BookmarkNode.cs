/*
 * Builds a tree of bookmark nodes while layout elements are walked, in two forms: one copies
 * captioned nodes into the document's outline tree, and the other only records link targets.
 * BeginTarget adds a node under the current node, or under a named node that FindTarget locates,
 * and makes it current. EndTarget goes back through Previous, so the two calls must be paired.
 * Process first fills in a shared link target for pending nodes on the current chain, then walks
 * the element tree. Frame elements carry their own cached bookmark tree, and its top-level nodes
 * are re-parented under the current node. Bookmark names are created on first need and stored on
 * the element's Render, so one element reuses one name.
 */
using System.Collections.Generic;
using C1.WPF.Document;

namespace C1.WPF.FlexReport
{
  /// <summary>
  /// One node of the bookmark tree. Parent is where the node sits in the tree. Previous is the node
  /// that was current when this one was begun, and EndTarget restores it. The two differ when a
  /// ParentName sent the node somewhere other than the current node.
  /// </summary>
  internal class BookmarkNode
  {
    public BookmarkNode Parent = null;
    public BookmarkNode Previous = null;
    public OutlineNode OutlineNode = null;
    /// <summary>
    /// Null on the root node, which BeginTarget never creates; FindTarget checks this before
    /// reading the name of the node it starts from.
    /// </summary>
    public BookmarkInfo Info = null;
    public C1LinkTargetBase LinkTarget = null;
    public BookmarkNodeList Children = new BookmarkNodeList();
  }

  internal class BookmarkNodeList : List<BookmarkNode>
  {
  }

  internal class BookmarkInfo
  {
    public string Name;
    public string ParentName;
    public string Caption;

    /// <summary>
    /// Returns null when there is neither a caption value nor a parent name, so no node is begun
    /// for such a bookmark. A node with a parent name but no caption still gets an info with a null
    /// Caption. OutlineBookmarkBuilder then gives it no outline entry of its own.
    /// </summary>
    public static BookmarkInfo Create(ScriptStringValue value, string name, string parentName)
    {
      string caption = null;
      if (value != null)
      {
        caption = value.Value;
      }

      if (caption == null &&
        string.IsNullOrEmpty(parentName))
      {
        return null;
      }
      else
      {
        BookmarkInfo info;

        info = new BookmarkInfo();
        info.Name = name;
        info.Caption = caption;
        info.ParentName = parentName;

        return info;
      }
    }
  }

  internal abstract class BookmarkBuilder
  {
    /// <summary>
    /// The root has no Info and no LinkTarget of its own. Process uses reference equality with
    /// CurrentNode to tell whether any target is open.
    /// </summary>
    public BookmarkNode RootNode;
    public BookmarkNode CurrentNode;

    public BookmarkBuilder()
    {
      RootNode = new BookmarkNode();
      CurrentNode = RootNode;
    }

    protected abstract void AttachNode(BookmarkNode node, C1LinkTargetBase target);

    protected abstract string CreateBookmarkName();

    /// <summary>
    /// Reuses element.Render.Bookmark when it is set. Otherwise it asks the subclass for a new name
    /// and stores it there, so later calls for the same render return the same name.
    /// </summary>
    private string GetBookmarkName(LayoutElement element)
    {
      if (element.Render.Bookmark != null)
      {
        return element.Render.Bookmark;
      }

      string name = CreateBookmarkName();
      element.Render.Bookmark = name;
      return name;
    }

    /// <summary>
    /// Walks a cached subtree depth-first and calls AttachNode with each node's own stored
    /// LinkTarget. Only the top level is re-parented when reparent is true; deeper nodes keep their
    /// existing Parent links. Each parent is attached before its children, which
    /// OutlineBookmarkBuilder relies on because a child's outline entry is added to its parent's
    /// OutlineNode.
    /// </summary>
    private void AttachNodes(BookmarkNode parent, BookmarkNodeList nodes, bool reparent)
    {
      {
        var list = nodes;
        int count = list.Count;
        for (int i = 0; i < count; i++)
        {
          BookmarkNode node = list[i];

          if (reparent)
          {
            node.Parent = parent;
            parent.Children.Add(node);
          }

          AttachNode(node, node.LinkTarget);

          if (node.Children.Count > 0)
          {
            AttachNodes(node, node.Children, false);
          }
        }
      }
    }

    /// <summary>
    /// An element with a Context (a BookmarkInfo) is wrapped in a BeginTarget/EndTarget pair, so
    /// everything beneath it nests under its node. Non-frame elements recurse into their children.
    /// Frame elements instead splice in their cached tree and then clear the cache.
    /// </summary>
    private void ProcessElement(LayoutElement element)
    {
      if (element.Context != null)
      {
        BeginTarget(element.Context, new C1LinkTarget(null, GetBookmarkName(element)));
      }

      FrameElement frame = element as FrameElement;
      if (frame == null)
      {
        if (element.HasChildren)
        {
          {
            var children = element.Children;
            int count = children.Count;
            for (int i = 0; i < count; i++)
            {
              LayoutElement child = children[i];

              ProcessElement(child);
            }
          }
        }
      }
      else
      {
        AttachNodes(CurrentNode, frame.Cache.RootNode.Children, true);
        frame.Cache = null;
      }

      if (element.Context != null)
      {
        EndTarget();
      }
    }

    /// <summary>
    /// Searches the node itself, then its direct children from last to first, then each ancestor
    /// walking upward. If nothing matches, the upward walk stops at the node whose Parent is null,
    /// normally the root, and returns it without checking its name. An unknown parent name
    /// therefore falls back to the top of the tree.
    /// </summary>
    protected BookmarkNode FindTarget(BookmarkNode node, string name)
    {
      if (node.Info != null && node.Info.Name == name)
      {
        return node;
      }
      else
      {
        {
          for (int i = node.Children.Count - 1; i >= 0; i--)
          {
            if (node.Children[i].Info.Name == name)
            {
              return node.Children[i];
            }
          }
        }

        BookmarkNode current;
        current = node;

        while (current.Parent != null)
        {
          if (current.Info.Name == name)
          {
            return current;
          }

          current = current.Parent;
        }

        return current;
      }
    }

    /// <summary>
    /// Example: CurrentNode is A and info.ParentName names A's parent P. The new node goes under P,
    /// but its Previous still points to A, so EndTarget returns to A rather than P.
    /// </summary>
    public void BeginTarget(BookmarkInfo info, C1LinkTargetBase target)
    {
      BookmarkNode parent;

      if (!string.IsNullOrEmpty(info.ParentName))
      {
        parent = FindTarget(CurrentNode, info.ParentName);
      }
      else
      {
        parent = CurrentNode;
      }

      BookmarkNode node;
      node = new BookmarkNode();

      node.Info = info;
      node.Parent = parent;

      parent.Children.Add(node);

      AttachNode(node, target);

      node.Previous = CurrentNode;
      CurrentNode = node;
    }

    public void EndTarget()
    {
      CurrentNode = CurrentNode.Previous;
    }

    /// <summary>
    /// Starting at CurrentNode and walking up, each node whose LinkTarget is still null gets one
    /// shared target that points at this element. The walk stops at the first node that already has
    /// a target, and any outline entries get the same target. Open bookmarks without a target so
    /// resolve to the first element processed beneath them.
    /// </summary>
    public void Process(LayoutElement element)
    {
      if (!ReferenceEquals(CurrentNode, RootNode))
      {
        C1LinkTargetBase target = null;

        for (BookmarkNode node = CurrentNode; node != null && node.LinkTarget == null; node = node.Parent)
        {
          if (target == null)
          {
            target = new C1LinkTarget(null, GetBookmarkName(element));
          }

          node.LinkTarget = target;

          if (node.OutlineNode != null)
          {
            node.OutlineNode.LinkTarget = target;
          }
        }
      }

      ProcessElement(element);
    }
  }

  internal class OutlineBookmarkBuilder : BookmarkBuilder
  {
    /// <summary>
    /// Assigned by the caller; CreateBookmarkName and AttachNode both dereference it.
    /// </summary>
    public C1FlexReport Report;

    protected override string CreateBookmarkName()
    {
      return Report.NextUniqueName();
    }

    /// <summary>
    /// Only nodes with a caption get an outline entry. It is added under the parent's outline
    /// entry, or at the document's top level when the parent has none. A captionless node takes
    /// over its parent's OutlineNode, so its children attach to that entry; its LinkTarget is not
    /// set here.
    /// </summary>
    protected override void AttachNode(BookmarkNode node, C1LinkTargetBase target)
    {
      OutlineNode outline = null;

      if (node.Info.Caption != null)
      {
        outline = new OutlineNode();
        outline.Caption = node.Info.Caption;

        node.LinkTarget = target;
        outline.LinkTarget = target;
      }

      if (outline != null)
      {
        node.OutlineNode = outline;

        if (node.Parent.OutlineNode == null)
        {
          Report.Document.Outlines.Add(outline);
        }
        else
        {
          node.Parent.OutlineNode.Children.Add(outline);
        }
      }
      else
      {
        node.OutlineNode = node.Parent.OutlineNode;
      }
    }
  }

  internal class LinkBookmarkBuilder : BookmarkBuilder
  {
    public C1FlexReport Report;

    public LinkBookmarkBuilder(C1FlexReport report)
    {
      Report = report;
    }

    protected override string CreateBookmarkName()
    {
      return Report.NextUniqueName();
    }

    /// <summary>
    /// Records the target only; no outline entries are created.
    /// </summary>
    protected override void AttachNode(BookmarkNode node, C1LinkTargetBase target)
    {
      node.LinkTarget = target;
    }

    /// <summary>
    /// Adds an outline entry of a sub-report under the current entry.
    /// </summary>
    public void AddBookmark(BookmarkInfo info, C1LinkTargetBase target)
    {
      BeginTarget(info, target);
      EndTarget();
    }

    /// <summary>
    /// Starts the entries of a new page fragment of the sub-report at the top level.
    /// </summary>
    public void NewPage()
    {
      CurrentNode = RootNode;
    }
  }
}
