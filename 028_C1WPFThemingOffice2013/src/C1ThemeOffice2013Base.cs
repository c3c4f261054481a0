using System.Reflection;

namespace C1.WPF.Theming.Office2013
{
    /// <summary>
    /// Base class of all C1ThemeOffice2013 themes. This class is abstract.
    /// </summary>
    public abstract class C1ThemeOffice2013Base : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2013Base"/> class.
        /// </summary>
        public C1ThemeOffice2013Base()
            : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2013Base"/> class with the specified assembly and resource path.
        /// </summary>
        /// <param name="assembly">
        /// Assembly that contains overriden resources.
        /// </param>
        /// <param name="overrides">
        /// Path to the resource that should be merged into the theme resource dictionaries.
        /// </param>
        public C1ThemeOffice2013Base(Assembly assembly, string overrides)
            : base(typeof(C1ThemeOffice2013Base).Assembly, "Office2013Base", "Office2013", assembly, overrides)
        {
        }
    }
}
