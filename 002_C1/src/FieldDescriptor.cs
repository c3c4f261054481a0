/*
 * Reads and writes a field's value through reflection, and converts written values to the field's
 * type first.
 */
using System;
using System.Reflection;

/// <summary>
/// Describes a field of a type.
/// </summary>
internal class FieldDescriptor : PropertyDescriptorBase
{
    public readonly FieldInfo field;

    public override Type PropertyType
    {
        get { return this.field.FieldType; }
    }

    public override MemberInfo Member
    {
        get { return this.field; }
    }

    public FieldDescriptor(FieldInfo field)
        : base(field)
    {
        this.field = field;
    }

    protected override object GetValueCore(object component)
    {
        return this.field.GetValue(component);
    }

    protected override void SetValueCore(object component, object value)
    {
        // ConvertValue adapts IConvertible values and nulls to the field's type before
        // FieldInfo.SetValue stores them.
        this.field.SetValue(component, this.ConvertValue(value));
    }
}
