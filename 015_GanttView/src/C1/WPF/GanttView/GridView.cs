namespace C1.WPF.GanttView
{
    /// <summary>
    /// The task grid of the gantt view.
    /// </summary>
    internal class GridView : GanttViewGrid
    {
    }
}
