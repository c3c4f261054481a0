/*
 * Tests ConnectionOptions and ReportSession without a server. It covers packing a credential into
 * ConnectInfo and back, and building a binding from the URL scheme, authentication type and
 * timeout. It also covers parameter values in the report's language, path combining, address
 * equality, and device info XML for pages, units and resolution.
 */
using System;
using System.Globalization;
using System.Net;
using System.ServiceModel;
using C1.WPF.ImportServices.ReportExecutionWPF;
using C1.WPF.Ssrs;
using Xunit;

namespace C1WPFSsrs.Tests
{
    public class ConnectionTests
    {
        [Fact]
        public void ConnectionOptions_ConnectInfoRoundTripsTheCredential()
        {
            var options = new ConnectionOptions(new NetworkCredential("ann", "se\u00e7ret", "CORP"));
            // ConnectInfo holds the user name, password and domain as one string; assigning it to
            // a new object rebuilds the credential, including the non-ASCII character in the
            // password.
            var copy = new ConnectionOptions { ConnectInfo = options.ConnectInfo };
            Assert.Equal("ann", copy.Credential.UserName);
            Assert.Equal("se\u00e7ret", copy.Credential.Password);
            Assert.Equal("CORP", copy.Credential.Domain);
            Assert.True(copy.ShouldSerialize());
            // The converter shows a credential as domain, backslash, user name, without the
            // password.
            Assert.Equal("CORP\\ann", new ConnectionOptions.NetworkCredentialTypeConverter().ConvertTo(copy.Credential, typeof(string)));

            // An unparsable ConnectInfo leaves Credential null instead of throwing.
            copy.ConnectInfo = "not base64!";
            Assert.Null(copy.Credential);
            Assert.False(copy.HasCredentials);
            Assert.False(new ConnectionOptions().ShouldSerialize());
            // A domain with an empty user name and password does not count as credentials.
            Assert.False(new ConnectionOptions(new NetworkCredential("", "", "CORP")).HasCredentials);
        }

        [Fact]
        public void CreateBinding_FollowsSchemeAuthenticationAndTimeout()
        {
            var session = new ReportSession();
            session.SetConnectionOptions("https://reports.example", new ConnectionOptions { Timeout = 5000 });
            var binding = (BasicHttpBinding)session.CreateBinding(session.ReportServer);
            // An https address gives transport security with NTLM when no authentication type is
            // set, and a Timeout of 5000 is read as milliseconds, giving 5 seconds.
            Assert.Equal(BasicHttpSecurityMode.Transport, binding.Security.Mode);
            Assert.Equal(HttpClientCredentialType.Ntlm, binding.Security.Transport.ClientCredentialType);
            Assert.Equal(TimeSpan.FromSeconds(5), binding.ReceiveTimeout);

            session.SetConnectionOptions("http://reports.example", new ConnectionOptions { AuthenticationType = AuthenticationType.Basic });
            binding = (BasicHttpBinding)session.CreateBinding(session.ReportServer);
            Assert.Equal(BasicHttpSecurityMode.TransportCredentialOnly, binding.Security.Mode);
            // Over http the mode is credential-only transport, and Basic authentication without a
            // credential leaves the client credential type at None.
            Assert.Equal(HttpClientCredentialType.None, binding.Security.Transport.ClientCredentialType);

            session.SetConnectionOptions("http://reports.example", new ConnectionOptions(new NetworkCredential("ann", "pw", "CORP")) { AuthenticationType = AuthenticationType.Basic });
            binding = (BasicHttpBinding)session.CreateBinding(session.ReportServer);
            Assert.Equal(HttpClientCredentialType.Basic, binding.Security.Transport.ClientCredentialType);
            var credentials = new System.ServiceModel.Description.ClientCredentials();
            session.OnProcessClientCredentials(credentials);
            // OnProcessClientCredentials copies the credential into the user name credentials as
            // domain, backslash, user.
            Assert.Equal("CORP\\ann", credentials.UserName.UserName);
            Assert.Equal("pw", credentials.UserName.Password);
        }

