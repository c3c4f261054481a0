// Stand-in for the shared controls library's extension helpers (C1.WPF.Extensions): the visual parents of an
// element and the type under a nullable, which 019_Olap calls.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Extension helpers.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// Gets the visual parents of an element that are framework elements, nearest first.
        /// </summary>
        public static IEnumerable<FrameworkElement> GetAllParents(this FrameworkElement element)
        {
            for (DependencyObject p = VisualTreeHelper.GetParent(element); p != null; p = VisualTreeHelper.GetParent(p))
            {
                var fe = p as FrameworkElement;
                if (fe != null)
                    yield return fe;
            }
        }

        /// <summary>
        /// Gets the type under a nullable type, or the type itself.
        /// </summary>
        public static Type GetNonNullableType(this Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }
    }
}
