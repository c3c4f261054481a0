/*
 * Looks up a property by name on each component's runtime type, through reflection on every get
 * and set, so one descriptor can serve unrelated types. ComponentType and PropertyType both report
 * object. A missing property, a missing accessor or an indexer makes a read return null and a
 * write do nothing.
 */
using System;
using System.Linq;
using System.Reflection;

using C1.LiveLinq.Listeners;

class NamedPropertyDescriptor : PropertyDescriptorBase2
{
    private string _member;

    public string PropertyName
    {
        get { return _member; }
        private set { _member = value; }
    }
    public NamedPropertyDescriptor(string member)
        : base(member, null)
    {
        this.PropertyName = member;
    }

    PropertyInfo GetPropertyInfo(object component)
    {
        if (component == null)
            return null;

        // The lookup runs on every call and is not cached, so each component is resolved by its
        // own runtime type.
        return component.GetType().GetProperty(this.PropertyName);
    }
    protected override void SetValueCore(object component, object value)
    {
        PropertyInfo pi = GetPropertyInfo(component);
        if (pi == null)
            return;

        MethodInfo mi = pi.GetSetMethod();
        // A setter with more than one parameter belongs to an indexer, which this descriptor
        // cannot supply, so the write is skipped.
        if (mi == null || mi.GetParameters().Count() > 1)
            return;

        mi.Invoke(component, new object[] { value });
    }
    protected override object GetValueCore(object component)
    {
        PropertyInfo pi = GetPropertyInfo(component);
        if (pi != null)
        {
            MethodInfo mi = pi.GetGetMethod();
            if (mi != null)
            {
                // A getter that takes parameters belongs to an indexer, so the read falls through
                // to null.
                if (!mi.GetParameters().Any())
                    return mi.Invoke(component, null);
            }
        }
        return null;
    }

    public override Type ComponentType
    {
        get
        {
            // Reporting object lets IsValidComponent accept any non-null component.
            return typeof(object);
        }
    }
    public override Type PropertyType
    {
        get
        {
            return typeof(object);
        }
    }
}
