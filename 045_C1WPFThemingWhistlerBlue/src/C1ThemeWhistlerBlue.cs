namespace C1.WPF.Theming.WhistlerBlue
{
    /// <summary>
    /// A theme based on the WhistlerBlue color scheme
    /// </summary>
    public class C1ThemeWhistlerBlue : C1Theme
    {
        /// <summary>
        /// Creates a new instance of the <see cref="C1ThemeWhistlerBlue"/> class.
        /// </summary>
        public C1ThemeWhistlerBlue()
            : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="C1ThemeWhistlerBlue"/> class that overrides a given assembly.
        /// </summary>
        /// <param name="assembly">The assembly to use.</param>
        /// <param name="overrides">XAML fragment that contains template overrides.</param>
        public C1ThemeWhistlerBlue(System.Reflection.Assembly assembly, string overrides)
            : base(typeof(C1ThemeWhistlerBlue).Assembly, "WhistlerBlue", assembly, overrides)
        {
        }
     }
}
