// Stand-in for the shared controls library's drag helper (C1.WPF.C1DragHelper) and its C1DragDirection,
// holding only what the scheduler (025) names: the types of its drag fields.
namespace C1.WPF
{
    /// <summary>
    /// Tracks a drag gesture on an element.
    /// </summary>
    public partial class C1DragHelper
    {
    }

    /// <summary>
    /// The direction of a drag gesture.
    /// </summary>
    public enum C1DragDirection
    {
    }
}
