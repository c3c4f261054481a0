using System.Resources;
using C1.WPF.Maps;
using Xunit;

namespace Maps.Tests
{
    public class ThemeResourceTests
    {
        /// <summary>
        /// C1Maps merges "/017_Maps;component/Themes/generic.xaml", which WPF looks up as "themes/generic.baml" in
        /// the assembly's .g.resources.
        /// </summary>
        [Fact]
        public void TemplatesLieUnderThePathC1MapsMerges()
        {
            var assembly = typeof(MercatorProjection).Assembly;
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("017_Maps.g.resources")))
            {
                string type;
                byte[] data;
                reader.GetResourceData("themes/generic.baml", out type, out data);
                Assert.NotEmpty(data);
            }
        }
    }
}
