/*
 * A bare Control whose look and content come entirely from the style keyed to its type; it defines
 * no properties or logic.
 */
namespace JalneZo.Themes.CustomControls.Item
{
    using System.Windows;
    using System.Windows.Controls;

    public class EtherBarcodeSettingItem : Control
    {
        static EtherBarcodeSettingItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EtherBarcodeSettingItem), new FrameworkPropertyMetadata(typeof(EtherBarcodeSettingItem)));
        }
    }
}
