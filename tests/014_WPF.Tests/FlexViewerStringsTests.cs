using System.Resources;
using C1.WPF.FlexViewer.Resources;
using Xunit;

namespace C1.WPF.FlexViewer.Tests
{
    public class FlexViewerStringsTests
    {
        /// <summary>
        /// C1_FlexViewer.ResourceManager reads the resources named after the class. Mono cannot make that
        /// ResourceManager here (it reads the assembly's attributes, and ThemeInfo needs PresentationFramework),
        /// so the resources are opened by that name and read by the keys the properties ask for.
        /// </summary>
        [Fact]
        public void StringsAreEmbeddedUnderTheNameOfTheirClass()
        {
            var type = typeof(C1_FlexViewer);
            using (var set = new ResourceSet(type.Assembly.GetManifestResourceStream(type.FullName + ".resources")))
            {
                Assert.Equal("Page Width", set.GetString("ZoomToPageWidth"));
                Assert.Equal("No matches found.", set.GetString("SearchNotFound"));
            }
        }
    }
}
