using System.Reflection;

namespace C1.WPF.Theming.Office2013
{
    /// <summary>
    /// Represents Office LightGray theme.
    /// </summary>
    public class C1ThemeOffice2013LightGray : C1ThemeOffice2013Base
    {
        /// <summary>
        /// Initializes a new instance of the C1ThemeOffice2013LightGray class.
        /// </summary>
        public C1ThemeOffice2013LightGray()
            : base(typeof(C1ThemeOffice2013LightGray).Assembly, "C1.WPF.Theming.Office2013.Office2013LightGray.xaml")
        {
        }
    }
}
