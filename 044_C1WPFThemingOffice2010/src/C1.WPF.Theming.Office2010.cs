using System.Reflection;

namespace C1.WPF.Theming.Office2010
{
    /// <summary>
    /// Represents the Office2010Base theme.
    /// </summary>
    public abstract class C1ThemeOffice2010Base : C1Theme
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2010Base"/> class.
        /// </summary>
        public C1ThemeOffice2010Base() : this(null, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2010Base"/> class.
        /// </summary>
        /// <param name="assembly">Assembly that contains embedded theme.</param>
        /// <param name="overrides">Resource name of the embedded theme-overrides.</param>
        public C1ThemeOffice2010Base(Assembly assembly, string overrides)
            : base(typeof(C1ThemeOffice2010Base).Assembly, "Office2010Base", "Office2010", assembly, overrides)
        {
        }
    }

    /// <summary>
    /// Represents the Office2010Black theme.
    /// </summary>
    public class C1ThemeOffice2010Black : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2010Black"/> class.
        /// </summary>
        public C1ThemeOffice2010Black() : base(typeof(C1ThemeOffice2010Black).Assembly, "C1.WPF.Theming.Office2010.Office2010Black.xaml")
        {
        }
    }

    /// <summary>
    /// Represents the Office2010Blue theme.
    /// </summary>
    public class C1ThemeOffice2010Blue : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2010Blue"/> class.
        /// </summary>
        public C1ThemeOffice2010Blue() : base(typeof(C1ThemeOffice2010Blue).Assembly, "C1.WPF.Theming.Office2010.Office2010Blue.xaml")
        {
        }
    }

    /// <summary>
    /// Represents the Office2010Silver theme.
    /// </summary>
    public class C1ThemeOffice2010Silver : C1ThemeOffice2010Base
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1ThemeOffice2010Silver"/> class.
        /// </summary>
        public C1ThemeOffice2010Silver() : base(typeof(C1ThemeOffice2010Silver).Assembly, "C1.WPF.Theming.Office2010.Office2010Silver.xaml")
        {
        }
    }
}
