// Stand-in for the shared controls library's text box base (C1.WPF.C1TextBoxBase): a WPF TextBox; Text, TextChanged,
// SelectAll and the key events that 014's toolbars call come from the base.
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A text box.
    /// </summary>
    public class C1TextBoxBase : TextBox
    {
    }
}
