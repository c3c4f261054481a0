using Xunit;

namespace C1_022.Tests
{
    public class MiscTests
    {
        [Fact]
        public void SurrogateHalvesAreTold()
        {
            Assert.Equal(SurrogateKind.HighSurrogate, SurrogateClassifier.ClassifySurrogate('\uD83D'));
            Assert.Equal(SurrogateKind.LowSurrogate, SurrogateClassifier.ClassifySurrogate('\uDE00'));
            Assert.Equal(SurrogateKind.Ordinary, SurrogateClassifier.ClassifySurrogate('A'));
        }

        [Fact]
        public void ACodeInARunThatCrossesIntoTheNextBlockIsFound()
        {
            // Codes 0xF0 to 0x10F map from 100 on; the next run starts at 0x120 and maps to 500.
            RangeLookupProvider.RangeLookup lookup = new RangeLookupProvider.RangeLookup("\uF01F" + (char)100 + "\u1000" + (char)500);

            Assert.Equal(100 + 0x15, lookup.Lookup(0x105));
            Assert.Equal(500, lookup.Lookup(0x120));
        }
    }
}
