/*
 * Exposes one fixed XML container as a one-row view. The constructor subscribes to the container's
 * change notifications. Each notification is re-raised as a change on that single row at index 0.
 * The row set never changes, so maintenance and rebuilding are no-ops, and count, ordinals and
 * enumeration are fixed to that row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.LiveViews.Xml;
using C1.LiveLinq.Optimization.LogicalOperators;

[NoStateTracking]
internal sealed class SingleItemView<TElement> : ViewImpl<TElement> where TElement : System.Xml.Linq.XContainer
{
    internal readonly DataViewRow<TElement> singleItem;
    private readonly Func<TElement> _createItem;
    private ChangeSubscription<NodeChangeArgs> _elementEventSubscriber;

    public override OperatorType OpType
    { get { return OperatorType.Relation; } }

    public SingleItemView(TElement element, Func<TElement> createItem, bool wantHistoryLogs)
        : base(wantHistoryLogs)
    {
        this.singleItem = new DataViewRow<TElement>(element, this);
        this._createItem = createItem;

        // Subscribed once per view instance; Clone builds a new view, which makes its own
        // subscription.
        this._elementEventSubscriber = XmlExtensions.GetLiveAnnotation(element).Changes.Subscribe(new ChangeHandler<NodeChangeArgs>(this.HandleNodeChanged));
    }

    private void OnElementChanged(NodeChangeArgs info)
    {
        // The record is marked Added at index 0 and carries the original change info;
        // EnsureInitialized(false) runs before listeners are told.
        ChangeRecord<TElement> args = new ChangeRecord<TElement>(singleItem, ChangeKind.Added, 0, info);
        this.EnsureInitialized(false);
        this.OnChanged(args);
    }

    protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath path)
    {
        return null;
    }

    protected override IEnumerable<TElement> CreateQuery()
    {
        // The query is that one item, so the view always has exactly one row.
        return Sequence.Once<TElement>(this.singleItem.Item);
    }

    internal override ViewImpl<TElement> Clone(bool wantHistoryLogs)
    {
        return new SingleItemView<TElement>(this.singleItem.Item, this._createItem, wantHistoryLogs);
    }

    public override bool IsDeletedStateAvailable { get { return true; } }
    protected override int GetCount()
    { return 1; }

    public override Visibility Type { get { return Visibility.Hidden; } }
    public override bool Maintain(bool flushOnUpdateMode)
    { return false; }
    internal override bool MaintainFromLogs()
    { return false; }
    protected override void RebuildCore()
    { }
    public override void RebuildRecursive()
    { }
    protected override IEnumerator<Row<TElement>> GetEnumeratorCore()
    { return new SingleEnumerator<Row<TElement>>(this.singleItem); }
    public override ViewOrder Order { get { return ViewOrder.Preserved; } }
    /// <summary>
    /// Row lookup compares by reference; item lookup uses ==, which for these class-constrained XML
    /// types is reference equality too.
    /// </summary>
    public override int IndexOf(Row<TElement> element)
    { return (object)element == (object)this.singleItem ? 0 : -1; }
    public override int IndexOf(TElement document)
    { return this.singleItem.Item == document ? 0 : -1; }
    public override bool SupportsItemOrdinals { get { return true; } }
    public override Func<TElement> CreateNewItem { get { return this._createItem; } }
    /// <summary>
    /// Only ordinal 0 exists; any other value throws IndexOutOfRangeException.
    /// </summary>
    public override Row<TElement> this[int ordinal]
    { get {if (ordinal == 0) return singleItem; else throw new IndexOutOfRangeException();} }
    internal override void ValidateAnyway(bool suppressItemValidation)
    {
        return; // nothing to do here
    }
    
    protected override System.ComponentModel.PropertyDescriptorCollection CreateItemPropertyCollection()
    {
        return PropertyDescriptorCollection.Empty;
    }

    internal override void OnRowUnpinning(ViewRow element)
    {
        // Unpinning is reported as a Custom change on the item, through the same path as tree
        // notifications.
        this.OnElementChanged(new NodeChangeArgs(this.singleItem.Item, ScanMode.Custom));
    }

    private void HandleNodeChanged(object sender, NodeChangeArgs e)
    {
        this.OnElementChanged(e);
    }
}
