namespace C1.WPF.GanttView
{
    /// <summary>
    /// Base of the editor dialogs that edit copies of the project's data (the calendar editor).
    /// </summary>
    internal class EditorViewModelBase : DialogViewModel
    {
        public EditorViewModelBase(C1GanttView owner)
            : base(owner)
        {
        }
    }
}
