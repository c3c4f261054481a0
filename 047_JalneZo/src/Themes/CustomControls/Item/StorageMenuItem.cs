/*
 * Control with one integer Storage dependency property, defaulting to 0x30, whose look comes from
 * a theme style keyed by its own type.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalneZo.Themes.CustomControls.Item
{
    public class StorageMenuItem : Control
    {
        public static readonly DependencyProperty StorageProperty;

        public int Storage
        {
            get { return (int)GetValue(StorageProperty); }
            set { SetValue(StorageProperty, value); }
        }

        static StorageMenuItem()
        {
            // Registered as int, so SetValue accepts only integer values.
            StorageProperty = DependencyProperty.Register("Storage",
                typeof(int), typeof(StorageMenuItem), new PropertyMetadata(0x30));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(StorageMenuItem),
                new FrameworkPropertyMetadata(typeof(StorageMenuItem)));
        }
    }
}
