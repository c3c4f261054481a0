/*
 * Exposes a wrapped property as another type. Reads pass the base value through a converter chosen
 * in the constructor, and writes convert back to the base property's type. The converter is either
 * a supplied static method that takes the value, an instance method called on the value, or
 * ConvertToType by default. The descriptor is read-only when the base is, or when the target type
 * cannot be assigned to the base type and the two are not both primitive.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Threading;
using C1;
using C1.LiveLinq.Metadata;

/// <summary>
/// Presents a property with values converted to another type.
/// </summary>
internal sealed class ConvertingPropertyDescriptor : PropertyDescriptorDecorator
{
    private readonly Type targetType;
    private Func<object, object> converter;

    public override Type PropertyType
    {
        get { return this.targetType; }
    }

    public ConvertingPropertyDescriptor(PropertyDescriptor property, Type targetType)
        : this(property, targetType, null)
    {
    }

    public ConvertingPropertyDescriptor(PropertyDescriptor property, Type targetType, MethodInfo conversionMethod)
        : base(property)
    {
        this.targetType = targetType;
        if (conversionMethod != null)
        {
            if (conversionMethod.IsStatic)
            {
                // A static conversion method gets the value as its only argument.
                this.converter = value => conversionMethod.Invoke(null, new object[] { value });
                return;
            }
            // An instance conversion method is called on the value itself with no arguments, and
            // its return value becomes the converted value.
            this.converter = value => conversionMethod.Invoke(value, null);
            return;
        }
        this.converter = this.ConvertToType;
    }

    /// <summary>
    /// A value that already fits the target type is returned as is; any other value goes through
    /// Convert.ChangeType with the current culture, so an int 5 with a string target becomes "5". A
    /// null yields the default of a value-type target, such as 0 for int.
    /// </summary>
    private object ConvertToType(object value)
    {
        if (value == null)
        {
            if (this.targetType.IsValueType)
                return ReflectionExtensions.GetDefaultValue(this.targetType);
            return value;
        }
        if (this.targetType.IsAssignableFrom(value.GetType()))
            return value;
        return Convert.ChangeType(value, this.targetType, Thread.CurrentThread.CurrentCulture);
    }

    protected override object GetValueCore(object component)
    {
        object value = base.GetValueCore(component);
        // A null base value is returned without calling the converter, whichever converter was
        // chosen.
        if (value == null)
            return value;
        return this.converter(value);
    }

    protected override void SetValueCore(object component, object value)
    {
        // Writes go through Convert.ChangeType into the base property's type even when a conversion method
        // was supplied for reads.
        if (value != null && !_baseProperty.PropertyType.IsAssignableFrom(value.GetType()))
            value = Convert.ChangeType(value, _baseProperty.PropertyType, CultureInfo.CurrentCulture);
        base.SetValueCore(component, value);
    }

    private bool IsConvertible
    {
        get
        {
            // Writes are allowed when a target value can be stored in the base type, or when both
            // types are primitive, as with int and long.
            return _baseProperty.PropertyType.IsAssignableFrom(this.targetType) ||
                _baseProperty.PropertyType.IsPrimitive && this.targetType.IsPrimitive;
        }
    }

    public override bool IsReadOnly
    {
        get { return base.IsReadOnly || !this.IsConvertible; }
    }

    public override bool Equals(object obj)
    {
        if (base.Equals(obj))
            return true;
        // The descriptor also equals its wrapped property when the target type derives from the
        // base property's type.
        return this.targetType.IsSubclassOf(_baseProperty.PropertyType) && _baseProperty.Equals(obj);
    }

    public override int GetHashCode()
    {
        // Hashing the wrapped property keeps the hash the same as the base descriptor's, which
        // matches the equality with it above.
        return _baseProperty.GetHashCode();
    }
}
