// Stand-in for the shared controls library's tree view (C1.WPF.C1TreeView): a WPF tree view.
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// Shows items as a tree.
    /// </summary>
    public class C1TreeView : TreeView
    {
    }
}
