/*
 * Button subclass that carries an image source plus an integer width and height as dependency
 * properties, so a theme template can bind to them. Its default style is looked up under
 * ImageButton's own type key.
 */
using System.Windows.Controls;
using System.Windows;

namespace JalneZo.Themes.CustomControls.Item
{
    public class ImageButton: Button
    {
        public static readonly DependencyProperty ImageWidthProperty;
        public static readonly DependencyProperty ImageHeightProperty;
        public static readonly DependencyProperty ImageSourceProperty;
       

        static ImageButton()
        {
            // Both size properties are int and return 0x30 until a value is set.
            ImageWidthProperty = DependencyProperty.Register("ImageWidth",
            typeof(int), typeof(ImageButton), new PropertyMetadata(0x30));

            ImageHeightProperty = DependencyProperty.Register("ImageHeight",
            typeof(int), typeof(ImageButton), new PropertyMetadata(0x30));


            // Registered without metadata, so ImageSource stays null until a value is assigned.
            ImageSourceProperty = DependencyProperty.Register("ImageSource",
               typeof(System.Windows.Media.ImageSource), typeof(ImageButton));

            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageButton),
                new FrameworkPropertyMetadata(typeof(ImageButton)));
        }

        /// <summary>
        /// These wrappers only call GetValue and SetValue; bindings and styles set the dependency
        /// property directly without going through them.
        /// </summary>
        public int ImageWidth
        {
            get { return (int)GetValue(ImageWidthProperty); }
            set { SetValue(ImageWidthProperty, value); }
        }
        public int ImageHeight
        {
            get { return (int)GetValue(ImageHeightProperty); }
            set { SetValue(ImageHeightProperty, value); }
        }
        public System.Windows.Media.ImageSource ImageSource
        {
            get { return (System.Windows.Media.ImageSource)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

    }
}
