namespace C1.WPF.Ssrs
{
    /// <summary>
    /// Pairs a report item identifier with a one-based page index; the value is stored without
    /// validation.
    /// </summary>
    public class ReportPosition
    {
        /// <summary>
        /// The report item ID.
        /// </summary>
        private string m_ReportItemID;

        /// <summary>
        /// One-based index.
        /// </summary>
        private int m_PageIndex;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReportPosition(string reportItemID, int pageIndex)
        {
            m_ReportItemID = reportItemID;
            m_PageIndex = pageIndex;
        }

        public string ReportItemID { get { return m_ReportItemID; } }

        /// <summary>
        /// One-based index.
        /// </summary>
        public int PageIndex { get { return m_PageIndex; } }
    }
}
