/*
 * Base for descriptors backed by a reflected member. It derives the display name, the attributes
 * and the component type from the member, and builds a lambda that reads the member. Equality and
 * hashing add the member to the base's own comparison. ConvertValue adapts incoming values to the
 * property type before derived setters store them.
 */
using System;
using System.Globalization;
using System.Linq.Expressions;
using System.Reflection;
using C1;
using C1.LiveLinq.Metadata;

/// <summary>
/// Base class for property descriptors that describe a member of a type.
/// </summary>
internal abstract class PropertyDescriptorBase : PropertyDescriptorBase2, IExpressionProvider
{
    public override Type ComponentType
    {
        get { return this.Member.DeclaringType; }
    }

    private static string GetDisplayName(MemberInfo member)
    {
        // A PropertyDescriptorAttribute with a non-empty Name overrides the member's own name.
        PropertyDescriptorAttribute attribute = (PropertyDescriptorAttribute)Attribute.GetCustomAttribute(member, typeof(PropertyDescriptorAttribute));
        if (attribute != null && !string.IsNullOrEmpty(attribute.Name))
            return attribute.Name;
        return member.Name;
    }

    /// <summary>
    /// The member that the descriptor reads.
    /// </summary>
    public abstract MemberInfo Member { get; }

    protected PropertyDescriptorBase(MemberInfo member)
        : base(GetDisplayName(member), Attribute.GetCustomAttributes(member))
    {
    }

    /// <summary>
    /// Gets a lambda expression that accesses the member.
    /// </summary>
    public LambdaExpression AsExpression()
    {
        // The parameter is typed as the declaring type, so for a member Name this yields x =>
        // x.Name.
        ParameterExpression parameter = Expression.Parameter(this.ComponentType, "x");
        return Expression.Lambda(Expression.MakeMemberAccess(parameter, this.Member), parameter);
    }

    public override bool IsPublic
    {
        // The member counts as public when GetAccessModifier reports OptionKind.None.
        get { return ReflectionExtensions.GetAccessModifier(this.Member) == OptionKind.None; }
    }

    public virtual bool Equals(PropertyDescriptorBase obj)
    {
        if (obj == null)
            return false;
        if ((object)this == obj)
            return true;
        // Two descriptors are equal when the base comparison holds and they wrap the same member.
        return base.Equals((object)obj) && object.Equals(obj.Member, this.Member);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;
        // This first check compares references.
        if (this == obj)
            return true;
        return this.Equals(obj as PropertyDescriptorBase);
    }

    public override int GetHashCode()
    {
        // The multiplication is done before the exclusive-or, so this is (base hash * 397) ^
        // member hash.
        return base.GetHashCode() * 397 ^ this.Member.GetHashCode();
    }

    /// <summary>
    /// Converts a value to the type of the property.
    /// </summary>
    protected object ConvertValue(object value)
    {
        // Valid values pass through unchanged. An invalid IConvertible value goes through
        // Convert.ChangeType with the current culture, so "42" written to an int property becomes
        // 42. A null written to a value type becomes that type's default. Anything else is
        // returned as is.
        if (!ReflectionExtensions.IsValidValue(this.PropertyType, value))
        {
            if (value is IConvertible)
                value = Convert.ChangeType(value, this.PropertyType, CultureInfo.CurrentCulture);
            else if (value == null && this.PropertyType.IsValueType)
                value = ReflectionExtensions.GetDefaultValue(this.PropertyType);
        }
        return value;
    }
}
