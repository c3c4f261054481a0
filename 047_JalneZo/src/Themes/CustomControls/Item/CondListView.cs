/*
 * ListView subclass that adds an object-typed ListDataContext dependency property and looks up its
 * default style under its own type key.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Item
{
    public class CondListView : ListView
    {
        public static readonly DependencyProperty SelectedIndexProperty;
        public static readonly DependencyProperty ListDataContextProperty;


        static CondListView()
        {
            // This SelectedIndex refers to the property inherited from ListView.
            SelectedIndexProperty = ListView.SelectedIndexProperty;

            // The object-typed ListDataContext defaults to the integer 0x30.
            ListDataContextProperty = DependencyProperty.Register("ListDataContext",
            typeof(object), typeof(CondListView), new PropertyMetadata(0x30));


            // Makes WPF look for a theme style keyed by CondListView instead of the one for
            // ListView.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(CondListView),
                new FrameworkPropertyMetadata(typeof(CondListView)));
        }

        /// <summary>
        /// Hides the inherited SelectedIndex but reads and writes the same
        /// ListView.SelectedIndexProperty, so bindings to either name touch one value.
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object ListDataContext
        {
            get { return GetValue(ListDataContextProperty); }
            set { SetValue(ListDataContextProperty, value); }
        }
    }
}
