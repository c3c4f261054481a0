using System.Resources;

namespace C1.WPF.Schedule.Properties
{
    /// <summary>
    /// Looks up the localized texts of the scheduler (C1.WPF.Schedule.Properties.Resources).
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        /// <summary>
        /// Returns the text of the key, or null when the assembly holds none.
        /// </summary>
        internal static string GetString(string key)
        {
            if (resourceManager == null)
                resourceManager = new ResourceManager("C1.WPF.Schedule.Properties.Resources", typeof(Resources).Assembly);
            try
            {
                return resourceManager.GetString(key);
            }
            catch (MissingManifestResourceException)
            {
                return null;
            }
        }
    }
}