        [Fact]
        public void ParameterValues_FollowTheReportLanguage()
        {
            var session = new ReportSession { Language = new CultureInfo("de-DE") };
            // The de-DE culture writes a comma as the decimal separator and no group separator,
            // and booleans are written in lower case.
            Assert.Equal("1234,5", session.ParameterValueToString(1234.5));
            Assert.Equal("true", session.ParameterValueToString(true));
            object v;
            Assert.True(session.TryParameterValueFromString("1234,5", ParameterTypeEnum.Float, out v));
            Assert.Equal(1234.5, v);
            // "1,5" means 1.5 in this culture, so it is refused as an Integer; "FALSE" shows that
            // booleans parse regardless of case.
            Assert.False(session.TryParameterValueFromString("1,5", ParameterTypeEnum.Integer, out v));
            Assert.True(session.TryParameterValueFromString("FALSE", ParameterTypeEnum.Boolean, out v));
            Assert.Equal(false, v);
            Assert.True(session.TryParameterValueFromString("West", ParameterTypeEnum.String, out v));
            Assert.Equal("West", v);
        }

        [Fact]
        public void ReportPaths_AreCombinedAndRooted()
        {
            Assert.Equal("http://host/ReportServer/ReportService2005.asmx", ConnectionBase.Combine("http://host/ReportServer/", "/ReportService2005.asmx"));
            Assert.Equal("http://host/ReportServer/Sales", ConnectionBase.Combine("http://host/ReportServer", "Sales"));
            // Combine keeps one slash between base and part whether the base ends with one, the
            // part starts with one, or neither does; a null base returns the part as given.
            Assert.Equal("Sales", ConnectionBase.Combine(null, "Sales"));
            Assert.Equal("/Sales/Q1", ReportSession.CheckReportPath("Sales/Q1"));
            // CheckReportPath adds a leading slash only when it is missing.
            Assert.Equal("/Sales/Q1", ReportSession.CheckReportPath("/Sales/Q1"));
            Assert.Equal(new ReportAddress("/Sales"), new ReportAddress("/Sales"));
            // Report address equality is case-sensitive.
            Assert.NotEqual(new ReportAddress("/Sales"), new ReportAddress("/sales"));
            Assert.Equal(new DrillthroughReportAddress("e1", "d1"), new DrillthroughReportAddress("e1", "d1"));
            Assert.NotEqual(new DrillthroughReportAddress("e1", "d1"), new DrillthroughReportAddress("e1", "d2"));
        }

        [Fact]
        public void DeviceInfo_AsksForOnePageInTheFormatsUnits()
        {
            var layout = new PageLayout { Columns = 1, PageWidth = 210, PageHeight = 297, MarginLeft = 25.4 };
            string rpl = ReportSession.ReportFormat.Rpl.BuildDeviceInfo(3, 3, layout, null, null);
            Assert.Contains("<StartPage>3</StartPage><EndPage>3</EndPage>", rpl);
            // RPL content is asked for one page at a time, so a range of 1 to 2 throws.
            Assert.Throws<ArgumentException>(() => ReportSession.ReportFormat.Rpl.BuildDeviceInfo(1, 2, layout, null, null));
            string emf = ReportSession.ReportFormat.Emf.BuildDeviceInfo(2, 2, layout, 96, 96);
            Assert.Contains("<OutputFormat>EMF</OutputFormat>", emf);
            // Millimetres are written as inches with two decimals: 210 / 25.4 = 8.267, which is
            // written 8.27in, and 25.4 mm is 1.00in.
            Assert.Contains("<PageWidth>8.27in</PageWidth>", emf);
            Assert.Contains("<MarginLeft>1.00in</MarginLeft>", emf);
            Assert.Contains("<PrintDpiX>96</PrintDpiX>", emf);
            // When the vertical resolution is null, no PrintDpi element is written at all.
            Assert.DoesNotContain("PrintDpi", ReportSession.ReportFormat.Emf.BuildDeviceInfo(2, 2, layout, 96, null));
            // The PDF overload without a page range writes a start page of 0.
            Assert.Contains("<StartPage>0</StartPage>", ReportSession.ReportFormat.Pdf.BuildDeviceInfo(layout, null, null));
        }

        [Fact]
        public void DeviceInfo_GivesTheColumnSpacingInInches()
        {
            var layout = new PageLayout { Columns = 2, PageWidth = 210, PageHeight = 297, ColumnSpacing = 12.7 };
            // 12.7 mm / 25.4 = 0.50 in.
            Assert.Contains("<ColumnSpacing>0.50in</ColumnSpacing>", ReportSession.ReportFormat.Emf.BuildDeviceInfo(1, 1, layout, null, null));
        }
    }
}
