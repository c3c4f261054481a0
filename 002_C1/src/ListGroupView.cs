/*
 * A grouping view that keeps its groups in a plain list, in the order their keys are first met,
 * and finds them by linear scan with a one-slot cache of the last ordinal found or changed.
 * Rebuild regroups every source row. Inside a suppressed rebuild (rebuildDepth above zero) the old
 * groups are emptied and flagged instead of dropped, and groups still flagged after regrouping get
 * a reset notification. Removing a group marks its container dirty, so a second removal is refused
 * and the group rejects new members.
 */
using C1.LiveLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using System.Collections;

#pragma warning disable 659, 660, 661

internal sealed class ListGroupView<TSourceRow, TKey, TItem> : GroupingView<TSourceRow, TKey, TItem>
{
   private List<GroupRow<TSourceRow, TKey, TItem>> Groups;

   /// <summary>
   /// Ordinal of the last group located or reported in a change; -1 means no hint. Lookups still
   /// bounds-check it because Groups can shrink.
   /// </summary>
   private int staticCacheOrdinal;

   public ListGroupView(UnaryViewArguments<TSourceRow> source, Function<TSourceRow, TKey> key, FunctionView<TSourceRow, TItem> toGroup) : base(source, key, toGroup) { }


   protected override void Initialize()
   {
      Groups = new List<GroupRow<TSourceRow, TKey, TItem>>();
      base.Initialize();
   }

   protected override GroupingView<TSourceRow, TKey, TItem> Clone(UnaryViewArguments<TSourceRow> source, Function<TSourceRow, TKey> key)
   {
      return new ListGroupView<TSourceRow, TKey, TItem>(source, key, Subindexes.Clone());
   }
   public override Visibility Type => Visibility.Group;

   protected override void RebuildCore()
   {
      // All groups will be completely re-computed.
      staticCacheOrdinal = -1;

      // At depth zero the groups are dropped outright. When nested, the same group objects are
      // kept, emptied and flagged, and GetRow will find them again by key.
      if (rebuildDepth == 0)
      {
         Groups.Clear();
      }
      else
      {
         foreach (var group in Groups)
         {
            group.pendingRemoval = true; // mark all old groups as old
            group.Container.Clear3();
         }
      }

      // Re-maintain the entire cache. Note that no adding
      // notifications will be delivered because we are in a Rebuild.
      rowsByKey.Clear();
      foreach (var sourceRow in Entries.Source)
      {
         TKey key = GetKey(sourceRow);
         var groupRow = GetRow(key, true, false);
         // GetRow was told not to raise events, so new groups appear silently, and member
         // additions notify only when the rebuild is not nested.
         groupRow.Container.AddItem(sourceRow, rebuildDepth == 0);

         rowsByKey.Add(sourceRow, groupRow); // Create an entry in the cache for this member 
      }

      // Notify listeners of all stale groups. Stale groups are
      // those that exist after a rebuild, but they should not exist.
      foreach (var group in Groups)
      {
         if (group.pendingRemoval)
         {
            group.Container.Refresh();
            group.pendingRemoval = false;
         }
      }
   }

   /// <inheritdoc />
   protected override IEnumerator<Row<GroupView<TKey, TItem>>> GetEnumeratorCore()
   {
      foreach (var group in Groups)
      {
         yield return group;
      }
   }

   /// <summary>
   /// When the hint is wrong, the search alternates outward from it. With Groups [A,B,C,D], row C
   /// and hint 0: index 1 is B, then index 2 is C, so ordinal becomes 2.
   /// </summary>
   protected override void AdjustOrdinal(GroupRow<TSourceRow, TKey, TItem> row, ref int ordinal)
   {
      if (!_provideItemOrdinals) return;

      if (Groups.Count == 0)
      {
         ordinal = -1;
         return;
      }

      if (ordinal < 0 || ordinal >= Groups.Count)
      {
         ordinal = IndexOf(row);
         return;
      }

      if (ReferenceEquals(Groups[ordinal], row))    // correct ordinal anyways
      {
         return;
      }

      // Otherwise may find it from its neighbors
      for (int prevIdx = ordinal - 1, nextIdx = ordinal + 1; prevIdx >= 0 || nextIdx < Groups.Count; prevIdx--, nextIdx++)
      {
         if (prevIdx >= 0 && ReferenceEquals(Groups[prevIdx], row))
         {
            ordinal = prevIdx;
            return;
         }

         if (nextIdx < Groups.Count && ReferenceEquals(Groups[nextIdx], row))
         {
            ordinal = nextIdx;
            return;
         }
      }
      ordinal = -1;
   }

   private int IndexOf(TKey key)
   {
      var keyComparer = EqualityComparer<TKey>.Default;
      // The default comparer is used, so a null key matches a group whose key is null.
      if (staticCacheOrdinal >= 0 && staticCacheOrdinal < Groups.Count && keyComparer.Equals(key, Groups[staticCacheOrdinal].Key))
      {
         return staticCacheOrdinal;
      }

      for (var i = 0; i < Groups.Count; ++i)
      {
         if (keyComparer.Equals(Groups[i].Key, key))
         {
            return staticCacheOrdinal = i;
         }
      }

      return -1;
   }

   public override int IndexOf(GroupView<TKey, TItem> row)
   {
      if (row == null)
      {
         return -1;
      }

      // Groups are matched by reference to their GroupView, not by key.
      if (staticCacheOrdinal >= 0 && staticCacheOrdinal < Groups.Count && ReferenceEquals(row, Groups[staticCacheOrdinal].Item))
      {
         return staticCacheOrdinal;
      }

      for (var i = 0; i < Groups.Count; ++i)
      {
         if (ReferenceEquals(row, Groups[i].Item))
         {
            return staticCacheOrdinal = i;
         }
      }

      return -1;
   }

   protected override GroupRow<TSourceRow, TKey, TItem> GetRow(TKey key, bool create, bool raiseEvents, out int ordinal)
   {
      ordinal = IndexOf(key);
      GroupRow<TSourceRow, TKey, TItem> row;
      if (ordinal != -1)
      {
         row = Groups[ordinal];
      }
      else
      {
         // A missing key always appends a group. With three groups, the new one gets ordinal 3.
         ordinal = Groups.Count;
         row = NewRow(key);
         Groups.Add(row);
         if (raiseEvents)
         {
            OnChanged(row, ChangeKind.Added2, ordinal);
         }
      }
      return row;
   }

   protected override bool TryRemoveRow(GroupRow<TSourceRow, TKey, TItem> row, int ordinal)
   {
      IGroupView<TSourceRow, TKey, TItem> view = row.Container;
      // IsDirty is the group's isRemoved flag, so an already-removed group returns false here.
      if (view.IsDirty) return false;

      // A hint of -1 is resolved by reference lookup before the list is changed.
      if (ordinal == -1) ordinal = IndexOf(row);

      Groups.RemoveAt(ordinal);
      view.IsDirty = true; // Avoid double removal - this is really an error, but be a little robust.

      // The ordinal passed here is the pre-removal position, and OnChanged then stores it as the
      // cache hint.
      OnChanged(row, ChangeKind.Removed2, ordinal);

      return true;
   }

   protected override int GetCount() => Groups.Count;

   public override Row<GroupView<TKey, TItem>> this[int ordinal] => Groups[ordinal];
   internal override void OnChanged(ChangeRecord<GroupView<TKey, TItem>> change)
   {
      // Change records without an ordinal leave the cached hint untouched.
      if (change.Ordinal != -1)
         staticCacheOrdinal = change.Ordinal;
      base.OnChanged(change);
   }
}
