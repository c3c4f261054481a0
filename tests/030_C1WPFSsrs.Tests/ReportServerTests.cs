/*
 * Runs ServerConnection and ReportSession against a local ReportServer on a free loopback port,
 * serving a temporary catalog folder with one report and one other file. xUnit builds a new
 * instance for each test, so each test gets its own folder and server from the constructor.
 * Dispose stops the server and deletes the folder. Connect points a connection at the server with
 * Basic authentication and no credential, and each remote call goes through Call.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using C1.WPF.ImportServices.ReportExecutionWPF;
using C1.WPF.ImportServices.ReportingServiceWPF;
using C1.WPF.Ssrs;
using C1.WPF.Ssrs.RplReader;
using C1.WPF.Ssrs.RplReader.Recs;
using ReportServerStandIn;
using Xunit;
using ExecutionValue = C1.WPF.ImportServices.ReportExecutionWPF.ParameterValue;

namespace C1WPFSsrs.Tests
{
    /// <summary>
    /// The client against the report server stand-in in stubs/ReportServerStandIn, serving a
    /// catalog folder made for the test.
    /// </summary>
    public class ReportServerTests : IDisposable
    {
        /// <summary>
        /// The page is 8.5in by 11in with a 1in left margin. Details toggles Amount, Amount is
        /// sortable and Total carries the bookmark Totals. Year has a default value and Region has
        /// none; the session tests assert these facts.
        /// </summary>
        private const string Orders = @"<Report xmlns=""http://schemas.microsoft.com/sqlserver/reporting/2010/01/reportdefinition"">
  <ReportSections>
    <ReportSection><Page><PageHeight>11in</PageHeight><PageWidth>8.5in</PageWidth><LeftMargin>1in</LeftMargin></Page></ReportSection>
    <ReportSection><Body><ReportItems>
      <Textbox Name=""Details"" />
      <Textbox Name=""Amount""><UserSort /><Visibility><ToggleItem>Details</ToggleItem></Visibility></Textbox>
      <Textbox Name=""Total""><Bookmark>Totals</Bookmark></Textbox>
    </ReportItems></Body></ReportSection>
  </ReportSections>
  <ReportParameters>
    <ReportParameter Name=""Year""><DataType>Integer</DataType><DefaultValue><Values><Value>2024</Value></Values></DefaultValue></ReportParameter>
    <ReportParameter Name=""Region""><DataType>String</DataType></ReportParameter>
  </ReportParameters>
</Report>";

        private static readonly CancellationToken None = CancellationToken.None;
        /// <summary>
        /// A GUID in the folder name keeps each instance's catalog apart.
        /// </summary>
        private readonly string _catalog = Path.Combine(Path.GetTempPath(), "ssrs-catalog-" + Guid.NewGuid().ToString("N"));
        private readonly ReportServer _server;

        public ReportServerTests()
        {
            Directory.CreateDirectory(Path.Combine(_catalog, "Sales"));
            File.WriteAllText(Path.Combine(_catalog, "Sales", "Orders.rdl"), Orders);
            // The file holds three letters, not an image; the tests check only that it is listed
            // as a resource.
            File.WriteAllText(Path.Combine(_catalog, "Sales", "logo.png"), "png");
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            int port = ((IPEndPoint)free.LocalEndpoint).Port;
            // Port 0 lets the system pick a free port, which is read and released so the server
            // can bind it.
            free.Stop();
            _server = new ReportServer(port, _catalog);
            _server.Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_catalog, true);
        }

        /// <summary>
        /// Under Mono, aborting a channel, as each call does when it ends, also aborts the channel
        /// factory; the options are set again before each call so that it gets a new factory.
        /// </summary>
        private static T Call<T>(ConnectionBase connection, Func<T> call)
        {
            connection.SetConnectionOptions(connection.ReportServer, connection.ConnectionOptions);
            return call();
        }

        private T Connect<T>() where T : ConnectionBase, new()
        {
            T connection = new T();
            connection.SetConnectionOptions(_server.Url, new ConnectionOptions { AuthenticationType = AuthenticationType.Basic });
            return connection;
        }

        [Fact]
        public void ServerConnection_ListsTheCatalogAndItsItemTypes()
        {
            var connection = Connect<ServerConnection>();
            var items = Call(connection, () => connection.ListChildren("/", true, None));
            // A recursive listing from the root returns the folder, then the report without its
            // .rdl extension, then the other file with its name unchanged.
            Assert.Equal(new[] { "/Sales", "/Sales/Orders", "/Sales/logo.png" }, items.Select(i => i.Path));
            Assert.Equal(new[] { ItemTypeEnum.Folder, ItemTypeEnum.Report, ItemTypeEnum.Resource }, items.Select(i => i.Type).ToArray());
            Assert.Equal(ItemTypeEnum.Report, Call(connection, () => connection.GetItemType("/Sales/Orders", None)));
            // A missing path gives Unknown rather than an error.
            Assert.Equal(ItemTypeEnum.Unknown, Call(connection, () => connection.GetItemType("/Sales/Missing", None)));

            connection.Dispose();
            // After Dispose, calls fail with OperationCanceledException.
            Assert.Throws<OperationCanceledException>(() => connection.ListChildren("/", false, None));
        }

        [Fact]
        public void ReportSession_OpensSetsParametersAndRendersRplPages()
        {
            var session = Connect<ReportSession>();
            // Content cannot be asked for before a report is opened.
            Assert.Throws<ArgumentException>(() => session.GetContent(0, 1, ReportSession.ReportFormat.Rpl, null, null, null, None));

            // The lambda returns 0 only because Call takes a Func that has a result.
            Call(session, () => { session.Open(new ReportAddress("Sales/Orders"), None); return 0; });
            Assert.Equal("/Sales/Orders", session.ReportPath);
            // 8.5in is 215.9 mm and 1in is 25.4 mm, compared to three decimals.
            Assert.Equal(215.9, session.DefaultPageLayout.PageWidth, 3);
            Assert.Equal(25.4, session.DefaultPageLayout.MarginLeft, 3);
            // Year has a default and so a valid value; Region has none.
            Assert.Equal(new[] { C1.WPF.ImportServices.ReportExecutionWPF.ParameterStateEnum.HasValidValue, C1.WPF.ImportServices.ReportExecutionWPF.ParameterStateEnum.MissingValidValue },
                session.Parameters.Select(p => p.State).ToArray());

            var region = new ExecutionValue { Name = "Region", Value = "West" };
            var parameter = session.Parameters[1];
            Call(session, () => { session.RefreshParameters(new[] { region }, None); return 0; });
            // Refreshing updates the existing parameter objects in place and records the given
            // value as Region's default; applying the value then makes Region valid.
            Assert.Same(parameter, session.Parameters[1]);
            Assert.Equal(new[] { "West" }, parameter.DefaultValues);
            Call(session, () => { session.ApplyParameterValues(new[] { region }, None); return 0; });
            Assert.Equal(C1.WPF.ImportServices.ReportExecutionWPF.ParameterStateEnum.HasValidValue, session.Parameters[1].State);

            Assert.Equal(2, Call(session, () => session.GetPageCount(ReportSession.ReportFormat.Rpl, null, None)));
            // The report renders to two RPL pages, and counting pages in PDF is not supported.
            Assert.Throws<NotSupportedException>(() => session.GetPageCount(ReportSession.ReportFormat.Pdf, null, None));

            byte[] page = Call(session, () => session.GetContent(1, 1, ReportSession.ReportFormat.Rpl, null, null, null, None));
            var reader = new RplReader(new MemoryStream(page), null);
            // One page was asked for, so the stream holds one page content record and the next
            // ReadPage returns null. The width is in millimetres, and the ReportName item holds
            // the report's file name without its extension.
            var content = Assert.IsType<PageContent_10_6>(reader.ReadPage());
            Assert.Equal(215.9f, content.PageLayoutStart.GetValue(C1.WPF.Ssrs.RplReader.Recs.PageLayout.c_PageWidth, 0f), 3);
            Assert.Equal("Orders", ((RichTextBox)reader.ReportItems["ReportName"]).Properties.GetValue<string>(RichTextBoxProperties.c_Value, null));
            Assert.Null(reader.ReadPage());
        }

        [Fact]
        public void ReportSession_ReopensTogglesSortsAndNavigatesOnZeroBasedPages()
        {
            var session = Connect<ReportSession>();
            Call(session, () => { session.Open(new ReportAddress("/Sales/Orders"), None); return 0; });
            string executionID = session.ExecutionID;
            Call(session, () => { session.Open(new SessionReportAddress(executionID), None); return 0; });
            // Opening by execution ID keeps the same execution and makes the session address the
            // current report address.
            Assert.Equal(executionID, session.ExecutionID);
            Assert.Equal(new SessionReportAddress(executionID), session.ReportAddress);
            Assert.True(Call(session, () => session.ToggleItem("Details", None)));
            // Toggling the known item succeeds, and toggling an unknown one returns false.
            Assert.False(Call(session, () => session.ToggleItem("Missing", None)));
            var sorted = Call(session, () => session.Sort("Amount", SortDirectionEnum.Descending, false, None));
            Assert.Equal("Amount", sorted.ReportItemID);
            // PageIndex is zero-based, so 1 is the second page.
            Assert.Equal(1, sorted.PageIndex);
            var bookmark = Call(session, () => session.NavigateBookmark("Totals", None));
            Assert.Equal("Total", bookmark.ReportItemID);
            // The bookmark Totals leads to the item Total.
            Assert.Equal(1, bookmark.PageIndex);
            Assert.Equal(1, Call(session, () => session.NavigateDocumentMap("Total", None)).PageIndex);
            // An unknown bookmark gives a page index of -1.
            Assert.Equal(-1, Call(session, () => session.NavigateBookmark("Missing", None)).PageIndex);
        }
    }
}
