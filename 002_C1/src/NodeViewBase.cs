/*
 * Base for live views that expose, for each row of a parent view, the XML nodes an axis selects
 * beneath it. The axis does the selecting, creating and removing of nodes and is given this view
 * as its editor, while derived classes store rows per parent through GetRowsFor, RemoveRow and
 * RemoveRowsWhere. Parent-level change logs arrive in ApplyLog and are routed by ApplyChange to
 * refresh, resubscribe, drop or rebuild rows. Changes inside a parent's nodes reach
 * HandleNodeChange through a subscription manager that exists only when the source view lacks
 * NoStateTracking. Adding, deleting and clearing edit the XML tree itself rather than the row
 * lists.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews;
using static C1.LiveLinq.LiveViews.ViewImpl;
using C1.LiveLinq.LiveViews.Xml;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;

[NoStateTracking]
internal abstract class NodeViewBase<TParent, TChild> : UnaryView<TParent, TChild>
    where TParent : XContainer
    where TChild : XObject
{
  /// <summary>
  /// Axis that selects, creates and removes child nodes for a parent item.
  /// </summary>
  protected readonly XAxis<TParent, TChild> source;
  /// <summary>
  /// Null when the source view is marked NoStateTracking. Every use checks for null first, and
  /// IsStateless reports that case.
  /// </summary>
  private SubscriptionManager<TParent> _subscriptions;

  internal abstract IList<NodeRow<TParent, TChild>> GetRowsFor(Row<TParent> parent);

  public abstract bool RemoveRow(Row<TParent> parent, TChild item);

  internal abstract void RemoveRowsWhere(Row<TParent> parent, Predicate<NodeRow<TParent, TChild>> predicate);

  private bool IsStateless
  {
    get
    {
      // Initialization must run first because _subscriptions is only set during Initialize.
      EnsureInitialized(false);
      return _subscriptions == null;
    }
  }

  public override OperatorType OpType
  {
    get
    {
      return OperatorType.Other;
    }
  }

  protected NodeViewBase(UnaryViewArguments<TParent> args, XAxis<TParent, TChild> source)
    : base(args.DestroyOrder())
  {
    this.source = source;
    // The axis gets its back reference to this view before any rows exist.
    source.Editor = this;
  }

  protected override void Initialize()
  {
    // The attribute is looked up on the source view's runtime type, inherited declarations
    // included.
    if (!Entries.Source.GetType().IsDefined(typeof(NoStateTrackingAttribute), true))
    {
      _subscriptions = new SubscriptionManager<TParent>(HandleNodeChange);
    }
    base.Initialize();
  }

  protected override IEnumerable<TChild> CreateQuery()
  {
    return GetItems();
  }

  private IEnumerable<TChild> GetItems()
  {
    foreach (TParent parent in Entries.Source.AsItems())
    {
      foreach (TChild child in source.SelectNodes(parent))
      {
        yield return child;
      }
    }
  }

  public override bool IsDeletedStateAvailable { get { return true; } }

  protected override PropertyDescriptorCollection CreateItemPropertyCollection()
  {
    return PropertyDescriptorCollection.Empty;
  }

  protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath propGetter)
  {
    return null;
  }

  internal NodeRow<TParent, TChild> CreateRow(Row<TParent> parent, TChild obj)
  {
    return new NodeRow<TParent, TChild>(parent, obj, this);
  }

  /// <summary>
  /// Appends the axis selection to the parent's existing list without clearing it, so stale rows
  /// must be removed first, as ResetRow does.
  /// </summary>
  public void RefreshRow(Row<TParent> rootNode)
  {
    this.AddRows(rootNode, source.SelectNodes(rootNode.Item));
  }

  public void AddRows(Row<TParent> rootNode, IEnumerable<TChild> children)
  {
    IList<NodeRow<TParent, TChild>> list = this.GetRowsFor(rootNode);
    foreach (TChild child in children)
    {
      AddRow(list, rootNode, child);
    }
  }

  public void AddRow(Row<TParent> parent, TChild child)
  {
    AddRow(GetRowsFor(parent), parent, child);
  }

  private void AddRow(ICollection<NodeRow<TParent, TChild>> list, Row<TParent> parent, TChild child)
  {
    NodeRow<TParent, TChild> item = CreateRow(parent, child);
    int listCount = list.Count;
    list.Add(item);
    // The ordinal is the row's position within its parent's list, read before the add: a parent
    // already holding 2 rows gives the new row ordinal 2.
    OnChanged(item, ChangeKind.None, listCount);
    OnRowAdded();
  }

  protected virtual void OnRowAdded()
  {
  }

  private void RemoveFromCache(Row<TParent> rootNode)
  {
    // Drops every cached row whose Parent is this exact parent row.
    RemoveRowsWhere(rootNode, row => ReferenceEquals(row.Parent, rootNode));
  }

  internal NodeRow<TParent, TChild> FindRow(Row<TParent> rootNode, TChild item, out int index)
  {
    IList<NodeRow<TParent, TChild>> list = GetRowsFor(rootNode);
    for (int i = 0; i < list.Count; i++)
    {
      if (ReferenceEquals(list[i].Item, item))
      {
        index = i;
        return list[i];
      }
    }
    index = -1;
    return null;
  }

  /// <summary>
  /// A view that tracks state hears of changes inside a parent's node through that node's
  /// annotation; a rebuild makes the parent rows afresh, so each is (re)subscribed here.
  /// </summary>
  protected void TrackParent(Row<TParent> parent)
  {
    if (_subscriptions == null)
      return;
    _subscriptions.Unsubscribe(parent);
    _subscriptions.Subscribe(parent);
  }

  protected void FlushStates()
  {
    if (_subscriptions != null) _subscriptions.UnsubscribeAll();
  }

  private void HandleNodeChange(Row<TParent> parent, NodeChangeArgs nodeChange)
  {
    // Custom mode discards and reselects all of the parent's rows. Any other mode is passed to the
    // axis's Visit.
    if (nodeChange.Mode == ScanMode.Custom)
    {
      ResetRow(parent);
      return;
    }

    source.Visit(parent, nodeChange);
  }

  protected void ResetRow(Row<TParent> rootNode)
  {
    RemoveFromCache(rootNode);
    RefreshRow(rootNode);
  }

  private void ApplyChange(ChangeRecord<TParent> change, NodeChangeArgs nodeChange)
  {
    switch (change.ChangeType)
    {
      // None selects the parent's children and subscribes the parent when state is tracked.
      case ChangeKind.None:
        RefreshRow(change.Source);
        if (_subscriptions != null) _subscriptions.Subscribe(change.Source);
        break;
      case ChangeKind.Added:
        // Without subscriptions nothing else forwards node changes, so the change is passed to
        // HandleNodeChange here; with subscriptions it is ignored.
        if (IsStateless) HandleNodeChange(change.Source, nodeChange);
        break;
      case ChangeKind.Changed:
        RemoveFromCache(change.Source);
        RefreshRow(change.Source);
        break;
      case ChangeKind.Removed:
        RemoveFromCache(change.Source);
        if (_subscriptions != null) _subscriptions.Unsubscribe(change.Source);
        break;
      case ChangeKind.Moved:
        // A moved parent triggers a full rebuild rather than a local update.
        Rebuild();
        break;
      default:
        throw new ArgumentOutOfRangeException();
    }
  }

  protected virtual void AssignOrdinal(Row<TChild> row, ref int ordinal)
  {
  }

  private ChangeRecord<TChild> CreateChildrenChange(Row<TChild> row, NodeChangeArgs changeArgs, int? ordinal)
  {
    // A missing ordinal becomes -1, which AssignOrdinal may replace when item ordinals are
    // requested.
    int ordinalActual = ordinal.GetValueOrDefault(-1);
    if (_provideItemOrdinals)
    {
      AssignOrdinal(row, ref ordinalActual);
    }
    return new ChangeRecord<TChild>(row, ChangeKind.Added, ordinalActual, changeArgs);
  }

  internal void RaiseChange(Row<TChild> row, NodeChangeArgs changeArgs, int? ordinal)
  {
    var sourceChange = CreateChildrenChange(row, changeArgs, ordinal);
    OnChanged(sourceChange);
  }

  protected override void ApplyLog(ChangeSet<TParent> changeSet)
  {
    foreach (ListChangeRow<TParent> change in changeSet)
    {
      var nested = change.Value as NestedCollection;
      // Only in stateless mode is a NestedCollection split into its individual node changes.
      // Otherwise the value is cast with as, so a value of another type arrives as null.
      if (nested == null || !IsStateless)
      {
        ApplyChange(change, change.Value as NodeChangeArgs);
      }
      else
      {
        foreach (NodeChangeArgs nodeChange in NodeChangeHelper.Flatten(nested))
        {
          ApplyChange(change, nodeChange);
        }
      }
    }
  }

  private TParent GetLastParent()
  {
    // Null rows in the source are skipped, and with no remaining row the result is null.
    Row<TParent> last = Entries.Source.LastOrDefault(row => row != null);
    if (last == null)
      return default(TParent);
    return last.Item;
  }

  public override bool CanAddNew
  {
    get
    {
      // Adding needs an axis that marks its selection as unique, plus either an existing parent
      // item or a source that can add one.
      return source.IsUniqueSelection && (GetLastParent() != null || Entries.Source.CanAddNew);
    }
  }

  protected override void AddNewCore(ItemAddingOutput args)
  {
    TParent parent = GetLastParent();
    if (parent == null)
    {
      // With no parent yet, one is created in the source view first, and a null result stops the
      // add with an exception.
      parent = Entries.CreateItemUnpinned(args).Item;
      if (parent == null)
        throw new InvalidOperationException(EMLiveViews.XmlAdditionTargetIsNull);
    }
    var newItem = source.CreateNode();
    parent.Add(newItem);
    // If the add is cancelled, the new node is taken back out of the tree.
    args.Cancel += () => newItem.RemoveNode();
  }

  public override bool CanDelete
  {
    get
    {
      return true;
    }
  }

  public override void Delete(ViewRow item)
  {
    ((Row<TChild>)item).Item.RemoveNode();
  }

  public override bool CanClear
  {
    get
    {
      return true;
    }
  }

  public override void Clear()
  {
    // Removals run under deferred maintenance, and if DeferredMaintenance is still set once the
    // scope ends, the view is rebuilt.
    using (DeferMaintenance())
    {
      foreach (Row<TParent> item in Entries.Source)
      {
        source.RemoveNodes(item.Item);
      }
    }
    if (DeferredMaintenance)
    {
      this.Rebuild();
    }
  }

  internal override void OnRowUnpinning(ViewRow item)
  {
    var row = item as NodeRow<TParent, TChild>;
    // Unpinning raises an Added change for the row with Custom scan mode and no ordinal.
    var changeArgs = new NodeChangeArgs(row.Item, ScanMode.Custom);
    RaiseChange(row, changeArgs, default(int?));
  }
}
