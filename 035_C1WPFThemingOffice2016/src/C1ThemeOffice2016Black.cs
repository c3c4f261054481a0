using System.Reflection;
using System.Windows;

namespace C1.WPF.Theming.Office2016
{
    /// <summary>
    /// Represent the Office2016 Black theme.
    /// </summary>
    public class C1ThemeOffice2016Black : C1Theme
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public C1ThemeOffice2016Black()
            : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="assembly">assembly.</param>
        /// <param name="overrides">template overrides.</param>
        public C1ThemeOffice2016Black(Assembly assembly, string overrides)
            : base(typeof(C1ThemeOffice2016Black).Assembly, "Office2016Black", "Office2016", assembly, overrides)
        {
        }
    }
}
