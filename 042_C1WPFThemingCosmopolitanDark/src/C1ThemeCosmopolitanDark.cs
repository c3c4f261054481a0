/*
 * Hands C1Theme this class's own assembly and the theme name "CosmopolitanDark", plus an optional
 * caller assembly and overrides string.
 */
using System.Windows;

namespace C1.WPF.Theming.CosmopolitanDark
{
    /// <summary>
    /// Main class for the CosmopolitanDark theme.
    /// </summary>
    public class C1ThemeCosmopolitanDark : C1Theme
    {
        /// <summary>
        /// Chains to the second constructor with a null assembly and empty overrides.
        /// </summary>
        public C1ThemeCosmopolitanDark() : this(null, string.Empty) {}

        public C1ThemeCosmopolitanDark(System.Reflection.Assembly assembly, string overrides) : base(typeof(C1ThemeCosmopolitanDark).Assembly, "CosmopolitanDark", assembly, overrides) {}
    }
}
