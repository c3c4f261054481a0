using System.Reflection;

namespace C1.WPF.Theming.Office2013
{
    /// <summary>
    /// Represents Office DarkGray theme.
    /// </summary>
    public class C1ThemeOffice2013DarkGray : C1ThemeOffice2013Base
    {
        /// <summary>
        /// Initializes a new instance of the C1ThemeOffice2013DarkGray class.
        /// </summary>
        public C1ThemeOffice2013DarkGray()
            : base(typeof(C1ThemeOffice2013DarkGray).Assembly, "C1.WPF.Theming.Office2013.Office2013DarkGray.xaml")
        {
        }
    }
}
