using System.Reflection;

namespace C1.WPF.Theming.ShinyBlue
{
    /// <summary>
    /// Represents the ShinyBlue theme.
    /// </summary>
    public class C1ThemeShinyBlue : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeShinyBlue" /> class.
        /// </summary>
        public C1ThemeShinyBlue() : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeShinyBlue" /> class.
        /// </summary>
        /// <param name="assembly">The assembly containing themeable resources.</param>
        /// <param name="overrides">Theme resource overrides.</param>
        public C1ThemeShinyBlue(Assembly assembly, string overrides) : base(typeof(C1ThemeShinyBlue).Assembly, "ShinyBlue", assembly, overrides)
        {
        }
    }
}
