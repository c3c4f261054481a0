/*
 * Row type for XML axis views: a ChainedItem linking a parent row to one selected child node,
 * whose ParentRow is the row itself.
 */
using System.Xml.Linq;
using C1.LiveLinq.LiveViews;

internal class NodeRow<TParent, TChild> : ChainedItem<TParent, TChild>
  where TParent : XContainer
  where TChild : XObject
{
  internal NodeRow(Row<TParent> parent, TChild item, NodeViewBase<TParent, TChild> view)
    : base(parent, item, view)
  {
  }

  internal override ViewRow ParentRow()
  {
    return this;
  }
}
