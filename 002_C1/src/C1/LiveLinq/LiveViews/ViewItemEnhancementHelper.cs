/*
 * Serves as the helper that an enhanced item forwards to, so the item can read and write its
 * values by name through the row it is bound to. It also describes the item to data binding
 * through a custom type descriptor built from EnhancedObjectAttribute. Property-change handlers
 * are kept in changedHandler and raised with the item as sender. Each handler is also counted as a
 * listener on the item's current row, so the row knows someone is watching it.
 */
namespace C1.LiveLinq.LiveViews {

	using System;
using System.Collections.Generic;
using C1.LiveLinq.Utils.DataBinding;
using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ViewItemEnhancementHelper : ICustomTypeDescriptor {

		/// <summary>
		/// Every value lookup, attribute query and row lookup goes through this item; Get, Set and
		/// the event accessors ask it for its row on each call instead of using _row.
		/// </summary>
		private IViewRowItem _item;
		private ViewRow _row;
		private PropertyChangedEventHandler changedHandler;

		public ViewRow Row {
			get { return _row; }
			// Moves the listener registration of the current changedHandler from the old row to
			// the new one. Assigning the same instance again returns early, so the count is not
			// raised twice.
			set {
				if (ReferenceEquals(_row, value)) return;
				if (_row != null) _row.Listeners.DecreaseListenerCount(changedHandler);
				_row = value;
				if (_row != null) _row.Listeners.IncreaseListenerCount(changedHandler);
			}
		}

		private Type ItemType {
			get {
				// BaseType will be the original, non-enhanced type.
				return _item.GetType().BaseType;
			}
		}

		public ViewItemEnhancementHelper(IViewRowItem item) {
			this._item = item;
		}

		/// <summary>
		/// Returns defaultValue when there is no row or the stored value is not a T. For example, a
		/// null value with T = int gives defaultValue, because null is never an int.
		/// </summary>
		public T Get<T>(string propName, T defaultValue) {
            var row = _item.GetRow();
            if (row != null) {
                var val = row[propName];
                if (val is T)
                    return (T)val;
            }
            return defaultValue;
		}

		/// <summary>
		/// Returns false, and writes nothing, when the item has no row; otherwise the row decides
		/// how the value is stored.
		/// </summary>
		public bool Set<T>(string propName, T value) {
			var row = _item.GetRow();
			if (row == null) return false;
			row[propName] = value;
			return true;
		}

		public string RowToString() {
			var row = _item.GetRow();
			return row == null ? ItemType.Name : row.ToString();
		}

		// The item's ICustomAttributeProvider methods forward here; they answer for the item's type.
		public object[] GetCustomAttributes(bool inherit) {
			return _item.GetType().GetCustomAttributes(inherit);
		}

		public object[] GetCustomAttributes(Type attributeType, bool inherit) {
			return _item.GetType().GetCustomAttributes(attributeType, inherit);
		}

		public bool IsDefined(Type attributeType, bool inherit) {
			return _item.GetType().IsDefined(attributeType, inherit);
		}

		/// <summary>
		/// Unlike the reflection methods above, which query the enhanced runtime type, this reports
		/// the attributes of ItemType.
		/// </summary>
		AttributeCollection ICustomTypeDescriptor.GetAttributes() {
			return TypeDescriptor.GetAttributes(ItemType);
		}

		string ICustomTypeDescriptor.GetClassName() {
			return ItemType.Name;
		}

		string ICustomTypeDescriptor.GetComponentName() {
			return null;
		}

		TypeConverter ICustomTypeDescriptor.GetConverter() {
			return null;
		}

		EventDescriptor ICustomTypeDescriptor.GetDefaultEvent() {
			return null;
		}

		PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty() {
			return null;
		}

		object ICustomTypeDescriptor.GetEditor(Type editorBaseType) {
			return null;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents() {
			return EventDescriptorCollection.Empty;
		}

		EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes) {
			return EventDescriptorCollection.Empty;
		}

		/// <summary>
		/// PropertyNames and PropertyTypes are matched by index. A name with no public property on
		/// the enhanced type is skipped. If the reflected type differs from the declared one, for
		/// example a property typed object declared as decimal, the descriptor is wrapped in a
		/// converting one. With no attribute, the collection is empty.
		/// </summary>
		public PropertyDescriptorCollection GetProperties() {
			var descriptors = new List<PropertyDescriptor>();
			var attr = (EnhancedObjectAttribute)Attribute.GetCustomAttribute(_item.GetType(), typeof(EnhancedObjectAttribute));
			if (attr != null) {
				for (int i = 0; i < attr.PropertyNames.Length; i++) {
					var prop = _item.GetType().GetProperty(attr.PropertyNames[i]);
					if (prop == null) continue;
					PropertyDescriptor desc = new ReflectedPropertyDescriptor(prop);
					if (desc.PropertyType != attr.PropertyTypes[i])
						desc = new ConvertingPropertyDescriptor(desc, attr.PropertyTypes[i]);
					descriptors.Add(desc);
				}
			}
			return new PropertyDescriptorCollection(descriptors.ToArray());
		}

		/// <summary>
		/// The attribute filter is ignored; the same set is returned as from the parameterless
		/// overload.
		/// </summary>
		PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes) {
			return this.GetProperties();
		}

		/// <summary>
		/// Descriptors operate on the item itself, not on this helper.
		/// </summary>
		object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd) {
			return _item;
		}

		public event PropertyChangedEventHandler PropertyChanged {
			// Each handler is stored locally and also counted on whichever row the item has at
			// that moment. With no row, only the local delegate changes.
			add {
				changedHandler += value;
				var row = _item.GetRow();
				if (row != null) row.Listeners.IncreaseListenerCount(value);
			}
			remove {
				changedHandler -= value;
				var row = _item.GetRow();
				if (row != null) row.Listeners.DecreaseListenerCount(value);
			}
		}

		/// <summary>
		/// The item, not the helper, is passed as sender.
		/// </summary>
		public void OnPropertyChanged(string propertyName) {
			var h = this.changedHandler;
			if (h != null)
				h(_item, new PropertyChangedEventArgs(propertyName));
		}

	}

}
