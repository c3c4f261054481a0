// Stand-in for the shared controls library's colour picker (C1.WPF.Extended.C1ColorPicker): the look that 019_Olap's
// style editors show. The default template is a drop-down of the named colours (Transparent among them) whose
// choice is SelectedColor; its drop-down state is IsDropDownOpen.
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.Extended
{
    public partial class C1ColorPicker
    {
        static C1ColorPicker()
        {
            TemplateProperty.OverrideMetadata(typeof(C1ColorPicker), new FrameworkPropertyMetadata(CreateTemplate()));
        }

        static ControlTemplate CreateTemplate()
        {
            var brushes = typeof(Brushes).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Select(pi => (SolidColorBrush)pi.GetValue(null, null)).ToList();

            var swatch = new FrameworkElementFactory(typeof(Rectangle));
            swatch.SetValue(FrameworkElement.WidthProperty, 14.0);
            swatch.SetValue(FrameworkElement.HeightProperty, 14.0);
            swatch.SetValue(Shape.StrokeProperty, Brushes.Gray);
            swatch.SetBinding(Shape.FillProperty, new Binding());
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 0, 0, 0));
            name.SetBinding(TextBlock.TextProperty, new Binding("Color"));
            var item = new FrameworkElementFactory(typeof(StackPanel));
            item.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            item.AppendChild(swatch);
            item.AppendChild(name);

            var combo = new FrameworkElementFactory(typeof(ComboBox));
            combo.SetValue(ItemsControl.ItemsSourceProperty, brushes);
            combo.SetValue(ItemsControl.ItemTemplateProperty, new DataTemplate { VisualTree = item });
            combo.SetValue(Selector.SelectedValuePathProperty, "Color");
            combo.SetBinding(Selector.SelectedValueProperty, new Binding("SelectedColor") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            combo.SetBinding(ComboBox.IsDropDownOpenProperty, new Binding("IsDropDownOpen") { RelativeSource = RelativeSource.TemplatedParent, Mode = BindingMode.TwoWay });
            return new ControlTemplate(typeof(C1ColorPicker)) { VisualTree = combo };
        }
    }
}
