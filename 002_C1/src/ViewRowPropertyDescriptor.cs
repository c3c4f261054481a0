/*
 * Presents a property of the underlying item as a property of a ViewRow. Reads and writes go
 * through the row's indexer, keyed by this descriptor. Change notification, reset and
 * serialization calls go straight to the wrapped descriptor, applied to the row's ValueInternal.
 * The PropertyBinding decides read-only status. Equality rests on the reference identity of the
 * wrapped descriptor and the binding together.
 */
using System;
using System.ComponentModel;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Metadata;

internal sealed class ViewRowPropertyDescriptor : PropertyDescriptor, IPropertyDescriptorInfo, IListenerProvider
{
	private PropertyDescriptor descriptor;
	private bool disableNotify;

	private int index = default(int);
	int IPropertyDescriptorInfo.Index
	{
		get { return this.index; }
		set { this.index = value; }
	}

	PropertyDescriptor IPropertyDescriptorInfo.Descriptor
	{
		get { return this.descriptor; }
	}

	private PropertyBinding binding;
	PropertyBinding IPropertyDescriptorInfo.Owner
	{
		get { return this.binding; }
	}

	/// <summary>
	/// Backed by disableNotify, which ViewRowPropertyInfo exposes as ImmediateUpdate. On a
	/// read-only property, any set throws InvalidOperationException.
	/// </summary>
	public bool IsVisible
	{
		get { return this.disableNotify; }
		set
		{
			if (IsReadOnly)
				throw new InvalidOperationException();

			this.disableNotify = value;
		}
	}

	internal ViewRowPropertyDescriptor(PropertyDescriptor pd, PropertyBinding info)
		: base(pd)
	{
		descriptor = pd;
		binding = info;
		// Set after binding is assigned because IsReadOnly reads the binding; an updatable
		// property therefore starts with IsVisible true.
		disableNotify = !IsReadOnly;
	}

	public override object GetValue(object component)
	{
		var row = component as ViewRow;
		// A component that is not a ViewRow reads as null, and SetValue ignores it.
		return row == null ? null : row[this];
	}

	public override void SetValue(object component, object value)
	{
		var row = component as ViewRow;
		if (row != null)
			row[this] = value;
	}

	public override Type ComponentType
	{
		get { return typeof(ViewRow); }
	}

	public override Type PropertyType
	{
		get { return descriptor.PropertyType; }
	}

	public override bool IsReadOnly
	{
		// With no binding, or with one after DisableUpdate, the property is read-only.
		get { return binding == null || !binding.IsUpdatable; }
	}

	public override bool Equals(object obj)
	{
		var pd = obj as ViewRowPropertyDescriptor;
		// Both fields are compared by reference, so two descriptors over the same wrapped
		// descriptor with null bindings are equal.
		return pd != null
				&& (object)binding == (object)pd.binding
				&& (object)descriptor == (object)pd.descriptor;
	}

	public override int GetHashCode()
	{
		// A null binding leaves the wrapped descriptor's hash unchanged, which keeps the hash
		// consistent with Equals.
		var hash = descriptor.GetHashCode();
		if (binding != null)
			hash ^= binding.GetHashCode();
		return hash;
	}

	public override void AddValueChanged(object component, EventHandler handler)
	{
		var row = component as ViewRow;
		// Handlers attach to the underlying item, not to the row, so they fire when that object
		// reports its changes.
		if (row != null)
			descriptor.AddValueChanged(row.ValueInternal, handler);
	}

	public override void RemoveValueChanged(object component, EventHandler handler)
	{
		var row = component as ViewRow;
		if (row != null)
			descriptor.RemoveValueChanged(row.ValueInternal, handler);
	}

	public override bool CanResetValue(object component)
	{
		var row = component as ViewRow;
		return row != null && descriptor.CanResetValue(row.ValueInternal);
	}

	public override void ResetValue(object component)
	{
		var row = component as ViewRow;
		if (row != null)
			descriptor.ResetValue(row.ValueInternal);
	}

	public override string Category
	{
		get { return descriptor.Category; }
	}

	public override TypeConverter Converter
	{
		get { return descriptor.Converter; }
	}

	public override string DisplayName
	{
		get { return descriptor.DisplayName; }
	}

	public override bool IsBrowsable
	{
		get { return descriptor.IsBrowsable; }
	}

	public override string Name
	{
		get { return descriptor.Name; }
	}

	public override bool SupportsChangeEvents
	{
		get { return descriptor.SupportsChangeEvents; }
	}

	public override string ToString()
	{
		return PropertyDescriptorBase2.DescribeProperty(this);
	}

	public override AttributeCollection Attributes
	{
		get { return descriptor.Attributes; }
	}

	public override bool ShouldSerializeValue(object component)
	{
		var row = component as ViewRow;
		return row != null && descriptor.ShouldSerializeValue(row.ValueInternal);
	}

	IPropertyDescriptorInfo IPropertyDescriptorInfo.WithVisibility(bool updateable)
	{
		// Passing true yields a copy with no binding, which is therefore read-only; passing false
		// keeps this binding.
		PropertyBinding newInfo = this.binding;
		if (updateable)
			newInfo = null;
		return new ViewRowPropertyDescriptor(this.descriptor, newInfo);
	}

	bool IListenerProvider.IsPublic
	{
		get { return descriptor.IsPublic(); }
	}

	PropertyChangeListener<object> IListenerProvider.CreateListener()
	{
		// The listener is created for the ViewRow type, not for the wrapped property's type.
		return PropertyChangeListener.CreateDefault(typeof(ViewRow));
	}
}
