/*
 * Carries the path whose access failed plus the inner exception, leaving the message null so
 * Exception supplies its default text.
 */
using C1.WPF.ImportServices.ReportExecutionWPF;

namespace C1.WPF.Ssrs
{
    public class SecurityException : System.Exception
    {
        string m_path;

        public SecurityException(string path, System.Exception ex)
            : base(null, ex)
        {
            m_path = path;
        }

        public string Path { get { return m_path; } }
    }
}
