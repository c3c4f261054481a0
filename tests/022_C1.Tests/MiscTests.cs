using Xunit;

namespace C1_022.Tests
{
    public class MiscTests
    {
        [Fact]
        public void SurrogateHalvesAreTold()
        {
            Assert.Equal(SurrogateKind.ibb, SurrogateClassifier.ClassifySurrogate('\uD83D'));
            Assert.Equal(SurrogateKind.ibc, SurrogateClassifier.ClassifySurrogate('\uDE00'));
            Assert.Equal(SurrogateKind.dxk, SurrogateClassifier.ClassifySurrogate('A'));
        }
    }
}
