// Stand-in for the shared controls library's resource base (C1.Silverlight.Resources.Common<T>): gives each
// generated string class a ResourceManager over the .resources embedded beside it under the class's full name.
using System.Resources;

namespace C1.Silverlight.Resources
{
    /// <summary>
    /// Base of the generated string classes: <typeparamref name="T"/> names the embedded resources.
    /// </summary>
    public class Common<T>
    {
        private static ResourceManager resourceManager;

        /// <summary>
        /// Gets the resource manager for the resources named after <typeparamref name="T"/>.
        /// </summary>
        public static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    resourceManager = new ResourceManager(typeof(T).FullName, typeof(T).Assembly);
                }
                return resourceManager;
            }
        }
    }
}
