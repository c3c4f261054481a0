/*
 * Defines the states a ViewRow switches between. The unmodified state reads from the item and
 * turns a single write into a begin-edit, write and end-edit sequence. Starting an edit moves the
 * row to the modified state, which pins the row and routes writes through per-property edit
 * entries; on commit or rollback it applies or undoes those entries, ends or cancels its editable
 * objects, notifies, and returns the row to unmodified. The new-row state adds end and cancel
 * callbacks, and the detached state rejects edits and reads through the unmodified state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using C1.LiveLinq.Utils;
using C1.LiveLinq.Threading;
using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq.LiveViews
{
    public abstract partial class ViewRow
    {
        /// <summary>
        /// State of a row removed from its view. Writes and deletes throw, reads come from the
        /// unmodified state, and CanCommit is false, so ResetToUnmodified leaves the row detached.
        /// </summary>
        internal class DetachedRowState : RowStateBase
        {
            public override ViewRowState State
            {
                get { return ViewRowState.Detached; }
            }

            internal override bool CanCommit
            {
                get { return false; }
            }

            public DetachedRowState(ViewRow row)
                : base(row)
            {
            }

            public override void StartEditing(bool throwException)
            {
                // With throwException false the call is ignored.
                if (throwException)
                    throw new InvalidOperationException(EMLiveViews.RowIsDetached);
            }

            /// <summary>
            /// A detached row has nothing pending, so commit and rollback do nothing.
            /// </summary>
            public override void CommitEdit()
            {
            }

            public override void RollbackEdit()
            {
            }

            public override void DeleteRow()
            {
                throw new InvalidOperationException(EMLiveViews.RowIsAlreadyDetached);
            }

            public override object this[IPropertyDescriptorInfo property]
            {
                get
                {
                    return Row._unmodifiedState[property];
                }
                set
                {
                    throw new InvalidOperationException(EMLiveViews.RowIsDetached);
                }
            }

            public override RowStateBase CloneFor(ViewRow row)
            {
                return new DetachedRowState(row);
            }
        }


        private class UnmodifiedRowState : RowStateBase
        {
            public override ViewRowState State
            {
                get { return ViewRowState.Unmodified; }
            }

            public UnmodifiedRowState(ViewRow row)
                : base(row)
            {
            }

            public override object this[IPropertyDescriptorInfo property]
            {
                get
                {
                    return property.Descriptor.GetValue(Row.ValueInternal);
                }
                // A write outside an edit wraps itself: BeginEdit moves the row to
                // ModifiedRowState, the write goes to that state through the row, and EndEdit, run
                // even if the write throws, commits and returns the row here.
                set
                {
                    Row.BeginEdit();
                    try
                    {
                        Row[(PropertyDescriptor)property] = value;
                    }
                    finally
                    {
                        Row.EndEdit();
                    }
                }
            }

            public override void StartEditing(bool throwException)
            {
                if (!ViewImplementation.CanEdit)
                {
                    if (throwException)
                        throw new InvalidOperationException(EMLiveViews.RowIsNotUpdatable);
                    return;
                }

                // SetState attaches the new state, which begins edits on its editable objects and
                // pins the row.
                ReplaceState(new ModifiedRowState(Row));
            }

            public override void CommitEdit()
            {
                // Nothing is pending in this state, so commit and rollback return at once.
                return;
            }
            public override void RollbackEdit()
            {
                return;
            }

            public override RowStateBase CloneFor(ViewRow row)
            {
                return new UnmodifiedRowState(row);
            }
        }


        internal partial class ModifiedRowState : RowStateBase, IDisposable
        {
            /// <summary>
            /// Edit entries keyed by property; the indexer throws for a property that has no entry.
            /// </summary>
            Dictionary<IPropertyDescriptorInfo, PropertyEditEntry> _properties;
            HashSet<IEditableObject> _editables;
            ITransaction _transaction;
            /// <summary>
            /// Set while editables are ended or cancelled, so a commit or rollback re-entered from
            /// them returns at once.
            /// </summary>
            bool _inProcess;
            /// <summary>
            /// The pin scope taken in OnAttach; disposing it in OnDetach unpins the row.
            /// </summary>
            internal IDisposable TransactionScope;

            public override ViewRowState State
            {
                get { return ViewRowState.Modified; }
            }

            public override object this[IPropertyDescriptorInfo property]
            {
                get
                {
                    return _properties[property].EditedValue;
                }
                set
                {
                    if (Row.ValueInternal == null)
                        throw new NullReferenceException();

                    // Each write runs inside a transaction scope.
                    using (_transaction.Scope())
                        _properties[property].EditedValue = value;
                }
            }

            /// <summary>
            /// One edited property. For a writable property the constructor climbs the owner's
            /// parent chain and steps to the base row once per level; e.g. if the owner's parent
            /// has no parent, Target is the base row's item and Descriptor is the parent's
            /// descriptor.
            /// </summary>
            private abstract class PropertyEditEntry
            {
                readonly ViewRow _target;
                readonly IPropertyDescriptorInfo _property;
                internal readonly object Target;
                internal readonly PropertyDescriptor Descriptor;

                public PropertyEditEntry(ViewRow target, IPropertyDescriptorInfo property)
                {
                    _target = target;
                    _property = property;

                    if (IsWritable)
                    {
                        var root = target;
                        var current = property.Owner;
                        while (current.Parent != null)
                        {
                            root = root.GetBaseRow();
                            current = current.Parent;
                        }

                        Target = root.ValueInternal;
                        Descriptor = current.Descriptor;
                    }
                }

                public bool IsWritable
                {
                    get
                    {
                        return !_property.IsReadOnly;
                    }
                }

                /// <summary>
                /// Uses the resolved target and descriptor, which are set only for writable
                /// properties.
                /// </summary>
                protected object Value
                {
                    get
                    {
                        return Descriptor.GetValue(Target);
                    }
                    set
                    {
                        Descriptor.SetValue(Target, value);
                    }
                }

                /// <summary>
                /// By default reads the current value through the row and ignores writes.
                /// </summary>
                public virtual object EditedValue
                {
                    get { return _property.Descriptor.GetValue(_target.ValueInternal); }
                    set { }
                }

                public abstract void ApplyEdit(bool cancel);
            }

            /// <summary>
            /// Writes go straight to the target. The value taken at construction is written back
            /// only on cancel, and only if it differs; e.g. snapshot 5, edited to 7: cancel
            /// restores 5, commit keeps 7.
            /// </summary>
            private class ValueSnapshotEntry : PropertyEditEntry
            {
                object _value;
                public ValueSnapshotEntry(ViewRow target, IPropertyDescriptorInfo property)
                    : base(target, property)
                {
                    if (IsWritable)
                        _value = Value;
                    
                }

                public override object EditedValue
                {
                    get { return base.EditedValue; }
                    set { Value = value; }
                }

                public override void ApplyEdit(bool cancel)
                {
                    if (cancel && !Equals(Value, _value))
                        Value = _value;
                }
            }

            /// <summary>
            /// Holds a written value without touching the target. Reads return it once it is set,
            /// only commit writes it, and cancel drops it; a written null still counts as a change.
            /// </summary>
            private class DeferredValueEntry : PropertyEditEntry
            {
                object _new;
                bool _changed;
                public DeferredValueEntry(ViewRow target, IPropertyDescriptorInfo property)
                    : base(target, property)
                {
                }

                public override object EditedValue
                {
                    get
                    {
                        if (_changed) return _new;
                        return base.EditedValue;
                    }
                    set
                    {
                        _new = value;
                        _changed = true;
                    }
                }

                public override void ApplyEdit(bool cancel)
                {
                    if (!cancel && _changed) Value = _new;
                }
            }

            public override void StartEditing(bool throwException)
            {
            }

            public override void CommitEdit()
            {
                CommitProperties(false);
            }
            public override void RollbackEdit()
            {
                CommitProperties(true);
            }

            /// <summary>
            /// Applies or undoes every entry, then, under the re-entry guard, ends or cancels each
            /// editable. It then raises a change for all properties (a null name) and resets the
            /// row to unmodified, which detaches this state and unpins the row.
            /// </summary>
            void CommitProperties(bool cancel)
            {
                if (_inProcess)
                    return;

                foreach (var property in _properties.Values)
                    property.ApplyEdit(cancel);

                _inProcess = true;
                try
                {
                    foreach (var editable in _editables)
                    {
                        if (cancel)
                            editable.CancelEdit();
                        else
                            editable.EndEdit();
                    }
                }
                finally
                {
                    _inProcess = false;
                }

                Row.NotifyPropertyChanged(null);
                Row.ResetToUnmodified();
            }

            internal override void OnAttach()
            {
                foreach (var editable in _editables)
                    editable.BeginEdit();

                TransactionScope = Row.PinScope();
            }

            internal override void OnDetach()
            {
                TransactionScope.Dispose();
            }

            public override RowStateBase CloneFor(ViewRow row)
            {
                return new ModifiedRowState(row);
            }
        }

        /// <summary>
        /// State reported as New, with callbacks run on end and on cancel.
        /// </summary>
        internal class NewRowState : ModifiedRowState
        {
            Action _onEndEdit, _onCancelEdit;

            public override ViewRowState State
            {
                get { return ViewRowState.New; }
            }

            public NewRowState(ViewRow row, Action onEndEdit, Action onCancelEdit) : base(row)
            {
                _onEndEdit = onEndEdit;
                _onCancelEdit = onCancelEdit;
            }

            public override void CommitEdit()
            {
                // If the end callback has already moved the row to another state, the normal
                // commit is skipped.
                if (_onEndEdit != null)
                    _onEndEdit();

                if (Row._state == this)
                    base.CommitEdit();
            }

            public override void RollbackEdit()
            {
                base.RollbackEdit();
                ExecCancelAction();

                // The row is deleted only if it is still in this state after the rollback and the
                // cancel callback.
                if (Row._state == this)
                    DeleteRow();
            }

            public override void DeleteRow()
            {
                // Runs the cancel callback if it has not run yet, releases the pin scope, then
                // deletes through the base.
                ExecCancelAction();

                TransactionScope.Dispose();

                base.DeleteRow();
            }

            void ExecCancelAction()
            {
                if (_onCancelEdit != null)
                {
                    _onCancelEdit();
                    // Cleared after it runs, so the cancel callback runs at most once.
                    _onCancelEdit = null;
                }
            }
        }


        /// <summary>
        /// Behaves as unmodified but has its own type, so SetState treats a move between it and the
        /// unmodified state as a real change.
        /// </summary>
        private class PlaceholderRowState : UnmodifiedRowState
        {
            public PlaceholderRowState(ViewRow row)
                : base(row)
            {
            }
        }


        /// <summary>
        /// Base of the row states; ViewRow forwards property access and edit calls to its current
        /// instance.
        /// </summary>
        internal abstract class RowStateBase : IDisposable
        {
            public readonly ViewRow Row;

            public abstract ViewRowState State { get; }

            public abstract object this[IPropertyDescriptorInfo property] { get; set; }

            public abstract void StartEditing(bool throwException);

            public abstract void CommitEdit();

            public abstract void RollbackEdit();

            public abstract RowStateBase CloneFor(ViewRow row);

            internal virtual bool CanCommit
            {
                get { return true; }
            }

            protected ViewImpl ViewImplementation
            {
                get { return Row.Owner; }
            }

            protected PropertyDescriptorCollection Properties
            {
                get { return ViewImplementation.Properties; }
            }

            /// <summary>
            /// When true, SetState disposes this state after detaching it; the row's shared
            /// unmodified state sets it to false.
            /// </summary>
            public bool DisposeOnReplace = true;

            public RowStateBase(ViewRow row)
            {
                Row = row;
            }

            protected void ReplaceState(RowStateBase state)
            {
                Row.SetState(state);
            }

            internal virtual void OnAttach()
            {
            }

            internal virtual void OnDetach()
            {
            }

            public virtual bool IsSameKind(RowStateBase other)
            {
                // Compares exact runtime types, so a subclass counts as a different kind.
                return other.GetType() == GetType();
            }

            public virtual void Dispose()
            {
            }

            public virtual void DeleteRow()
            {
                // Removes the row from the view, maintains the view, then detaches the row;
                // leaving a modified state this way disposes its pin scope.
                ViewImplementation.Delete(Row);
                ViewImplementation.Maintain(false);
                Row.Detach();
            }
        }
    }
}
