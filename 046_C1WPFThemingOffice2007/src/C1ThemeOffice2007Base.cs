/*
 * Abstract Office 2007 theme base that hands C1Theme this assembly, two fixed names, and a
 * caller's assembly and overrides string.
 */
using System.Reflection;
using System.Windows;

namespace C1.WPF.Theming.Office2007
{
    public abstract class C1ThemeOffice2007Base : C1Theme
    {
        /// <summary>
        /// Chains with no assembly and an empty overrides string.
        /// </summary>
        public C1ThemeOffice2007Base()
            : this(null, string.Empty)
        {
        }

        public C1ThemeOffice2007Base(Assembly assembly, string overrides)
            : base(typeof(C1ThemeOffice2007Base).Assembly, "Office2007Base", "Office2007", assembly, overrides)
        {
        }
    }
}
