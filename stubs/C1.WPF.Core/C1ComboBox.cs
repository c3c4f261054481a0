// Stand-in for the shared controls library's combo box (C1.WPF.C1ComboBox): a WPF ComboBox, holding only what
// the Gantt dialogs (015) call (IsDropDownOpen comes from the base).
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A drop-down list.
    /// </summary>
    public class C1ComboBox : ComboBox
    {
    }
}
