using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.ComponentModel;
using System.Xml.Linq;
using C1;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;

#pragma warning disable 659, 660, 661

// common implementation of IGroupView
internal abstract class GroupViewBase<TSourceRow, TKey, TItem, TGroup> : ViewImpl<TItem>,
   IGroupView<TSourceRow, TKey, TItem>, IGrouping<TKey, Row<TItem>>, IViewOwner where TGroup : Row<TItem>
{
   private Row<GroupView<TKey, TItem>> wrapperRow;
   protected readonly ItemEnumerableBase<TGroup, TItem> items;
   private bool isLoaded;
   protected int lastIndex;
   internal readonly IIndexManager<TSourceRow, TKey, TItem> source;
   internal bool isRemoved;
   private readonly TKey key;

   protected abstract TGroup CreateRow(Row<TSourceRow> sourceRow);

   protected abstract Row<TSourceRow> ToGroupItem(TGroup group);

   public abstract int IndexOf(Row<TSourceRow> sourceRow);

   /// <summary>
   /// invoked by source when an item is added/removed
   /// </summary>
   /// <param name="row"></param>
   /// <param name="isInsert"></param>
   /// <param name="removedItem"></param>
   public abstract void UpdateItem(Row<TSourceRow> row, bool isInsert, TSourceRow removedItem);

   protected abstract TItem CreateItem();

   public Row<GroupView<TKey, TItem>> Wrapper2
   {
      get => wrapperRow;
      set => wrapperRow = value;
   }

   /// <inheritdoc />
   protected override ViewFrontEnd<TItem> CreateFrontEnd() => new GroupViewFrontEnd<TSourceRow, TKey, TItem>(this);
   /// <inheritdoc />
   internal override View<TItem> CreateWrapper() => new GroupView<TKey, TItem>(this);

   /// <summary>
   /// Gets the wrapping Group for this Group.
   /// </summary>
   public new GroupView<TKey, TItem> Wrapper => (GroupView<TKey, TItem>)base.Wrapper;

   public bool IsLoaded { get => isLoaded; set => isLoaded = value; }

   public override Visibility Type => Visibility.Group;

   public override bool SupportsItemOrdinals => true;

   internal override ViewImpl<TItem> Clone(bool visible) => null;

   protected ViewImpl<TSourceRow> SourceView => source.Entries.Source;

   public override OperatorType OpType => OperatorType.Relation;

   internal override bool CanMaintainView(ViewImpl caller, ViewImpl other)
   {
      return ReferenceEquals(caller, this) || ReferenceEquals(other, this);
   }

   ViewImpl IViewOwner.View => source as ViewImpl;

   protected override TypedDescriptorCollection CreateRowPropertyCollection() => source.Status;
   protected override PropertyDescriptorCollection CreateItemPropertyCollection() => source.Descriptors;

   public override bool IsDeletedStateAvailable => source.IsDeletedStateAvailable;

   bool IGroupView<TSourceRow, TKey, TItem>.IsDirty
   {
      get => isRemoved;
      set => isRemoved = value;
   }

   public TKey Key => key;

   /// <summary>
   /// Each group belongs to one grouping source and one key; the key is fixed for the life of the
   /// group and is what new rows are stamped with.
   /// </summary>
   protected GroupViewBase(IIndexManager<TSourceRow, TKey, TItem> source, TKey key)
   : base(false)
   {
      this.source = source;
      this.key = key;
      items = new ItemEnumerableBase<TGroup, TItem>(OnChanged);
   }

   /// <inheritdoc />
   public virtual IEnumerable<Row<TSourceRow>> Items
   {
      get
      {
         // The enumerator is disposed even when the caller stops early, because the iterator's
         // finally runs on dispose.
         using (var enumerator = items.GetEnumerator())
         {
            while (enumerator.MoveNext())
            {
               yield return ToGroupItem(enumerator.Current);
            }
         }
      }
   }

   protected override IEnumerable<TItem> CreateQuery()
   {
      // Membership is recomputed from the source view by comparing each row's key with this
      // group's key, so the query stays consistent with the grouping even when the cached items
      // are stale.
      return SourceView.AsItems().Where(IsDirectMemberOfGroup).Select(source.Subindexes.GetColumns());
   }

   protected override Tuple<SourceCollection2, IDisposable> CreateListenerTracker()
   {
      var tracker = new SourceCollection2();
      // The subscription returned with the tracker must be disposed with it, or the group stays
      // attached to the source statistics.
      return Tuple.Create<SourceCollection2, IDisposable>(tracker, source.Statistics.Subscribe(tracker));
   }

   public override bool Maintain(bool clear = false) => source.Maintain(clear);

   internal override bool MaintainFromLogs() => false;

   protected override void RebuildCore()
   {
      // Nothing to do, handled by source
   }
   public override void RebuildRecursive()
   {
      source.RebuildRecursive();
   }
   public override void Rebuild()
   {
      source.Rebuild();
   }

   public override bool EnsureInitialized(bool strongConsistency)
   {
      source.EnsureInitialized(strongConsistency);
      // The source is initialized with the requested consistency; the group itself then only needs
      // weak initialization because its contents are fed by the source.
      return base.EnsureInitialized(false);
   }

   protected override int GetCount() => items.Count;
   public override Row<TItem> this[int ordinal] => items[ordinal];

   protected TItem GetItemValue(Row<TSourceRow> value) => ConvertValue(value.Item);
   protected TItem ConvertValue(TSourceRow value) => source.Subindexes.FindColumn(value);
   internal bool HasSelector => source.Subindexes.Inverse != null;
   protected TSourceRow ToSource(TItem value) => source.Subindexes.Inverse(value);

   protected bool IsReversible => source.Subindexes.IsIdentity;

   Row<TSourceRow> IGroupView<TSourceRow, TKey, TItem>.ToGroupItem(Row<TItem> rowOfGroup)
   {
      return this.ToGroupItem((TGroup)(object)rowOfGroup);
   }

   /// <summary>
   /// Passes the group row created for the source row to the item collection.
   /// Throws when the group is being removed.
   /// </summary>
   /// <param name="sourceRow"></param>
   /// <param name="notify"></param>
   public void AddItem(Row<TSourceRow> sourceRow, bool notify)
   {
      // A group being removed refuses new members and throws with its key in the message.
      if (isRemoved)
      {
         throw new InvalidOperationException(
            EMLiveViews.GroupingViewGroupIsRemoving.InvariantFormat(Key)
         );
      }

      items.Add(CreateRow(sourceRow), notify);
   }
   /// <summary>
   /// Removes the source row from this group if it is present.
   /// </summary>
   /// <param name="sourceRow"></param>
   /// <param name="removedItem"></param>
   /// <returns>
   /// True: found and removed 
   /// False: No such item in this view
   /// </returns>
   public bool RemoveItem(Row<TSourceRow> sourceRow, TSourceRow removedItem)
   {
      // A result of -1 means the row is not in this group, and nothing is changed.
      var index = IndexOf(sourceRow);
      if (index == -1)
      {
         return false;
      }

      RemoveAtOrdinal(index, removedItem);
      return true;
   }
   /// <summary>
   /// Remove an item with the index specified.
   /// </summary>
   /// <param name="index">The index to remove at.</param>
   /// <param name="removedValue">The removed item.</param>
   protected virtual void RemoveAtOrdinal(int index, TSourceRow removedValue) => items.RemoveAt(index);
   /// <summary>
   /// Remove all items in the view
   /// </summary>
   public void Clear3()
   {
      items.Clear(false);
   }

   /// <summary>
   /// Raises a reset notification for this group
   /// </summary>
   public void Refresh()
   {
      OnChanged(null, ChangeKind.Reset2);
   }

   /// <summary>
   /// Returns True if IndexOf(sourceRow) != -1
   /// </summary>
   /// <param name="sourceRow"></param>
   /// <returns></returns>
   public bool Contains2(Row<TSourceRow> sourceRow) => IndexOf(sourceRow) != -1;

   public override Func<TItem> CreateNewItem
   {
      get
      {
         // New items can be created only when the source view can create them; otherwise null
         // disables adding.
         if (SourceView.CreateNewItem == null) return null;
         return CreateItem;
      }
   }
   private void WithSuppressedRebuild(Action action)
   {
      // Only a grouping view has a rebuild depth to raise; any other source runs the action
      // directly.
      var groupingView = source as GroupingView<TSourceRow, TKey, TItem>;
      if (groupingView == null)
      {
         action();
         return;
      }
      // While the depth is above zero, a rebuild marks groups for removal instead of dropping
      // them, so this group object survives its own delete or clear.
      groupingView.rebuildDepth++;

      try
      {
         action();
         // Maintain runs inside the raised depth so the changes caused by the action are applied
         // before the depth returns to normal.
         groupingView.Maintain();
      }
      finally
      {
         // The depth is restored even when the action or Maintain throws, so later rebuilds are
         // not left in the suppressed mode.
         groupingView.rebuildDepth--;
      }
   }

   internal override ViewImpl UpdateTarget => SourceView;

   public override bool CanAddNew => source.Owner != null && !source.Owner.IsReadOnly;

   internal override ViewRow[] AddNewOpInternal(ItemAddingOutput output)
   {
      ViewRow[] res;

      using (TransactionScope())
      {
         // The row is added to the source and the key is stamped inside the same transaction
         // scope.
         res = SourceView.AddNewOpInternal(output);

         foreach (var @new in res)
         {
            // Each new row gets this group's key in the owner column, so it lands in this group when
            // the source regroups.
            @new[source.Owner] = Key;
         }
      }

      // When a transaction is present it is passed to the output so the add can be committed or
      // rolled back as one unit.
      if (_transaction != null)
         output.AddTransaction(_transaction);

      return res;
   }

   public override void Delete(ViewRow row) => WithSuppressedRebuild(() => base.Delete(row));

   public override bool CanClear => CanDelete;
   // Clear must clear the corresponding rows from our source.
   public override void Clear() => WithSuppressedRebuild(ClearHelper);

   internal override XElement ToXml() => new XElement("Group",
         new XAttribute("Key", Key?.ToString() ?? "(null)"),
         typeof(TItem)
      );

   protected override List<KeyValuePair<int?, LambdaExpression>> GetUsedExpressions() => new List<KeyValuePair<int?, LambdaExpression>>();

   public override void OnExpectedToBeLoaded()
   {
      source.OnExpectedToBeLoaded();
      base.OnExpectedToBeLoaded();
   }

   private bool IsDirectMemberOfGroup(TSourceRow sourceValue)
   {
      return EqualityComparer<TKey>.Default.Equals(source.Find(sourceValue), Key);
   }

   private void ClearHelper()
   {
      // The items are copied to a list first because each delete changes the live collection being
      // enumerated.
      foreach (TGroup row in items.ToList())
         base.Delete(ToGroupItem(row));
   }
}
