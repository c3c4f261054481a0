/*
 * Picks the data template for each item by its FunctionType. Each of the five function kinds maps
 * to its own template property, and any other kind gets EmptyTemplete.
 */
using System.Windows;
using System.Windows.Controls;
using static JalneZo.Common;

namespace JalneZo
{
    public class AllMonitorTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template property starts as null, so a kind whose property was never assigned gets
        /// null as its template.
        /// </summary>
        public DataTemplate ButtonTemplete { get; set; }
        public DataTemplate ToggleTemplete { get; set; }
        public DataTemplate LampTemplete { get; set; }
        public DataTemplate DispTemplete { get; set; }
        public DataTemplate EtherWriteTemplete { get; set; }
        public DataTemplate EmptyTemplete { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            try
            {
                // Every branch casts item to FunctionClass again. A null item or an item of
                // another type throws here, and the catch below prints the message to the console.
                if (((FunctionClass)item).FunctionType == FunctionClass.FuncType.Button)
                    return ButtonTemplete;
                else if (((FunctionClass)item).FunctionType == FunctionClass.FuncType.Toggle)
                    return ToggleTemplete;
                else if (((FunctionClass)item).FunctionType == FunctionClass.FuncType.Lamp)
                    return LampTemplete;
                else if (((FunctionClass)item).FunctionType == FunctionClass.FuncType.Disp)
                    return DispTemplete;
                else if (((FunctionClass)item).FunctionType == FunctionClass.FuncType.EtherWrite)
                    return EtherWriteTemplete;
                else
                    return EmptyTemplete;
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }
            // Unmatched types get EmptyTemplete above; null is reached only after an exception.
            return null;
        }
    }
}
