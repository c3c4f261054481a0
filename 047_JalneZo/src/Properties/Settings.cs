/*
 * Stores the main window's position, size and maximized state as user-scoped settings through
 * ApplicationSettingsBase, using one synchronized shared instance exposed as Default.
 */
using System.Configuration;

namespace JalneZo.Properties
{
    /// <summary>
    /// ユーザー設定: メインウィンドウの位置と大きさ
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that threads can share it. Setters change the values
        /// in memory only; nothing is stored until Save is called.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Until a value has been saved, its default string is converted to the property type. So
        /// Left and Top read -1, and Width and Height read 0.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public double WindowLeft
        {
            // The indexer returns object, and the cast unboxes it to double.
            get { return (double)this["WindowLeft"]; }
            set { this["WindowLeft"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("-1")]
        public double WindowTop
        {
            get { return (double)this["WindowTop"]; }
            set { this["WindowTop"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double WindowWidth
        {
            get { return (double)this["WindowWidth"]; }
            set { this["WindowWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double WindowHeight
        {
            get { return (double)this["WindowHeight"]; }
            set { this["WindowHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool WindowMaximized
        {
            get { return (bool)this["WindowMaximized"]; }
            set { this["WindowMaximized"] = value; }
        }
    }
}
