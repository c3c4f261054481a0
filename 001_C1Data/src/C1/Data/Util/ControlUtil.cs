using System;
using System.Windows;
using System.Windows.Media;

namespace C1.Data.Util
{
    /// <summary>
    /// Visual-tree helpers for the control handlers.
    /// </summary>
    internal static class ControlUtil
    {
        /// <summary>
        /// True for an element whose dispatcher still runs.
        /// </summary>
        internal static bool IsAlive(DependencyObject element)
        {
            return element != null && element.Dispatcher != null && !element.Dispatcher.HasShutdownStarted;
        }

        /// <summary>
        /// The first descendant of type T (depth first) that matches the predicate; a null
        /// predicate matches any.
        /// </summary>
        internal static T FindDescedant<T>(DependencyObject element, Func<T, bool> predicate) where T : DependencyObject
        {
            if (element == null)
                return null;
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                var match = child as T;
                if (match != null && (predicate == null || predicate(match)))
                    return match;
                match = FindDescedant(child, predicate);
                if (match != null)
                    return match;
            }
            return null;
        }
    }
}
