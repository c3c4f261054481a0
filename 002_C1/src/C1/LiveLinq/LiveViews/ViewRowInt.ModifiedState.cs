using System;
using C1.LiveLinq.Utils;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.LiveLinq.LiveViews
{
    public abstract partial class ViewRow
    {
        internal partial class ModifiedRowState
        {
            /// <summary>
            /// Sets up one edit entry per row property, the editable items that BeginEdit/EndEdit
            /// are forwarded to, and the transaction writes run in.
            /// An item that is itself an IEditableObject takes writes at once (its own
            /// CancelEdit plus the captured snapshot undo them); any other item gets buffered
            /// writes that reach it only on commit.
            /// </summary>
            public ModifiedRowState(ViewRow row)
                : base(row)
            {
                _editables = new HashSet<IEditableObject>();
                var seen = new HashSet<ViewRow>();
                for (var current = row; current != null && seen.Add(current); current = current.GetBaseRow())
                {
                    var editable = current.ValueInternal as IEditableObject;
                    if (editable != null)
                        _editables.Add(editable);
                }

                _properties = new Dictionary<IPropertyDescriptorInfo, PropertyEditEntry>();
                bool immediate = row.ValueInternal is IEditableObject;
                foreach (PropertyDescriptor descriptor in row.ViewProperties)
                {
                    var info = descriptor as IPropertyDescriptorInfo;
                    if (info == null || _properties.ContainsKey(info))
                        continue;
                    PropertyEditEntry entry = immediate
                        ? new ValueSnapshotEntry(row, info)
                        : new DeferredValueEntry(row, info);
                    _properties.Add(info, entry);
                }

                _transaction = row.Owner.Transaction ?? NoTransaction.Instance;
            }

            /// <summary>Used when the view has no transaction: scopes do nothing.</summary>
            private sealed class NoTransaction : ITransaction
            {
                internal static readonly NoTransaction Instance = new NoTransaction();

                public TransactionState State { get { return TransactionState.Open; } }

                public IDisposable Scope() { return Disposable.Empty; }

                public void Commit() { }

                public void Rollback() { }

                public bool HasChanges { get { return false; } }

                public void Dispose() { }
            }
        }
    }
}
