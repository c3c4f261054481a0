using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace C1.WPF.Schedule
{
    /// <summary>
    /// Visual tree searches used by the cell factories.
    /// </summary>
    internal static class VTreeHelper
    {
        /// <summary>
        /// Returns the first descendant of <paramref name="element"/> (depth first) whose type is
        /// <paramref name="type"/> or derives from it, or null.
        /// </summary>
        public static DependencyObject GetChildOfType(DependencyObject element, Type type)
        {
            if (element == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (type.IsInstanceOfType(child))
                    return child;
                var found = GetChildOfType(child, type);
                if (found != null)
                    return found;
            }
            // A Border's child may not be in the visual tree before the first layout pass.
            var border = element as System.Windows.Controls.Border;
            if (count == 0 && border != null && border.Child != null)
                return type.IsInstanceOfType(border.Child) ? border.Child : GetChildOfType(border.Child, type);
            return null;
        }

        /// <summary>
        /// Returns the nearest visual or logical parent of <paramref name="element"/> of type
        /// <paramref name="type"/>, or null.
        /// </summary>
        public static DependencyObject GetParentOfType(this DependencyObject element, Type type)
        {
            for (var p = GetParent(element); p != null; p = GetParent(p))
                if (type.IsInstanceOfType(p))
                    return p;
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            var parent = element is Visual ? VisualTreeHelper.GetParent(element) : null;
            return parent ?? LogicalTreeHelper.GetParent(element);
        }
    }

    /// <summary>
    /// Builds bindings from property expressions.
    /// </summary>
    internal static class BindingExtensions
    {
        /// <summary>
        /// Sets the binding's source to <paramref name="source"/> and its path to the property that
        /// <paramref name="property"/> names.
        /// </summary>
        public static Binding From<T>(this Binding binding, T source, Expression<Func<T, object>> property)
        {
            System.Linq.Expressions.Expression body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            binding.Source = source;
            binding.Path = new PropertyPath(((MemberExpression)body).Member.Name);
            return binding;
        }
    }
}
