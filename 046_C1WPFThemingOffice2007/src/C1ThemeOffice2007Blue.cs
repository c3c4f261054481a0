/*
 * Blue Office 2007 theme that passes its own assembly and the Office2007Blue.xaml name to the base
 * as overrides.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Resources;

namespace C1.WPF.Theming.Office2007
{
    public class C1ThemeOffice2007Blue : C1ThemeOffice2007Base
    {
        public C1ThemeOffice2007Blue()
            : base(typeof(C1ThemeOffice2007Blue).Assembly, "C1.WPF.Theming.Office2007.Office2007Blue.xaml")
        {
        }
    }
}
