using System;
using System.ComponentModel;
using System.Reflection;
using C1.Util.Licensing;
using Xunit;

// Marks this assembly as one of the product's, as the licensed assemblies are marked.
[assembly: C1ProductInfo("TestProduct", "00000000-0000-0000-0000-000000000001")]

public class LicensingTests
{
    // A licensed class names its provider, as the licensed controls do.
    [LicenseProvider(typeof(ProviderInfo))]
    class LicensedControl
    {
    }

    [Fact]
    public void ValidateWithTheRefusingProviderThrowsALicenseException()
    {
        // the licence manager asks ProviderInfo, which asks the provider: no licence, so the check fails
        var e = Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(LicensedControl), new LicensedControl()));
        Assert.Equal(typeof(LicensedControl), e.LicensedType);
    }

    [Fact]
    public void ValidateForACallingAssemblyChecksTheAssemblyAndRuntimeKeyFirst()
    {
        // an assembly that is not the product's gets an Exception status, without asking the provider
        LicenseInfo li = ProviderInfo.Validate(typeof(LicensedControl), null, typeof(object).Assembly, "c1v01");
        Assert.Equal(LicenseStatus.Exception, li.LicenseStatus);
        Assert.False(li.IsValid);
        // so does a runtime key of another form
        li = ProviderInfo.Validate(typeof(LicensedControl), null, Assembly.GetExecutingAssembly(), "other");
        Assert.Equal(LicenseStatus.Exception, li.LicenseStatus);
        // a product assembly with a proper key goes on to the provider, which refuses
        Assert.Throws<LicenseException>(() => ProviderInfo.Validate(typeof(LicensedControl), null, Assembly.GetExecutingAssembly(), "c1v01-key"));
    }

    [Fact]
    public void EvaluationDaysDecideExpiryAndTheNag()
    {
        // an Exception status counts -1 elapsed days: 31 days left, so the nag does not stop the control
        var li = new LicenseInfo(typeof(LicensedControl), LicenseStatus.Exception);
        Assert.Equal(LicenseInfo.EVAL_DURATION + 1, li.EvaluationDaysLeft);
        ProviderInfo.Nag(typeof(LicensedControl), li, false);

        // no days left: the status turns Expired, zero is kept as -1, and the nag throws
        li = new LicenseInfo(typeof(LicensedControl), LicenseStatus.Licensed);
        li.EvaluationDaysLeft = 0;
        Assert.True(li.IsExpired);
        Assert.Equal(-1, li.EvaluationDaysLeft);
        Assert.Throws<LicenseException>(() => ProviderInfo.Nag(typeof(LicensedControl), li, false));
    }

    [Fact]
    public void DesignHostNamesMatchByPrefixAndKeyToken()
    {
        Assert.True(DesignTimeDetector.MatchesHostName("xdesproc, Version=1.0.0.0, PublicKeyToken=B03F5F7F11D50A3A", "XDesProc", "b03f5f7f11d50a3a"));
        Assert.False(DesignTimeDetector.MatchesHostName("XDesProc, Version=1.0.0.0, PublicKeyToken=null", "XDesProc", "b03f5f7f11d50a3a"));
        Assert.False(DesignTimeDetector.MatchesHostName(null, "XDesProc", "b03f5f7f11d50a3a"));
    }
}
