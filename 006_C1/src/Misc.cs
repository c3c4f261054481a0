using System;
using System.Windows;
using System.Windows.Data;

/// <summary>
/// Small helpers for the control handlers.
/// </summary>
internal static class Misc
{
    /// <summary>
    /// Copies to <paramref name="target"/> the values (or bindings) set locally on <paramref name="source"/> for
    /// the writable dependency properties that <paramref name="type"/> (or a base of it) declares.
    /// </summary>
    internal static void CopyProperties(DependencyObject source, DependencyObject target, Type type)
    {
        var entries = source.GetLocalValueEnumerator();
        while (entries.MoveNext())
        {
            var property = entries.Current.Property;
            if (property.ReadOnly || !property.OwnerType.IsAssignableFrom(type))
                continue;
            // A bound value is copied as its binding, which the target then evaluates itself.
            var binding = entries.Current.Value as BindingExpressionBase;
            if (binding != null)
                BindingOperations.SetBinding(target, property, binding.ParentBindingBase);
            else
                target.SetValue(property, entries.Current.Value);
        }
    }
}
