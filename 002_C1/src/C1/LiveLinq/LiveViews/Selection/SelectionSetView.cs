/*
 * Keeps the source rows whose item satisfies the predicate in an unordered hash set. The base
 * constructor gets arguments with their order destroyed, so no positions are tracked. Each source
 * addition, edit or removal is reported only when it changes membership or touches a current
 * member.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.LiveViews.Selection
{
    internal sealed class SelectionSetView<T> : FilterViewBase<T>
    {
        /// <summary>
        /// Membership is checked through the hash set, so no position is kept for any member.
        /// </summary>
        private HashSet<Row<T>> _rows;

        protected override ICollection<Row<T>> Rows { get { return _rows; } }

        public SelectionSetView(UnaryViewArguments<T> args, Function<T, bool> predicate)
            : base(args.DestroyOrder(), predicate)
        { }

        protected override void Initialize()
        {
            // The set must exist before base.Initialize runs, because Rows returns this field.
            _rows = new HashSet<Row<T>>();
            base.Initialize();
        }

        protected override FilterViewBase<T> Clone(UnaryViewArguments<T> args, Function<T, bool> predicate)
        {
            return new SelectionSetView<T>(args, predicate);
        }

        public override Visibility Type { get { return Visibility.Shown; } }

        protected override void ProcessAddition(Row<T> row, int ordinal)
        {
            // While IsAddingNew is set, the predicate is skipped and the row is admitted
            // regardless of its item.
            if (IsAddingNew || Matches(row.Item))
            {
                _rows.Add(row);
                OnChanged(row, ChangeKind.Added2);
            }
        }

        protected override void ProcessEdit(ChangeRecord<T> change)
        {
            Row<T> row = change.Source;
            // Four cases follow. A member that still matches has its edit forwarded. A member that
            // no longer matches becomes a removal carrying its current item. A non-member that now
            // matches becomes an addition. A non-member that still does not match is ignored.
            bool contains = _rows.Contains(row);

            bool matches = Matches(row.Item);
            if (contains)
            {
                if (matches)
                {
                    OnChanged(change);
                }
                else
                {
                    ChangeRecord<T> remove = change.WithChangeType(ChangeKind.Removed2, change.Source.Item);
                    // The removal is reported only if the set actually held the row.
                    if (_rows.Remove(row))
                        OnChanged(remove);
                }
            }
            else
            {
                if (matches)
                {
                    _rows.Add(row);
                    OnChanged(row, ChangeKind.Added2);
                }
            }
        }

        protected override void ProcessRemove(Row<T> row, T oldItem, int realOrdinal)
        {
            if (_rows.Remove(row))
            {
                // The ordinal is -1 because the set keeps no positions, and oldItem lets listeners
                // see the item as it was before removal.
                var remove = new ChangeRecord<T>(row, ChangeKind.Removed2, -1, oldItem);
                OnChanged(remove);
            }
        }
    }
}
