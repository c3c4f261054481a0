using System.Reflection;
using System.Windows;

namespace C1.WPF.Schedule.Legacy
{
#pragma warning disable SA1649 // File name should match first type name
    /// <summary>
    /// Provide general themes for all <see cref="C1ScheduleView"/> controls.
    /// </summary>
    public static class Themes
#pragma warning restore SA1649 // File name should match first type name
    {
        /// <summary>
        /// Each field stays null until its property is first read.
        /// </summary>
        private static ResourceDictionary _duskBlue;
        private static ResourceDictionary _duskGreen;
        private static ResourceDictionary _vista;
        private static ResourceDictionary _mediaPlayer;

        /// <summary>
        /// Gets the 'Dusk Blue' theme.
        /// </summary>
        /// <value>
        /// A <see cref="ResourceDictionary"/> with the 'Dusk Blue' theme.
        /// </value>
        public static ResourceDictionary DuskBlue
        {
            // Lazy caching: the dictionary is loaded on first access and the same instance is
            // returned afterwards. The check is not locked, so concurrent first calls may each
            // create a dictionary; only the last assignment is kept.
            get { return _duskBlue ?? (_duskBlue = CreateResourceDictionary("DuskBlue")); }
        }

        /// <summary>
        /// Gets the 'Dusk Green' theme.
        /// </summary>
        /// <value>
        /// A <see cref="ResourceDictionary"/> with the 'Dusk Green' theme.
        /// </value>
        public static ResourceDictionary DuskGreen
        {
            get { return _duskGreen ?? (_duskGreen = CreateResourceDictionary("DuskGreen")); }
        }

        /// <summary>
        /// Gets the 'Vista' theme.
        /// </summary>
        /// <value>
        /// A <see cref="ResourceDictionary"/> with the 'Vista' theme.
        /// </value>
        public static ResourceDictionary Vista
        {
            get { return _vista ?? (_vista = CreateResourceDictionary("Vista")); }
        }

        /// <summary>
        /// Gets the 'Media Player' theme.  This theme works better in combination with a dark <see cref="Window"/> background.
        /// </summary>
        /// <value>
        /// A <see cref="ResourceDictionary"/> with the 'Media Player' theme.
        /// </value>
        public static ResourceDictionary MediaPlayer
        {
            get { return _mediaPlayer ?? (_mediaPlayer = CreateResourceDictionary("MediaPlayer")); }
        }

        /// <summary>
        /// Builds a pack-style relative URI from the executing assembly's full name, so the theme
        /// XAML is resolved inside this library rather than the calling application. For "Vista" it
        /// points at themes/Vista.xaml in this assembly. A theme name with no matching embedded
        /// file fails when Source is set.
        /// </summary>
        private static ResourceDictionary CreateResourceDictionary(string themeName)
        {
            return new ResourceDictionary
            {
                Source = new System.Uri(Assembly.GetExecutingAssembly().FullName + ";component/themes/" + themeName + ".xaml", System.UriKind.RelativeOrAbsolute)
            };
        }
    }
}
