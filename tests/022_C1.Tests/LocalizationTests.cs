/*
 * Checks that Localize returns the stored Japanese text for known English text and returns unknown
 * text unchanged.
 */
using Xunit;

namespace C1_022.Tests
{
    public class LocalizationTests
    {
        [Fact]
        public void KnownTextIsTranslatedAndUnknownTextIsKept()
        {
            Assert.Equal("シート名が無効です。", TranslationStore.Localize("Invalid sheet name."));
            Assert.Equal("No such text", TranslationStore.Localize("No such text"));
        }
    }
}
