/*
 * Reads and writes a property through delegates compiled once when the descriptor is built. The
 * delegates either come from supplied lambda expressions or are created from the PropertyInfo. The
 * descriptor is read-only exactly when no setter was made. Equality with other descriptors is by
 * PropertyInfo, but only for descriptors built without custom expressions.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using C1;
using C1.LiveLinq.Expressions;

/// <summary>
/// Describes a property of a type.
/// </summary>
internal class ReflectedPropertyDescriptor : PropertyDescriptorBase
{
    private PropertyInfo property;
    private Func<object, object> getter;
    private Action<object, object> setter;
    /// <summary>
    /// Set only by the expression constructor. It stops such descriptors from being treated as
    /// equal to plain ones for the same property.
    /// </summary>
    private bool hasCustomAccessors;

    public PropertyInfo Property
    {
        get { return this.property; }
        private set { this.property = value; }
    }

    public override MemberInfo Member
    {
        get { return this.Property; }
    }

    public override Type PropertyType
    {
        get { return this.Property.PropertyType; }
    }

    /// <summary>
    /// Creates a descriptor that uses the supplied expressions to read and write the value.
    /// </summary>
    public ReflectedPropertyDescriptor(PropertyInfo property, LambdaExpression getterExpression, LambdaExpression setterExpression)
        : base(property)
    {
        this.Property = property;
        // The getter lambda is retyped to take and return object, so it compiles to a Func<object,
        // object> whatever the property and component types are.
        this.getter = (Func<object, object>)Lambda.MakeParameterTypes(Lambda.MakeReturnType(getterExpression, typeof(object)), typeof(object)).Compile();
        // Without a setter expression the setter stays null, which makes the descriptor read-only.
        if (setterExpression != null)
            this.setter = (Action<object, object>)Lambda.MakeParameterTypes(setterExpression, typeof(object)).Compile();
        this.hasCustomAccessors = true;
    }

    public ReflectedPropertyDescriptor(PropertyInfo property)
        : base(property)
    {
        this.Property = property;
        this.getter = ReflectionExtensions.CreatePropertyGetter(property);
        // Only writable properties get a setter; otherwise IsReadOnly reports true.
        if (this.Property.CanWrite)
            this.setter = ReflectionExtensions.CreatePropertySetter(property);
    }

    /// <summary>
    /// Looks up an instance property declared on this type itself, so inherited properties are not
    /// found by name here.
    /// </summary>
    public ReflectedPropertyDescriptor(Type type, string propertyName)
        : this(type.GetProperty(propertyName, ReflectionExtensions.AllInstanceMembers | BindingFlags.DeclaredOnly))
    {
    }

    public override bool IsReadOnly
    {
        get { return this.setter == null; }
    }

    protected override object GetValueCore(object component)
    {
        return this.getter(component);
    }

    protected override void SetValueCore(object component, object value)
    {
        // The value is converted to the property type before the compiled setter stores it.
        this.setter(component, this.ConvertValue(value));
    }

    public override bool Equals(PropertyDescriptorBase obj)
    {
        ReflectedPropertyDescriptor other = obj as ReflectedPropertyDescriptor;
        // Descriptors built from expressions compare unequal here. Others are equal to any
        // ReflectedPropertyDescriptor over the same PropertyInfo.
        return !this.hasCustomAccessors && other != null && other.Property == this.Property;
    }

    public override int GetHashCode()
    {
        // Hashing by the PropertyInfo alone gives descriptors that are equal under the check above
        // the same hash.
        return this.Property.GetHashCode();
    }
}
