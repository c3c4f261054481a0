using System;
using Xunit;

namespace C1.Schedule.Tests
{
    public class LicenseTests
    {
        [Fact]
        public void ValidationWithoutLicenceRefuses()
        {
            // No key, licence file or embedded licence exists, so the check fails with the
            // "invalid or missing key" message.
            var error = Assert.Throws<UnauthorizedAccessException>(() => C1.Util.Licensing.LicenseManager.Validate());
            Assert.Equal(C1.Util.Licensing.LicenseManager.LicenseMessages[0], error.Message);
        }
    }
}
