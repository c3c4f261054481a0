/*
 * A function display control whose template must contain a TextBox named txt and a DataGrid named
 * grd. Pressing Enter or Tab in the text box runs the DataContext's CommandEtherParaUpdate with
 * the DataContext as parameter, then refocuses and selects all the text for the next entry. Each
 * selection change in the grid scrolls the selected row into view.
 */
using static JalneZo.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneZo.Themes.CustomControls.Function_Window
{
    public class EtherWriteFunc_Disp : FunctionDisplayControl
    {
        static EtherWriteFunc_Disp()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(EtherWriteFunc_Disp), new FrameworkPropertyMetadata(typeof(EtherWriteFunc_Disp)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            TextBox txt = this.GetTemplateChild("txt") as TextBox;
            txt.PreviewKeyDown += Txt_KeyDown;

            DataGrid grd = this.GetTemplateChild("grd") as DataGrid;
            grd.SelectionChanged += Data_SelectionChanged;
        }

        private void Data_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DataGrid grd = sender as DataGrid;
            // Clearing the selection leaves SelectedItem null, and there is then nothing to scroll
            // to.
            if (grd?.SelectedItem == null)
            {
                return;
            }

            grd.ScrollIntoView(grd.SelectedItem);
        }
        private void Txt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter || e.Key == Key.Tab)
            {
                if (e.Key == Key.Tab)
                {
                    // Marking Tab handled stops focus from moving to the next control; Enter is
                    // left unhandled.
                    e.Handled = true;
                }

                ((FuncClass_EtherWrite)this.DataContext).CommandEtherParaUpdate.Execute(this.DataContext);

                ((TextBox)sender).Focus();
                ((TextBox)sender).SelectAll();
            }
        }

    }
}
