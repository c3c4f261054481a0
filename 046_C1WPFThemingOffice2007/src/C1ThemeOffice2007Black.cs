/*
 * Black Office 2007 theme whose constructor hands the base its own assembly and the
 * Office2007Black.xaml name as overrides.
 */
using System.Windows;
using System.Reflection;
using System.Windows.Resources;

namespace C1.WPF.Theming.Office2007
{
    public class C1ThemeOffice2007Black : C1ThemeOffice2007Base
    {
        public C1ThemeOffice2007Black()
            : base(typeof(C1ThemeOffice2007Black).Assembly, "C1.WPF.Theming.Office2007.Office2007Black.xaml")
        {
        }
    }
}
