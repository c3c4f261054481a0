/*
 * Three kinds of report address share the empty ReportAddressBase: a report path, an execution ID
 * paired with a drillthrough ID, and a session ID. Each compares by value only against its own
 * type, with null-safe hashes that agree with Equals, so addresses can serve as dictionary keys
 * and an address of one kind never equals one of another. ToString gives the path,
 * "execution:drillthrough" or the session ID.
 */
namespace C1.WPF.Ssrs
{
    public abstract class ReportAddressBase
    {
        protected ReportAddressBase()
        {
        }
    }

    public class ReportAddress : ReportAddressBase
    {
        private string m_ReportPath;

        public ReportAddress(string reportPath)
        {
            m_ReportPath = reportPath;
        }

        public override bool Equals(object obj)
        {
            ReportAddress addr = obj as ReportAddress;
            if (addr == null)
            {
                return false;
            }
            // Ordinal, case-sensitive comparison: "/Sales" and "/sales" are different reports.
            return m_ReportPath == addr.m_ReportPath;
        }

        public override int GetHashCode()
        {
            // A null path hashes to 0, matching Equals, which treats two null paths as equal.
            return m_ReportPath != null ? m_ReportPath.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return m_ReportPath;
        }

        public string ReportPath
        {
            get { return m_ReportPath; }
        }
    }

    public class DrillthroughReportAddress : ReportAddressBase
    {
        private string m_ExecutionID;
        private string m_DrillthroughID;

        public DrillthroughReportAddress(string executionID, string drillthroughID)
        {
            m_ExecutionID = executionID;
            m_DrillthroughID = drillthroughID;
        }

        public override bool Equals(object obj)
        {
            DrillthroughReportAddress addr = obj as DrillthroughReportAddress;
            if (addr == null)
            {
                return false;
            }
            // Both IDs must match for the addresses to be equal.
            return m_ExecutionID == addr.m_ExecutionID && m_DrillthroughID == addr.m_DrillthroughID;
        }

        public override int GetHashCode()
        {
            // XOR is symmetric, so swapped IDs share a hash, while Equals still tells them apart.
            return (m_ExecutionID == null ? 0 : m_ExecutionID.GetHashCode()) ^ (m_DrillthroughID == null ? 0 : m_DrillthroughID.GetHashCode());
        }

        public override string ToString()
        {
            // Null IDs print as empty text, so two null IDs give ":".
            return string.Format("{0}:{1}", m_ExecutionID, m_DrillthroughID);
        }

        public string ExecutionID
        {
            get { return m_ExecutionID; }
        }

        public string DrillthroughID
        {
            get { return m_DrillthroughID; }
        }
    }

    public class SessionReportAddress : ReportAddressBase
    {
        private string m_SessionID;

        public SessionReportAddress(string sessionID)
        {
            m_SessionID = sessionID;
        }

        public override bool Equals(object obj)
        {
            SessionReportAddress addr = obj as SessionReportAddress;
            if (addr == null)
            {
                return false;
            }
            return m_SessionID == addr.m_SessionID;
        }

        public override int GetHashCode()
        {
            return m_SessionID != null ? m_SessionID.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return string.Format("{0}", m_SessionID);
        }

        public string SessionID
        {
            get { return m_SessionID; }
        }
    }
}
