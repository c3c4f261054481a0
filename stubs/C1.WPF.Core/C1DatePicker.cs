// Stand-in for the shared controls library's date picker (C1.WPF.DateTimeEditors.C1DatePicker): hands on to
// WPF's DatePicker, holding only what the Gantt cells and dialogs (015) call.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF.DateTimeEditors
{
    /// <summary>
    /// Picks a date from a drop-down calendar.
    /// </summary>
    public class C1DatePicker : DatePicker
    {
        public new static readonly DependencyProperty SelectedDateProperty = DatePicker.SelectedDateProperty;
    }
}
