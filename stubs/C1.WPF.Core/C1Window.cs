// Stand-in for the shared controls library's in-place window (C1.WPF.C1Window), holding only what the scheduler
// (025) names: the type of its dialog field. It shows its content like any content control.
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A window hosted inside the application's visual tree.
    /// </summary>
    public partial class C1Window : ContentControl
    {
    }
}
