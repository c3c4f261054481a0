namespace C1.WPF.Theming.Ribbon
{
    /// <summary>
    /// Cosmopolitan theme.
    /// </summary>
    public class C1ThemeRibbonCosmopolitan : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonCosmopolitan"/> class.
        /// </summary>
        public C1ThemeRibbonCosmopolitan() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Cosmopolitan.xaml")
        {
        }
    }

    /// <summary>
    /// Cosmopolitan Dark theme.
    /// </summary>
    public class C1ThemeRibbonCosmopolitanDark : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonCosmopolitanDark"/> class.
        /// </summary>
        public C1ThemeRibbonCosmopolitanDark() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.CosmopolitanDark.xaml")
        {
        }
    }

    /// <summary>
    /// Office2013White theme.
    /// </summary>
    public class C1ThemeRibbonOffice2013White : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2013White"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2013White() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2013White.xaml")
        {
        }
    }

    /// <summary>
    /// Office2013 DarkGray theme.
    /// </summary>
    public class C1ThemeRibbonOffice2013DarkGray : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2013DarkGray"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2013DarkGray() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2013DarkGray.xaml")
        {
        }
    }

    /// <summary>
    /// Office2013 LightGray theme.
    /// </summary>
    public class C1ThemeRibbonOffice2013LightGray : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2013LightGray"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2013LightGray() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2013LightGray.xaml")
        {
        }
    }

    /// <summary>
    /// Office2016 Colorful theme.
    /// </summary>
    public class C1ThemeRibbonOffice2016Colorful : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2016Colorful"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2016Colorful() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2016Colorful.xaml")
        {
        }
    }

    /// <summary>
    /// Office2016 DarkGray theme.
    /// </summary>
    public class C1ThemeRibbonOffice2016DarkGray : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2016DarkGray"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2016DarkGray() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2016DarkGray.xaml")
        {
        }
    }

    /// <summary>
    /// Office2016 White theme.
    /// </summary>
    public class C1ThemeRibbonOffice2016White : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2016White"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2016White() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2016White.xaml")
        {
        }
    }

    /// <summary>
    /// Office2016 Black theme.
    /// </summary>
    public class C1ThemeRibbonOffice2016Black : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonOffice2016Black"/> class.
        /// </summary>
        public C1ThemeRibbonOffice2016Black() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Office2016Black.xaml")
        {
        }
    }

    /// <summary>
    /// Material theme.
    /// </summary>
    public class C1ThemeRibbonMaterial : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonMaterial"/> class.
        /// </summary>
        public C1ThemeRibbonMaterial() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.Material.xaml")
        {
        }
    }

    /// <summary>
    /// Material Dark theme.
    /// </summary>
    public class C1ThemeRibbonMaterialDark : C1ThemeRibbonBase
    {
        /// <summary>
        /// Initializes a new instance of <see cref="C1ThemeRibbonMaterialDark"/> class.
        /// </summary>
        public C1ThemeRibbonMaterialDark() : base(typeof(C1ThemeRibbonBase).Assembly, "C1.WPF.Theming.Ribbon.MaterialDark.xaml")
        {
        }
    }

}
