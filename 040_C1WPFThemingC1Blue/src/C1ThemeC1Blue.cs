/*
 * Theme class that hands its base class its own assembly, the name "C1Blue", and an optional
 * caller assembly and overrides.
 */
using System.Reflection;
using System.Windows;

namespace C1.WPF.Theming.C1Blue
{
    public class C1ThemeC1Blue : C1Theme
    {
        /// <summary>
        /// Default form: passes no extra assembly and an empty overrides string.
        /// </summary>
        public C1ThemeC1Blue()
          : this(null, string.Empty)
        {
        }

        public C1ThemeC1Blue(Assembly assembly, string overrides)
          : base(typeof(C1ThemeC1Blue).Assembly
          , "C1Blue"
          , assembly, overrides)
        {

        }
    }
}
