using System;
using System.ComponentModel;

/// <summary>
/// The property that stands for an item itself, such as the Value of an aggregation: reading it
/// gives the item.
/// </summary>
internal sealed class TrackedPropertyDescriptor : PropertyDescriptor
{
	private readonly Type _type;

	public TrackedPropertyDescriptor(Type type, string name)
		: base(name, new Attribute[0])
	{
		_type = type;
	}

	public override Type ComponentType
	{
		get { return _type; }
	}

	public override Type PropertyType
	{
		get { return _type; }
	}

	public override bool IsReadOnly
	{
		get { return true; }
	}

	public override object GetValue(object component)
	{
		return component;
	}

	public override void SetValue(object component, object value)
	{
		throw new NotSupportedException();
	}

	public override bool CanResetValue(object component)
	{
		return false;
	}

	public override void ResetValue(object component)
	{
	}

	public override bool ShouldSerializeValue(object component)
	{
		return false;
	}
}
