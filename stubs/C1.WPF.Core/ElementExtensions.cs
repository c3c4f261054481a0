// Stand-in for the shared controls library's element helper RemoveFromParent (C1.WPF), called by 014's main toolbar
// to move an element into another panel.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Element helpers.
    /// </summary>
    public static class ElementExtensions
    {
        /// <summary>
        /// Detaches an element from the panel, decorator or content control that holds it, if any.
        /// </summary>
        public static void RemoveFromParent(this FrameworkElement element)
        {
            DependencyObject parent = element.Parent;
            var panel = parent as Panel;
            if (panel != null)
            {
                panel.Children.Remove(element);
                return;
            }
            var decorator = parent as Decorator;
            if (decorator != null && decorator.Child == element)
            {
                decorator.Child = null;
                return;
            }
            var content = parent as ContentControl;
            if (content != null && content.Content == element)
            {
                content.Content = null;
            }
        }
    }
}
