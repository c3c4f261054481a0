using System.ComponentModel;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// How the gantt view resolves the conflicts its edits can raise, and whether it asks first.
    /// </summary>
    public class Options
    {
        public bool AskAboutNonworkingStart { get; set; } = true;
        public ResolveStartConflict HowToResolveStartConflict { get; set; } = ResolveStartConflict.MoveToNextWorking;
        public bool AskAboutProjectLimits { get; set; } = true;
        public ResolveConflict HowToResolveProjectLimits { get; set; } = ResolveConflict.Continue;
        public bool AskAboutConstraintType { get; set; } = true;
        public ResolveConflict HowToResolveConstraintType { get; set; } = ResolveConflict.Continue;

        /// <summary>
        /// Shows the options as an expandable property in the designer.
        /// </summary>
        public class OptionsConverter : ExpandableObjectConverter
        {
        }
    }
}

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The day the chart paints and the task of the row; a handler may set the day's back colour.
    /// </summary>
    public class PaintDayEventArgs : System.EventArgs
    {
        public System.DateTime Date { get; set; }
        public C1.GanttView.BaseTask Task { get; set; }
        public System.Windows.Media.Color? BackColor { get; set; }
    }
}
