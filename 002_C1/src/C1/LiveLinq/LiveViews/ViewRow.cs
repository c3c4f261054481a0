/*
 * Represents one row of a live view. It holds the item and forwards property reads and writes to a
 * replaceable row state object (unmodified, modified, new, detached or placeholder), and it
 * implements the editing, type-descriptor and error-info interfaces used by data binding. Public
 * accessors call the owner's Maintain first so callers see an up-to-date view, while internal
 * accessors read the raw state. Property-changed notifications run through a trampoline and are
 * forwarded to items that are linked to this row. A pin count is propagated to parent rows while
 * the row is edited, and unpinning triggers the owner's unpin handling and a maintenance pass.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using C1.LiveLinq.Collections;
using C1.LiveLinq.Utils;
using System.Linq;
using C1.LiveLinq.Threading;

namespace C1.LiveLinq.LiveViews
{
    public abstract partial class ViewRow : IndexableObject, ICustomTypeDescriptor, IEditableObject, IListenerLifecycle, IValueMatcher, IDataErrorInfo
    {
        /// <summary>
        /// The row's single unmodified state, which commit and rollback return to; the constructor
        /// marks it as not disposed on replace, so it can be reused every time.
        /// </summary>
        readonly RowStateBase _unmodifiedState;

        internal readonly ViewImpl Owner;
        public View View { get { return Owner.Wrapper; } }

        internal byte Flags;

        /// <summary>
        /// While true, OnPropertyChanged returns at once; it is set while a change is forwarded to
        /// the item, so a notification the item raises back on this row is dropped instead of
        /// repeating.
        /// </summary>
        internal bool SuppressNotification;

        /// <summary>
        /// The row this row derives from; EnumerateParents and the edit entries walk these links,
        /// and a row may return itself.
        /// </summary>
        internal abstract ViewRow GetBaseRow();

        /// <summary>
        /// The values of the two source rows of a joined row (null for other rows).
        /// </summary>
        internal virtual object FirstValue { get { return null; } }

        internal virtual object SecondValue { get { return null; } }

        /// <summary>
        /// The view the row belongs to, its listeners and its row properties, under the names
        /// that other classes use.
        /// </summary>
        internal ViewImpl InnerLog { get { return Owner; } }

        internal SourceCollection2 Listeners { get { return Owner.Listeners; } }

        internal PropertyDescriptorCollection PropertiesByName { get { return Owner.Properties; } }

        internal PropertyDescriptorCollection Descriptors { get { return Owner.Properties; } }

        internal ViewRowState m_ViewRowState { get { return CurrentRowState; } }

        internal ViewRowState ViewRowState { get { return CurrentRowState; } }

        internal void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        internal bool IsPlaceholderState
        {
            get { return CurrentState is PlaceholderRowState; }
        }

        internal void BecomePlaceholder()
        {
            SetState(new PlaceholderRowState(this));
        }

        internal TypedDescriptorCollection ViewProperties
        {
            get { return Owner.Properties; }
        }

        object _item;
        /// <summary>
        /// Keeps the item-to-row link consistent. The old item is unlinked only if it still points
        /// to this row, and the new item is linked only if no row holds it yet, so an item shared
        /// by two rows stays with the first row.
        /// </summary>
        internal virtual void SetRowItem(object newItem)
        {
            var oldItemSupport = _item as IViewRowItem;
            if (oldItemSupport != null && oldItemSupport.GetRow() == this)
                oldItemSupport.SetRow(null);

            _item = newItem;

            var newItemSupport = _item as IViewRowItem;
            if (newItemSupport != null && newItemSupport.GetRow() == null)
                newItemSupport.SetRow(this);
        }

        // exposed as "Item" for generic views
        public object Value
        {
            get
            {
                // Brings the view up to date before reading, unlike ValueInternal and GetRawValue.
                Owner.Maintain(false);
                return ValueInternal;
            }
        }

        internal virtual object ValueInternal
        {
            get
            {
                return _item;
            }

            set
            {
                // Setting an equal item does nothing and raises nothing; otherwise the item is
                // relinked and a "Value" change is raised.
                if (Equals(_item, value)) return;

                SetRowItem(value);
                OnPropertyChanged("Value");
            }
        }

        internal object GetRawValue()
        {
            // do not maintain view here!
            return _item;
        }


        // for user data
        public object Tag { get; set; }


        internal object[] GetValues()
        {
            // Maintains once, then reads each property in view order through the descriptor
            // indexer, which does not maintain again; e.g. a view with three properties gives a
            // three-element array.
            Owner.Maintain(false);

            var result = new object[Owner.Properties.Count];
            for (var i = 0; i < result.Length; i++)
                result[i] = this[Owner.Properties[i]];
            return result;
        }

        RowStateBase _state;
        internal RowStateBase CurrentState
        {
            get { return _state; }
            private set { _state = value; }
        }


        public ViewRowState RowState
        {
            get
            {
                Owner.Maintain(false);
                return CurrentRowState;
            }
        }


        internal ViewRowState CurrentRowState
        {
            get { return CurrentState.State; }
        }


        /// <summary>
        /// A new state of the same runtime type as the current one is ignored; e.g. resetting a row
        /// already in UnmodifiedRowState changes nothing and raises no event. Otherwise the new
        /// state is stored first, then the old one detaches and is disposed only if it allows it,
        /// the new one attaches, and RowStateChanged fires.
        /// </summary>
        internal virtual void SetState(RowStateBase newState)
        {
            var oldState = CurrentState;
            if (oldState != null && oldState.IsSameKind(newState))
                return;

            CurrentState = newState;

            if (oldState != null)
            {
                oldState.OnDetach();
                if (oldState.DisposeOnReplace)
                    oldState.Dispose();
            }

            if (CurrentState != null)
                CurrentState.OnAttach();


            if (RowStateChanged != null)
                RowStateChanged(this, EventArgs.Empty);
        }

        internal event EventHandler RowStateChanged;


        internal void Detach()
        {
            SetState(new DetachedRowState(this));
        }

        internal void ResetToUnmodified()
        {
            // Only states that allow commit are replaced: a detached row (CanCommit false) stays
            // detached, while a row with no state yet receives the unmodified state.
            if (CurrentState == null || CurrentState.CanCommit)
                SetState(_unmodifiedState);
        }

        internal virtual object OriginalValue { get { return null; } }

        internal virtual object ProposedValue { get { return null; } }

        /// <summary>
        /// Compares items, not rows, so the IValueMatcher implementation matches two rows that hold
        /// equal items.
        /// </summary>
        internal virtual bool ValueEquals(ViewRow other)
        {
            return Equals(ValueInternal, other.ValueInternal);
        }

        bool IValueMatcher.Matches(object other)
        {
            var otherRow = other as ViewRow;
            return otherRow != null && ValueEquals(otherRow);
        }

        /// <summary>
        /// Pin count used by ChangePinCount: positive while pinned, -1 during unpinning, 0
        /// otherwise.
        /// </summary>
        internal readonly SourceInfo Pins = new SourceInfo();

        internal ViewRow(ViewImpl view, object item)
        {
            Owner = view;

            _unmodifiedState = new UnmodifiedRowState(this)
            {
                DisposeOnReplace = false
            };
            // The state is installed before the item is linked, so the row already has a state
            // when the item is attached to it.
            SetState(_unmodifiedState);

            SetRowItem(item);
        }

        /// <summary>
        /// Accepts only descriptors that implement IPropertyDescriptorInfo. If the descriptor
        /// stored at that descriptor's index in this view is a different object, the descriptor is
        /// looked up again by exact name, so a descriptor taken from another view with the same
        /// property name resolves to this view's descriptor.
        /// </summary>
        IPropertyDescriptorInfo GetPropertyDescriptor(PropertyDescriptor property)
        {
            var propertyDescriptor = property as IPropertyDescriptorInfo;
            if (propertyDescriptor == null) throw new ArgumentException(
                StringExtensions.InvariantFormat(EMLiveViews.MetaForeignPropertyDescriptor, property));


            if (Owner.Properties[propertyDescriptor.Index] != property)
                propertyDescriptor = (IPropertyDescriptorInfo)Owner.Properties.Find(property.Name, false);

            return propertyDescriptor;
        }

        internal object GetValue(PropertyDescriptor property)
        {
            // Reads go through the current state, so a modified row returns its edited value and
            // an unmodified row reads the item.
            return CurrentState[GetPropertyDescriptor(property)];
        }

        internal void SetValue(PropertyDescriptor property, object value)
        {
            var propertyDescriptor = GetPropertyDescriptor(property);

            // Read-only properties are rejected before any state sees the write.
            if (propertyDescriptor.IsReadOnly)
                throw new InvalidOperationException(StringExtensions.InvariantFormat(
                    EMCommon.PropertyCanNotBeChanged, property.Name));

            CurrentState[propertyDescriptor] = value;
        }

        // shared property access, and performant property acess from callbacks
        // base on the view row property infrastructure
        public object this[int propertyOrdinal]
        {
            get
            {
                // The getter maintains the view first; the setter does not.
                Owner.Maintain(false);
                return GetValue(ViewProperties[propertyOrdinal]);
            }
            set
            {
                SetValue(ViewProperties[propertyOrdinal], value);
            }
        }

        PropertyDescriptor GetProperty(string propertyName)
        {
            var result = ViewProperties[propertyName];
            if (result == null) throw new ArgumentException(StringExtensions.InvariantFormat(
                EMLiveViews.MetaPropertyNotFound, propertyName, 
                Owner.ItemType));
            return result;
        }

        // ADO.Net-ify shared property access from UI thread
        public object this[string propertyName]
        {
            get
            {
                Owner.Maintain(false);
                return GetValue(GetProperty(propertyName));
            }
            set
            {
                SetValue(GetProperty(propertyName), value);
            }
        }

        // used for data binding
        internal object this[PropertyDescriptor propertyDescriptor]
        {
            get { return GetValue(propertyDescriptor); }
            set
            {
                // Equal values are skipped, so a binding that writes back an unchanged value does
                // not start an edit through the unmodified state.
                if (Equals(this[propertyDescriptor], value))
                    return;
                SetValue(propertyDescriptor, value);
            }
        }

        #region Editing

        /// <summary>
        /// Returns whether editing is allowed. When it is not allowed, this either throws or
        /// returns false, depending on throwException.
        /// </summary>
        bool AssertEditable(bool editable, bool throwException)
        {
            if (editable) return true;
            if (throwException)
                throw new InvalidOperationException(EMLiveViews.RowIsNotUpdatable);
            return false;
        }

        public void BeginEdit()
        {
            BeginEditInternal(true);
        }

        /// <summary>
        /// The public BeginEdit throws when the view cannot edit, while the IEditableObject version
        /// passes false and does nothing. StartEditing always receives true, so a detached row
        /// still throws on either path.
        /// </summary>
        void BeginEditInternal(bool throwException)
        {
            if (AssertEditable(Owner.CanEdit, throwException))
                CurrentState.StartEditing(true);
        }

        public virtual void EndEdit()
        {
            CurrentState.CommitEdit();
        }

        public virtual void CancelEdit()
        {
            CurrentState.RollbackEdit();
        }

        public virtual void Delete()
        {
            // Throws when the view does not allow deletes; the current state performs the removal.
            AssertEditable(Owner.CanDelete, true);
            CurrentState.DeleteRow();
        }

        #endregion

        /// <summary>
        /// Above zero between the listener lifecycle's Start and Stop calls; handler subscriptions
        /// made in that span are not counted on the owner.
        /// </summary>
        int inPropertyChangedUnregisteringCounter;

        void IListenerLifecycle.Start()
        {
            ++inPropertyChangedUnregisteringCounter;
        }

        void IListenerLifecycle.Stop()
        {
            --inPropertyChangedUnregisteringCounter;
        }

        /// <summary>
        /// Counts each PropertyChanged subscriber on the owner view, except inside a Start/Stop
        /// span.
        /// </summary>
        void RegisterUnregisterPropertyChanged(Delegate handler, bool register)
        { 
            if (inPropertyChangedUnregisteringCounter > 0)
                return;

            if (register)
                Owner.IncreaseListenerCount(handler);
            else
                Owner.DecreaseListenerCount(handler);
        }

        public override string ToString()
        {
            // FormattingDepth is raised for the lookup and restored in finally, even if the lookup
            // throws.
            View.FormattingDepth++;
            try
            {
                // Gives "ViewRow" plus the item's one-based position, e.g. "ViewRow3" for the
                // third item; an item that is not found gives "ViewRow0", because IndexOf returns
                // -1.
                return "ViewRow" + (((System.Collections.IList)Owner.Wrapper).IndexOf(Value) + 1);
            }
            finally
            {
                View.FormattingDepth--;
            }
        }

        void IEditableObject.BeginEdit()
        {
            BeginEditInternal(false);
        }

        void IEditableObject.CancelEdit()
        {
            OnCancelEdit();
        }

        /// <summary>
        /// Lets derived rows change what IEditableObject.CancelEdit does; by default it does the
        /// same as the public CancelEdit.
        /// </summary>
        internal virtual void OnCancelEdit()
        {
            CancelEdit();
        }

        void IEditableObject.EndEdit()
        {
            OnEndEdit();
        }

        internal virtual void OnEndEdit()
        {
            EndEdit();
        }

        string IDataErrorInfo.Error
        {
            get
            {
                // Errors come from the item when it implements IDataErrorInfo; otherwise the row
                // reports no error.
                var errorInfo = ValueInternal as IDataErrorInfo;
                if (errorInfo == null)
                    return null;
                return errorInfo.Error;
            }
        }

        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                var errorInfo = ValueInternal as IDataErrorInfo;
                if (errorInfo == null)
                    return null;
                return errorInfo[columnName];
            }
        }

        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            // The row describes itself with the item type's attributes and name, but the property
            // lists below are the view's own collection, and any attribute filter is ignored.
            return TypeDescriptor.GetAttributes(Owner.ItemType);
        }

        string ICustomTypeDescriptor.GetClassName()
        {
            return Owner.ItemType.Name;
        }

        string ICustomTypeDescriptor.GetComponentName()
        {
            return null;
        }

        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            return null;
        }

        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            return null;
        }

        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            return Owner.DefaultPublicProperty;
        }

        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            return null;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            return EventDescriptorCollection.Empty;
        }

        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            return EventDescriptorCollection.Empty;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return ViewProperties;
        }

        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return ViewProperties;
        }

        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            // Binding passes the row itself, not the item, to the descriptors.
            return this;
        }

        public override event PropertyChangedEventHandler PropertyChanged
        {
            // Each add or remove also updates the owner's listener count, except inside a
            // Start/Stop span; AddBasePropertyChanged and RemoveBasePropertyChanged subscribe
            // without counting.
            add
            {
                base.PropertyChanged += value;
                RegisterUnregisterPropertyChanged(value, true);
            }
            remove
            {
                base.PropertyChanged -= value;
                RegisterUnregisterPropertyChanged(value, false);
            }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            if (SuppressNotification)
                return;

            // Raises the event through the trampoline, then passes the same name to the item if
            // the item is linked to this row. SuppressNotification is set while the item handles
            // it and cleared even if the item throws.
            Trampoline.Current.EnsureRunning(() =>
            {
                RaiseBasePropertyChanged(propertyName);
                var item = ValueInternal as IViewRowItem;
                if (item != null && item.GetRow() == this)
                {
                    SuppressNotification = true;
                    try
                    {
                        item.OnPropertyChanged(propertyName);
                    }
                    finally
                    {
                        SuppressNotification = false;
                    }
                }
            });
        }

        internal void AddBasePropertyChanged(PropertyChangedEventHandler handler)
        {
            base.PropertyChanged += handler;
        }

        internal void RemoveBasePropertyChanged(PropertyChangedEventHandler handler)
        {
            base.PropertyChanged -= handler;
        }

        internal bool HasPins
        {
            get { return Pins.HasPins; }
        }

        internal bool IsUnpinning
        {
            get { return Pins.IsUnpinning; }
        }

        internal virtual IEnumerable<ViewRow> EnumerateParents()
        {
            // Yields the base row unless it is null or this row itself; the method is virtual so
            // derived rows can yield other parents.
            var parent = GetBaseRow();
            if (parent != null && parent != this)
                yield return parent;
        }

        /// <summary>
        /// Records the current parents, and on dispose unpins the parents that are gone and pins
        /// the new ones, so pin counts follow the row; e.g. parents {A} before and {B} after unpin
        /// A and pin B. An unpinned row adds no pins to parents, so it gets an empty disposable.
        /// </summary>
        internal IDisposable SnapshotParentRows()
        {
            if (!HasPins)
                return Disposable.Empty;

            var previousRows = EnumerateParents().ToList();
            return Disposable.Create(() =>
            {
                var currentRows = EnumerateParents().ToList();
                foreach (var row in previousRows.Except(currentRows))
                    row.ChangePinCount(false);
                foreach (var row in currentRows.Except(previousRows))
                    row.ChangePinCount(true);
            });
        }

        /// <summary>
        /// Acts only when the row crosses between pinned and not pinned; e.g. going from 1 to 2
        /// only counts, while going from 1 to 0 propagates to the parents. While unpinning, the
        /// count is held at -1 so IsUnpinning is true as the parents unpin, OnUnpinning runs and
        /// the view is maintained; it is reset to 0 afterwards, even on failure.
        /// </summary>
        void ChangePinCount(bool pin)
        {
            var hadPins = HasPins;
            if (pin)
                Pins.Count++;
            else
                Pins.Count--;

            if (HasPins == hadPins)
                return;

            var unpinning = !HasPins;
            if (unpinning)
                Pins.Count = -1;
            try
            {
                foreach (var parent in EnumerateParents())
                    parent.ChangePinCount(pin);

                if (unpinning)
                {
                    OnUnpinning();
                    Owner.Maintain(false);
                    return;
                }

                OnPinned();
            }
            finally
            {
                if (unpinning)
                    Pins.Count = 0;
            }
        }

        /// <summary>
        /// Pins now and unpins when the returned object is disposed; ModifiedRowState holds one for
        /// as long as it is attached.
        /// </summary>
        internal IDisposable PinScope()
        {
            ChangePinCount(true);
            return Disposable.Create(Unpin);
        }

        internal virtual void OnPinned()
        {
        }

        internal virtual void OnUnpinning()
        {
            // The owner is told first, then Unpinned is raised.
            Owner.OnRowUnpinning(this);
            var handler = Unpinned;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        internal event EventHandler Unpinned;

        [DebuggerHidden]
        void RaiseBasePropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
        }

        internal virtual void Pin()
        {
            ChangePinCount(true);
        }

        internal virtual void Unpin()
        {
            ChangePinCount(false);
        }
    }
}
