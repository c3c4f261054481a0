// Stand-in for the shared controls library's platform helpers (C1.WPF.PlatformIndependent, C1.WPF.Extensions),
// holding only what the Gantt control (015) calls: design-mode detection, visual-tree search and
// element-to-element transforms, each handed on to WPF.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF
{
    /// <summary>
    /// Helpers that hide differences between the hosting platforms.
    /// </summary>
    public static class PlatformIndependent
    {
        /// <summary>
        /// Parses XAML text into an object of type <typeparamref name="T"/> (019's panel builds its value template so).
        /// </summary>
        public static T C1LoadXaml<T>(string xaml)
        {
            return (T)System.Windows.Markup.XamlReader.Parse(xaml);
        }

        public static bool IsInDesignMode(DependencyObject element)
        {
            return DesignerProperties.GetIsInDesignMode(element);
        }
    }

    /// <summary>
    /// Extension methods over the visual tree.
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// Returns every descendant of <paramref name="element"/> of type <typeparamref name="T"/>.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            var list = new List<T>();
            if (element == null)
                return list;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T)
                    list.Add((T)child);
                list.AddRange(GetChildren<T>(child));
            }
            return list;
        }

        /// <summary>
        /// Returns the transform from <paramref name="element"/> to <paramref name="visual"/>.
        /// </summary>
        public static GeneralTransform C1TransformToVisual(UIElement element, Visual visual)
        {
            return element.TransformToVisual(visual);
        }
    }
}
