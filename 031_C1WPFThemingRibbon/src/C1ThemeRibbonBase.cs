namespace C1.WPF.Theming.Ribbon
{
    /// <summary>
    /// C1ThemeRibbonBase theme.
    /// </summary>
    public class C1ThemeRibbonBase : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonBase"/> class.
        /// </summary>
        public C1ThemeRibbonBase() : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonBase"/> class.
        /// </summary>
        /// <param name="assembly">The assembly containing the theme.</param>
        /// <param name="overrides">Relative path to the "Overrides" file.</param>
        public C1ThemeRibbonBase(System.Reflection.Assembly assembly, string overrides)
            : base(typeof(C1ThemeRibbonBase).Assembly, "RibbonBase", "Ribbon", assembly, overrides)
        {
        }
    }
}
