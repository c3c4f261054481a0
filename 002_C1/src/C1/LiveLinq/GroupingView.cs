/*
 * Groups the rows of a source view by a key function, exposing one GroupRow per key whose
 * container (an IGroupView) holds the source rows with that key. The containers come from
 * CreateImpl: a ChildGroupView, which reuses source rows as element rows, when Subindexes is the
 * identity, and an EditableItemView otherwise. A full rebuild goes through CreateQuery, while
 * incremental updates arrive as change sets in ApplyLog, and GroupRow.NotifyGroupChanged calls
 * RouteChange to move items whose key has changed. The rowsByKey map, keyed by source row, records
 * which group row holds each item; AddRowItem and RemoveRowItem keep it in step with the
 * containers. GroupViewFrontEnd forwards row-adding events from a group's row collection to the
 * owning grouping view's row collection.
 */
namespace C1.LiveLinq
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Linq;
  using C1.LiveLinq.Expressions;
  using C1.LiveLinq.Listeners;
  using C1.LiveLinq.LiveViews;
  using C1.LiveLinq.Metadata;
  using C1.LiveLinq.Optimization.LogicalOperators;

  internal abstract partial class GroupingView<TSource, TKey, TElement> : UnaryView<TSource, GroupView<TKey, TElement>>, IIndexManager<TSource, TKey, TElement>, IKeyedNode, ISingleSourceNode, IOperatorNode, IQueryNode
  {
    /// <summary>
    /// Key function; besides computing keys, its expression sets Owner, ResultInfo,
    /// PrimaryKeySelector, Keys and the used-expression list.
    /// </summary>
    protected readonly Function<TSource, TKey> keySelector;
    /// <summary>
    /// Element projection; whether it is the identity decides the container type, and Descriptors
    /// and Status are derived from it.
    /// </summary>
    private FunctionView<TSource, TElement> subindexes;
    /// <summary>
    /// One entry per source row, mapping it to the group row currently holding it; ValidateAnyway
    /// checks that its count equals the source count.
    /// </summary>
    protected Dictionary<Row<TSource>, GroupRow<TSource, TKey, TElement>> rowsByKey;
    private IPropertyProvider resultInfo;
    protected static readonly bool TraceEnabled = Trace.IsEnabledFor(typeof(GroupingView<,,>));
    private ViewRowPropertyDescriptor owner;
    private TypedDescriptorCollection status;
    private PropertyDescriptorCollection descriptors;
    /// <summary>
    /// While nonzero, TryRemoveEmptyRow removes no rows.
    /// </summary>
    internal int rebuildDepth;

    public FunctionView<TSource, TElement> Subindexes
    {
      get { return this.subindexes; }
      private set { this.subindexes = value; }
    }

    /// <summary>
    /// Finds the row for a key, creating it when create is true, and returns its position through
    /// ordinal; ApplyLog and AddToGroup always pass create true.
    /// </summary>
    protected abstract GroupRow<TSource, TKey, TElement> GetRow(TKey key, bool create, bool raiseEvents, out int ordinal);
    protected abstract bool TryRemoveRow(GroupRow<TSource, TKey, TElement> row, int ordinal);

    protected GroupingView(UnaryViewArguments<TSource> arguments, Function<TSource, TKey> keySelector, FunctionView<TSource, TElement> subindexes)
      : base(arguments.DestroyOrder())
    {
      this.keySelector = keySelector;
      this.Subindexes = subindexes;
    }

    /// <summary>
    /// The map is created here rather than in the constructor, so it exists before base.Initialize
    /// runs.
    /// </summary>
    protected override void Initialize()
    {
      this.rowsByKey = new Dictionary<Row<TSource>, GroupRow<TSource, TKey, TElement>>();

      // When the key selector is a property path, Owner becomes the source property of that name;
      // otherwise Owner stays null.
      var path = PropertyPath.FromLambda(this.keySelector.Expression);
      if (path != null)
        this.Owner = this.Entries.View2.Properties[path.Name];

      base.Initialize();
      this.Entries.View2.Log.Reopen();
    }

    public override IPropertyProvider ResultInfo
    {
      get
      {
        // Built once on first read and cached.
        if (this.resultInfo == null)
          this.resultInfo = new ResultInfoAdapter(this.keySelector, this.Entries.View2.ResultInfo, this.ItemProperties);
        return this.resultInfo;
      }
    }

    public ViewRowPropertyDescriptor Owner
    {
      get { return this.owner; }
      set { this.owner = value; }
    }

    protected override PropertyDescriptorCollection CreateItemPropertyCollection()
    {
      // Each group item exposes exactly two properties, Key and Content.
      return new PropertyDescriptorCollection(
        new PropertyDescriptor[]
        {
          GroupView<TKey, TElement>.KeyDescriptor,
          GroupView<TKey, TElement>.ContentDescriptor
        });
    }

    public override PropertyDescriptor DefaultPublicProperty
    {
      get { return this.PublicProperties["Content"]; }
    }

    public override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollections()
    {
      return this.Entries.View2.PublicProperties.Cast<PropertyDescriptor>();
    }

    protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath path)
    {
      return null;
    }

    public TypedDescriptorCollection Status
    {
      get
      {
        if (this.status == null)
        {
          // Built once: one binding per descriptor, rewritten by Subindexes.Transform, then turned
          // into row properties.
          var bindings = this.Descriptors.Cast<PropertyDescriptor>().Select(descriptor => new PropertyBinding(PropertyPath.FromDescriptor(descriptor))).ToArray();
          this.Subindexes.Transform(bindings);
          this.status = PropertyDescriptorExtensions.CreateRowProperties(this.Descriptors, bindings);
        }
        return this.status;
      }
    }

    public PropertyDescriptorCollection Descriptors
    {
      get
      {
        if (this.descriptors == null)
          this.descriptors = this.Subindexes.GetDefaultProperties();
        return this.descriptors;
      }
    }

    internal override bool MarkRowsAsDetachedBeforeRebuild
    {
      get { return false; }
    }

    internal override bool ProducesNewRows
    {
      get { return true; }
    }

    public override OperatorType OpType
    {
      get { return OperatorType.Grouping; }
    }

    public override bool IsDeletedStateAvailable
    {
      get { return true; }
    }

    protected override IEnumerable<GroupView<TKey, TElement>> CreateQuery()
    {
      // Full rebuild: every source row is keyed through Find and each distinct key gets one filled
      // group. For keys A, B, A this yields group A with two rows and group B with one, in order
      // of first appearance.
      return this.Entries.View2.AsRowSequence().Cast<Row<TSource>>().GroupBy(this.GetSourceKey).Select(this.CreateGroupFromGrouping);
    }

    private TKey GetSourceKey(Row<TSource> item)
    {
      return this.Find(item.Item);
    }

    public TKey Find(TSource item)
    {
      try
      {
        return this.keySelector.Invoke(item);
      }
      catch (Exception ex)
      {
        // Selector failures surface as InvalidOperationException naming the item, with the
        // original exception as inner exception.
        throw new InvalidOperationException(EMCommon.ac.InvariantFormat(item), ex);
      }
    }

    private GroupView<TKey, TElement> CreateGroupFromGrouping(IGrouping<TKey, Row<TSource>> grouping)
    {
      return this.CreateGroup(grouping.Key, grouping);
    }

    private TKey GetChangeKey(ListChangeRow<TSource> change)
    {
      return this.GetKey(change.Source);
    }

    public TKey GetKey(Row<TSource> item)
    {
      return this.Find(item.Item);
    }

    /// <summary>
    /// Called by NotifyGroupChanged for each item of a row. The key is recomputed from the item; if
    /// the row still matches, nothing happens, otherwise the item leaves this row and joins the row
    /// for the new key, which GetRow creates if needed.
    /// </summary>
    internal void RouteChange(Row<TSource> item, GroupRow<TSource, TKey, TElement> row, int ordinal)
    {
      // Rows flagged IsReplacingItem on either side are not moved.
      if (item.IsReplacingItem || row.IsReplacingItem)
      {
        return;
      }
      TKey key = this.GetKey(item);
      if (row.KeyEquals(key))
      {
        return;
      }
      this.RemoveRowItem(row, ordinal, item, item.Item);
      // A pin on either the item or the row keeps an emptied row in place.
      if (!item.HasPins && !row.HasPins)
        this.TryRemoveEmptyRow(row, ordinal);
      this.AddToGroup(key, item);
    }

    private bool TryRemoveEmptyRow(GroupRow<TSource, TKey, TElement> row, int ordinal)
    {
      // Short-circuiting means TryRemoveRow is only called for an empty container outside a
      // rebuild.
      return this.rebuildDepth == 0 && row.Container.Count == 0 && this.TryRemoveRow(row, ordinal);
    }

    /// <summary>
    /// Changes are grouped by the key computed from each source row's current item, and the row for
    /// that key is fetched or created before its changes are applied. None adds a new item; Added
    /// and Changed concern an item already mapped to some row.
    /// </summary>
    protected override void ApplyLog(ChangeSet<TSource> changes)
    {
      foreach (var group in changes.GroupBy(this.GetChangeKey))
      {
        int ordinal;
        var row = this.GetRow(group.Key, true, true, out ordinal);
        foreach (var change in group)
          switch (change.ChangeType)
          {
            case ChangeKind.None:
              this.AddRowItem(row, ordinal, change.Source);
              break;
            case ChangeKind.Added:
            case ChangeKind.Changed:
              int oldOrdinal;
              // The current row comes from rowsByKey, so it may differ from the row for the new
              // key.
              var oldRow = this.FindRow(change.Source, out oldOrdinal);
              // Only Changed carries a value; Added passes default.
              var newValue = change.ChangeType == ChangeKind.Changed ? change.TypedValue : default(TSource);
              oldRow.Container.UpdateItem(change.Source, change.ChangeType == ChangeKind.Changed, newValue);
              // When the group is unchanged, or either row is flagged IsReplacingItem, the item stays where it
              // is and only a change notice is raised for its group.
              if (!ReferenceEquals(row, oldRow) && !change.Source.IsReplacingItem && !oldRow.IsReplacingItem)
              {
                // For Added the row's current item is passed as the removed value, for Changed the
                // change's TypedValue.
                this.RemoveRowItem(oldRow, oldOrdinal, change.Source, change.ChangeType == ChangeKind.Added ? change.Source.Item : change.TypedValue);
                if (!oldRow.HasPins && !change.Source.HasPins && !change.Metadata.HasPins && this.TryRemoveEmptyRow(oldRow, oldOrdinal))
                  ordinal = this.IndexOf(row);
                this.AddRowItem(row, ordinal, change.Source);
              }
              else
                this.OnChanged(oldRow, ChangeKind.Added, oldOrdinal);
              break;
            case ChangeKind.Removed:
              // Removes from the row found through rowsByKey, which need not be the row for this
              // key; an unmapped item is ignored.
              this.RemoveItem(change.Source, change.TypedValue);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }

        // The row was fetched with create true, so if every change in the group removed or moved
        // items away, the possibly new row is dropped again here.
        this.TryRemoveEmptyRow(row, ordinal);
      }
    }

    /// <summary>
    /// Hook for correcting an ordinal before use; empty here. FindRow, AddRowItem and RemoveRowItem
    /// call it.
    /// </summary>
    protected virtual void AdjustOrdinal(GroupRow<TSource, TKey, TElement> row, ref int ordinal)
    {
    }

    protected IGroupView<TSource, TKey, TElement> CreateImpl(TKey key)
    {
      IGroupView<TSource, TKey, TElement> result;
      IGroupView<TSource, TKey, TElement> created;
      if (!this.Subindexes.IsIdentity)
        created = new EditableItemView<TSource, TKey, TElement>(this, key);
      else
        created = new ChildGroupView<TSource, TKey, TElement>(this, key);
      result = created;
      // Each container is initialized with false before it is handed out.
      result.EnsureInitialized(false);

      return result;
    }

    protected GroupView<TKey, TElement> CreateGroup(TKey key)
    {
      IGroupView<TSource, TKey, TElement> impl;
      return this.CreateGroup(key, out impl);
    }

    protected GroupView<TKey, TElement> CreateGroup(TKey key, out IGroupView<TSource, TKey, TElement> impl)
    {
      impl = this.CreateImpl(key);
      return impl.Wrapper;
    }

    /// <summary>
    /// Used by CreateQuery to build a group already filled with its rows.
    /// </summary>
    protected GroupView<TKey, TElement> CreateGroup(TKey key, IEnumerable<Row<TSource>> sources)
    {
      IGroupView<TSource, TKey, TElement> impl;
      var group = this.CreateGroup(key, out impl);
      // Fills the new group with the given rows. This relies on AddItem being called with true.
      foreach (var source in sources)
        impl.AddItem(source, true);
      return group;
    }

    protected GroupRow<TSource, TKey, TElement> FindRow(Row<TSource> item, out int ordinal)
    {
      // Stays -1 when the item is not mapped, in which case null is returned.
      ordinal = -1;
      GroupRow<TSource, TKey, TElement> row;
      if (this.rowsByKey.TryGetValue(item, out row))
        this.AdjustOrdinal(row, ref ordinal);
      return row;
    }

    protected void ReleaseRow(IGroupView<TSource, TKey, TElement> group, int ordinal)
    {
      // Wrapper2 is set by the GroupRow constructor; if the cast fails, null is passed on.
      var row = group.Wrapper2 as GroupRow<TSource, TKey, TElement>;
      this.TryRemoveRow(row, ordinal);
    }

    protected bool IsRowCurrent(GroupRow<TSource, TKey, TElement> row, int ordinal)
    {
      // When Type is Shown, any row counts as current; otherwise the ordinal must be in range and
      // point to this very row instance.
      if (this.Type == Visibility.Shown)
        return true;
      return ordinal >= 0 && ordinal < this.Count && ReferenceEquals(this[ordinal], row);
    }

    protected GroupRow<TSource, TKey, TElement> NewRow(TKey key)
    {
      // The GroupRow constructor links the new container back to the row.
      return new GroupRow<TSource, TKey, TElement>(this.CreateImpl(key), this);
    }

    protected void AddRowItem(GroupRow<TSource, TKey, TElement> row, int ordinal, Row<TSource> item)
    {
      this.AdjustOrdinal(row, ref ordinal);
      try
      {
        // The map entry is added first, so a duplicate source row throws before the container is
        // touched.
        this.rowsByKey.Add(item, row);
      }
      catch (ArgumentException)
      {
        throw new InvalidOperationException(EMLiveViews.LiveViewsDuplicatesNotSupported.InvariantFormat(item));
      }
      row.Container.AddItem(item, true);
      // Changes in group content are raised as Added on the group row.
      this.OnChanged(row, ChangeKind.Added, ordinal);
    }

    private void AddToGroup(TKey key, Row<TSource> item)
    {
      int ordinal;
      var row = this.GetRow(key, true, true, out ordinal);
      this.AddRowItem(row, ordinal, item);
    }

    protected bool RemoveItem(Row<TSource> item, TSource value)
    {
      int ordinal;
      var row = this.FindRow(item, out ordinal);
      if (row == null)
      {
        return false;
      }
      return this.RemoveRowItem(row, ordinal, item, value);
    }

    /// <summary>
    /// The map entry is removed and the notice raised only when the container reports the item
    /// removed; otherwise false is returned and the map is left unchanged.
    /// </summary>
    protected bool RemoveRowItem(GroupRow<TSource, TKey, TElement> row, int ordinal, Row<TSource> item, TSource value)
    {
      var container = row.Container;
      this.AdjustOrdinal(row, ref ordinal);
      var removed = container.RemoveItem(item, value);
      if (removed)
      {
        this.rowsByKey.Remove(item);
        this.OnChanged(row, ChangeKind.Added, ordinal);
      }
      return removed;
    }

    internal override void ValidateAnyway(bool suppressItemValidation)
    {
      base.ValidateAnyway(suppressItemValidation);
      // Checks that every source row is mapped and that its mapped container really holds it; an
      // unmapped row makes the indexer throw KeyNotFoundException.
      if (this.Entries.View2.Count != this.rowsByKey.Count)
        Ensure.Fail("Invalid itemGroup map size");
      foreach (var item in this.Entries.View2)
        if (!this.rowsByKey[item].Container.Contains2(item))
          Ensure.Fail("Error in ContainsInternal");
    }

    protected override bool SkipValidationFor(Row<GroupView<TKey, TElement>> row)
    {
      if (base.SkipValidationFor(row))
        return true;
      // A group is skipped when all of its element rows are flagged IsReplacingItem.
      return !row.Item.AsJoinOp<TSource>().AsRowSequence().Cast<Row<TElement>>().Any(item => !item.IsReplacingItem);
    }

    protected override bool MatchesSkippedValidationRow(Row<GroupView<TKey, TElement>> row, GroupView<TKey, TElement> group)
    {
      return Equals(row.Item.Key, group.Key);
    }

    void IIndexManager<TSource, TKey, TElement>.Clear2()
    {
      this.ResetSourceLogs();
    }

    public override void PurgeEmptyGroups()
    {
      // Empty rows are collected with ToList first, because removing them changes the view being
      // enumerated; -1 is passed as the ordinal.
      foreach (GroupRow<TSource, TKey, TElement> row in this.Where(entry => entry.Item.Count() == 0).ToList())
        this.TryRemoveRow(row, -1);
    }

    internal override ViewImpl UpdateTarget
    {
      get { return null; }
    }

    public override void InitUpdaterProperties(PropertyBinding[] bindings)
    {
      // Bindings through a grouping are made non-updatable.
      ViewImpl.MakeNonUpdatable(bindings);
    }

    protected GroupRow<TSource, TKey, TElement> GetRow(TKey key, bool create, bool raiseEvents)
    {
      int ordinal;
      return this.GetRow(key, create, raiseEvents, out ordinal);
    }

    public override Func<GroupView<TKey, TElement>> CreateNewItem
    {
      // New items are groups with the default key.
      get { return this.CreateDefaultGroup; }
    }

    private GroupView<TKey, TElement> CreateDefaultGroup()
    {
      return this.CreateGroup(default(TKey));
    }

    System.Linq.Expressions.LambdaExpression IKeyedNode.SecondaryKeySelector
    {
      get { return this.Subindexes.Function.Expression; }
    }

    System.Linq.Expressions.LambdaExpression IKeyedNode.PrimaryKeySelector
    {
      get { return this.keySelector.Expression; }
    }

    IList<IKeyComponent> IKeyedNode.Keys
    {
      get
      {
        // A grouping has a single, unordered key component built from the key selector.
        IKeyComponent component = new GroupingIndexedSource<TSource, TKey, TElement>.RowKeyComponent<TKey>(this.keySelector, C1.LiveLinq.Order.Unordered);
        return new IKeyComponent[]
        {
          component
        };
      }
    }

    #region Clone

    protected sealed override UnaryView<TSource, GroupView<TKey, TElement>> Clone(UnaryViewArguments<TSource> arguments)
    {
      // A grouping cannot be an update target; otherwise the clone reuses the same key selector.
      if (arguments.IsUpdateTarget)
        throw new InvalidOperationException(EMLiveViews.GroupingCantBeUpdateTarget);
      return Clone(arguments, this.keySelector);
    }

    protected abstract GroupingView<TSource, TKey, TElement> Clone(UnaryViewArguments<TSource> arguments, Function<TSource, TKey> keySelector);

    SourceCollection2 IIndexManager<TSource, TKey, TElement>.Statistics
    {
      get { return this.Listeners; }
    }

    #endregion

    protected override IPropertyChangeListener<GroupView<TKey, TElement>> CreateResulItemListener()
    {
      return PropertyChangeListener<GroupView<TKey, TElement>>.cph;
    }

    protected override List<KeyValuePair<int?, System.Linq.Expressions.LambdaExpression>> GetUsedExpressions()
    {
      var expressions = base.GetUsedExpressions();
      // Adds the key selector and the subindex function expressions to the base list, each passed
      // with 0.
      expressions.Add(0, this.keySelector.Expression);
      expressions.Add(0, this.Subindexes.Function.Expression);
      return expressions;
    }

    /// <summary>
    /// Result metadata for the grouping: whether it is enabled is evaluated once from the key
    /// selector against the source info. When enabled, only the Key path passes the filter check;
    /// GetInfo has no expression to give, and a non-empty path is resolved against element row
    /// properties.
    /// </summary>
    private sealed class ResultInfoAdapter : IPropertyProvider, IFilterCheck
    {
      private readonly bool enabled;
      private readonly PropertyDescriptorCollection properties;

      internal ResultInfoAdapter(Function<TSource, TKey> keySelector, IPropertyProvider sourceInfo, PropertyDescriptorCollection properties)
      {
        this.enabled = LiveViewExtensions.EvaluateWith(keySelector, sourceInfo);
        this.properties = properties;
      }

      bool IFilterCheck.Accepts(PropertyPath path)
      {
        return this.enabled && path.Name == "Key";
      }

      public bool AcceptsIndex(int index)
      {
        return this.IsEnabled;
      }

      public bool IsEnabled
      {
        get { return this.enabled; }
      }

      public ExpressionBase GetInfo(PropertyPath path)
      {
        return null;
      }

      public PropertyDescriptorCollection GetProperties(PropertyPath path)
      {
        if (path.Length == 0)
          return this.properties;
        return ViewBase<TElement>.GetRowProperties(path);
      }
    }

    protected struct RowOrdinal
    {
      public GroupRow<TSource, TKey, TElement> Row;
      public int Ordinal;
    }
  }

  /// <summary>
  /// Row of the grouping view whose item is the container's wrapper; the key is read from the
  /// container.
  /// </summary>
  internal class GroupRow<TSource, TKey, TElement> : Row<GroupView<TKey, TElement>>
  {
    internal bool pendingRemoval;
    public readonly IGroupView<TSource, TKey, TElement> Container;

    public TKey Key
    {
      get { return this.Container.Key; }
    }

    public bool KeyEquals(TKey key)
    {
      // Uses the default equality comparer, so a null key matches a row with a null key.
      return EqualityComparer<TKey>.Default.Equals(key, this.Key);
    }

    internal GroupRow(IGroupView<TSource, TKey, TElement> group, GroupingView<TSource, TKey, TElement> owner)
      : base(group.Wrapper, owner)
    {
      this.Container = group;
      // Back-link from the container to its row, used by ReleaseRow.
      this.Container.Wrapper2 = this;
    }

    internal override ViewRow GetViewRow()
    {
      return null;
    }

    internal override void NotifyGroupChanged()
    {
      GroupingView<TSource, TKey, TElement> view;
      // Only rows owned by a grouping view route their items.
      if ((view = this._view as GroupingView<TSource, TKey, TElement>) == null)
        return;
      // The ordinal is computed once and shared by every RouteChange call.
      int ordinal = view.IndexOf(this);
      // The items are copied with ToList because RouteChange can remove them from this container
      // during the loop.
      foreach (var item in this.Container.AsRowSequence().Cast<Row<TElement>>().Select(this.ToSourceRow).ToList())
      {
        view.RouteChange(item, this, ordinal);
      }
    }

    private Row<TSource> ToSourceRow(Row<TElement> row)
    {
      return this.Container.ToGroupItem(row);
    }
  }

  internal class GroupViewFrontEnd<TSource, TKey, TElement> : ViewFrontEnd<TElement>
  {
    internal GroupViewFrontEnd(ViewImpl<TElement> impl)
      : base(impl)
    {
    }

    override protected void OnRowCollectionInitialized(EventArgs e)
    {
      // When the root view is not a grouping view, the method returns before
      // base.OnRowCollectionInitialized runs.
      var view = ((IViewOwner)this.RootOp).View as GroupingView<TSource, TKey, TElement>;
      if (view == null)
        return;
      var frontEnd = view.FrontEnd;
      // Subscribes at once if the owner's rows are ready; otherwise waits for the owner's
      // RowCollectionInitialized event.
      if (frontEnd.RowCollectionIsInitialized)
        this.SubscribeRowAdding();
      else
        frontEnd.RowCollectionInitialized += this.OnOwnerRowCollectionInitialized;
      base.OnRowCollectionInitialized(e);
    }

    private void OnViewRowAdding(object sender, ViewRowAddingEventArgs e)
    {
      var view = ((IViewOwner)this.RootOp).View as GroupingView<TSource, TKey, TElement>;
      // Forwards the new row to the owning grouping view's row collection; the view is not checked
      // for null here.
      view.FrontEnd.RowCollection.RaiseViewRowAdding(e.Row);
    }

    private void OnOwnerRowCollectionInitialized(object sender, EventArgs e)
    {
      this.SubscribeRowAdding();
    }

    private void SubscribeRowAdding()
    {
      this.RowCollection.ViewRowAdding += this.OnViewRowAdding;
    }
  }

  /// <summary>
  /// Container used when Subindexes is the identity: source rows serve directly as element rows,
  /// converted by casts through object, which give null when the types don't match.
  /// </summary>
  internal class ChildGroupView<TSource, TKey, TElement> : GroupViewBase<TSource, TKey, TElement, Row<TElement>>
  {
    public ChildGroupView(IIndexManager<TSource, TKey, TElement> owner, TKey key)
      : base(owner, key)
    {
    }

    protected override Row<TElement> CreateRow(Row<TSource> source)
    {
      return (object)source as Row<TElement>;
    }

    protected override Row<TSource> ToGroupItem(Row<TElement> row)
    {
      return (object)row as Row<TSource>;
    }

    public override int IndexOf(Row<TSource> source)
    {
      return this.items.IndexOf((object)source as Row<TElement>);
    }

    public override void UpdateItem(Row<TSource> source, bool hasValue, TSource value)
    {
      var row = (object)source as Row<TElement>;
      // Without a value the element default is passed on.
      var newValue = !hasValue ? default(TElement) : (TElement)(object)value;
      this.OnEdited(row, hasValue, newValue, this.GetOrdinal(source, row));
    }

    private int GetOrdinal(Row<TSource> source, Row<TElement> row)
    {
      // Stays -1 unless ordinals are provided; then the row must be present in items or an
      // InvalidOperationException is thrown.
      int ordinal = -1;
      if (this._provideItemOrdinals)
      {
        ordinal = this.items.IndexOf(row);
        if (ordinal == -1)
        {
          throw new InvalidOperationException(EMCommon.al.InvariantFormat(source));
        }
      }
      return ordinal;
    }

    protected override void RemoveAtOrdinal(int ordinal, TSource value)
    {
      // Records the change at the given position together with the value.
      this.items.TrackChange(ordinal, (TElement)(object)value);
    }

    protected override IEnumerator<Row<TElement>> GetEnumeratorCore()
    {
      return this.items.GetEnumerator();
    }

    protected override TElement CreateItem()
    {
      // Requires the source view to offer CreateNewItem, and casts its result to TElement.
      if (this.SourceView.CreateNewItem == null)
        throw new InvalidOperationException(EMCommon.s);
      return (TElement)(object)this.SourceView.CreateNewItem.Invoke();
    }

    protected override IEnumerable<PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath path)
    {
      return this.SourceView.GetPropertiesOfNestedCollections(path);
    }
  }
}
