using System.Reflection;

namespace C1.WPF.Theming.Office2013
{
    /// <summary>
    /// Represents Office White theme.
    /// </summary>
    public class C1ThemeOffice2013White : C1ThemeOffice2013Base
    {
        /// <summary>
        /// Initializes a new instance of the C1ThemeOffice2013White class.
        /// </summary>
        public C1ThemeOffice2013White()
            : base(typeof(C1ThemeOffice2013White).Assembly, "C1.WPF.Theming.Office2013.Office2013White.xaml")
        {
        }
    }
}
