namespace C1.WPF.Olap
{
    /// <summary>
    /// Whether a collapse or expand of the pivot grid hid or showed rows or columns.
    /// </summary>
    public enum CollapseExpandAction
    {
        /// <summary>
        /// Rows under a row header group.
        /// </summary>
        Row,

        /// <summary>
        /// Columns under a column header group.
        /// </summary>
        Column
    }
}
