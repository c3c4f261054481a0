using C1.WPF.FlexGrid;
using System.Windows;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// Base of the two grids of the gantt view (the task grid and the chart): the owning view and
    /// whether the grid renders a printed page.
    /// </summary>
    internal class GanttViewGrid : C1FlexGrid
    {
        private C1GanttView _view;

        /// <summary>
        /// Gets the gantt view this grid belongs to.
        /// </summary>
        internal C1GanttView View
        {
            get { return _view; }
        }

        /// <summary>
        /// Gets or sets whether the grid is a copy made to render printed pages.
        /// </summary>
        internal bool IsPrint { get; set; }

        /// <summary>
        /// Gets the vertical alignment of the cell texts.
        /// </summary>
        internal VerticalAlignment TextVerticalAlignment
        {
            get { return VerticalAlignment.Center; }
        }

        /// <summary>
        /// Connects the grid to its gantt view; the task rows come from the view's task list.
        /// </summary>
        internal virtual void AttachGanttView(C1GanttView gantt, bool attachEvents = false)
        {
            _view = gantt;
            IsReadOnly = gantt.ReadOnly;
        }
    }
}
