// Stand-in for the report server (a whole server, not rebuilt): answers the SOAP calls of
// ReportService2005.asmx and ReportExecution2005.asmx that ServerConnection and ReportSession
// make, over HTTP on 127.0.0.1. It keeps executions in memory and renders RPL pages holding the
// report's name; it does not run the report's queries or layout. Interactivity finds the items
// named in the report definition, on the page of the section that holds them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using C1.WPF.ImportServices.ReportingServiceWPF;
using C1.WPF.Ssrs;
using Execution = C1.WPF.ImportServices.ReportExecutionWPF;

namespace ReportServerStandIn
{
    /// <summary>
    /// A SOAP fault that the server sends back with its error code ("rsItemNotFound", ...).
    /// </summary>
    internal class ServerFault : Exception
    {
        public readonly string ErrorCode;

        public ServerFault(string errorCode, string message)
            : base(message)
        {
            ErrorCode = errorCode;
        }
    }

    public class ReportServer : IDisposable
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string Ns = Execution.ServiceNamespace.Value;

        private readonly HttpListener _listener = new HttpListener();
        private readonly Catalog _catalog;
        /// <summary>
        /// Entries are only ever added, never removed. An execution ID therefore stays valid until
        /// the process ends, unlike on the real server, where sessions time out and then give
        /// rsExecutionNotFound.
        /// </summary>
        private readonly Dictionary<string, ExecutionState> _executions = new Dictionary<string, ExecutionState>();
        private Thread _thread;

        private class ExecutionState
        {
            public string ID;
            public ReportDefinition Report;
            public Execution.ParameterValue[] Values = new Execution.ParameterValue[0];
        }

        public ReportServer(int port, string catalogFolder)
        {
            _catalog = new Catalog(catalogFolder);
            Url = string.Format("http://127.0.0.1:{0}/ReportServer/", port);
            _listener.Prefixes.Add(Url);
        }

        /// <summary>
        /// The root address of the server, to hand to SetConnectionOptions.
        /// </summary>
        public string Url { get; private set; }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true, Name = "ReportServerStandIn" };
            _thread.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            string action = (context.Request.Headers["SOAPAction"] ?? string.Empty).Trim('"');
            string operation = action.Substring(action.LastIndexOf('/') + 1);
            XElement header, request;
            using (StreamReader sr = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                XElement envelope = XElement.Parse(sr.ReadToEnd());
                header = envelope.Element(XName.Get("Header", SoapNs));
                request = envelope.Element(XName.Get("Body", SoapNs)).Elements().First();
            }
            string xml;
            try
            {
                xml = Envelope(w =>
                {
                    w.WriteStartElement(operation + "Response", Ns);
                    Dispatch(operation, header, request, w);
                    w.WriteEndElement();
                });
                context.Response.StatusCode = 200;
            }
            catch (ServerFault fault)
            {
                xml = Envelope(w => WriteFault(w, fault));
                context.Response.StatusCode = 500;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private static string Envelope(Action<XmlWriter> writeBody)
        {
            StringBuilder sb = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return sb.ToString();
        }

        private static void WriteFault(XmlWriter w, ServerFault fault)
        {
            w.WriteStartElement("s", "Fault", SoapNs);
            w.WriteElementString("faultcode", "s:Server");
            w.WriteElementString("faultstring", fault.Message);
            w.WriteStartElement("detail");
            w.WriteElementString("ErrorCode", "http://www.microsoft.com/sql/reportingservices", fault.ErrorCode);
            w.WriteEndElement();
            w.WriteEndElement();
        }

        private static string Arg(XElement request, string name)
        {
            XElement e = request.Element(XName.Get(name, Ns));
            return e == null ? null : e.Value;
        }

        private static T Arg<T>(XElement request, string name)
        {
            XElement e = request.Element(XName.Get(name, Ns));
            if (e == null)
                return default(T);
            return (T)new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = Ns }).Deserialize(e.CreateReader());
        }

        private static void Write<T>(XmlWriter w, string name, T value)
        {
            XmlSerializerNamespaces none = new XmlSerializerNamespaces();
            none.Add(string.Empty, Ns);
            new XmlSerializer(typeof(T), new XmlRootAttribute(name) { Namespace = Ns }).Serialize(w, value, none);
        }

        private ExecutionState GetExecution(XElement header)
        {
            // Matched by local name: Mono's client writes the header's members in another namespace.
            XElement id = header == null ? null : header.Descendants().FirstOrDefault(e => e.Name.LocalName == "ExecutionID");
            ExecutionState state;
            lock (_executions)
            {
                if (id == null || !_executions.TryGetValue(id.Value, out state))
                    throw new ServerFault("rsExecutionNotFound", "The report execution has expired or cannot be found.");
            }
            return state;
        }

        private void Dispatch(string operation, XElement header, XElement request, XmlWriter w)
        {
            ExecutionState state;
            XElement item;
            string id;
            int page;
            switch (operation)
            {
                // ReportService2005.asmx
                case "ListChildren":
                    Write(w, "CatalogItems", _catalog.ListChildren(Arg(request, "Item"), Arg(request, "Recursive") == "true"));
                    break;
                case "GetItemType":
                    Write(w, "Type", _catalog.GetItemType(Arg(request, "Item")));
                    break;
                case "GetReportParameters":
                    // Only Report and Values are read. The HistoryID, ForRendering and credential
                    // arguments of the real call are ignored, and no dataset queries run to fill
                    // in dependent defaults or valid values.
                    Write(w, "Parameters", GetParameters(_catalog.LoadReport(Arg(request, "Report")),
                        Arg<ParameterValue[]>(request, "Values") ?? new ParameterValue[0]));
                    break;

                // ReportExecution2005.asmx
                case "LoadReport":
                    // The HistoryID argument of the real call is ignored, so the current
                    // definition from the catalog is always loaded.
                    state = new ExecutionState { ID = Guid.NewGuid().ToString("N"), Report = _catalog.LoadReport(Arg(request, "Report")) };
                    lock (_executions)
                        _executions.Add(state.ID, state);
                    Write(w, "executionInfo", GetExecutionInfo(state));
                    break;
                case "LoadDrillthroughTarget":
                    // A drillthrough opens the target report named by the drillthrough ID.
                    GetExecution(header);
                    state = new ExecutionState { ID = Guid.NewGuid().ToString("N"), Report = _catalog.LoadReport(Arg(request, "DrillthroughID")) };
                    lock (_executions)
                        _executions.Add(state.ID, state);
                    Write(w, "ExecutionInfo", GetExecutionInfo(state));
                    break;
                case "GetExecutionInfo":
                    Write(w, "executionInfo", GetExecutionInfo(GetExecution(header)));
                    break;
                case "SetExecutionParameters":
                    state = GetExecution(header);
                    // The values are stored as sent, without checking their names, types or valid
                    // values. The real server checks them and answers with a fault; here a bad
                    // value only shows up when GetParameters marks the parameter as missing its
                    // value.
                    state.Values = Arg<Execution.ParameterValue[]>(request, "Parameters") ?? new Execution.ParameterValue[0];
                    Write(w, "executionInfo", GetExecutionInfo(state));
                    break;
                case "Render":
                    state = GetExecution(header);
                    Write(w, "Result", Render(state, Arg(request, "Format"), Arg(request, "DeviceInfo")));
                    break;
                case "GetDocumentMap":
                    // The real server returns the report's document map when the report defines
                    // one. Here every report answers as if it had none.
                    GetExecution(header);
                    throw new ServerFault("rsDataNotFound", "The report has no document map.");
                case "ToggleItem":
                    // Found when an item's visibility is toggled by the item of that name.
                    id = Arg(request, "ToggleID");
                    // This only reports whether a toggle item of that name exists. Unlike the real
                    // server, nothing about the item's visibility changes, so later Render calls
                    // give the same pages.
                    Write(w, "Found", GetExecution(header).Report.Find(e => e.Name.LocalName == "ToggleItem" && e.Value == id, out page) != null);
                    break;
                case "Sort":
                    // The page of the text box of that name that has a user sort.
                    id = Arg(request, "SortItem");
                    // The Direction and Clear arguments are ignored and no data is reordered. Only
                    // the page of the sortable text box is looked up, and the real call's count of
                    // pages is not sent back.
                    item = GetExecution(header).Report.Find(e => (string)e.Attribute("Name") == id && e.Elements().Any(c => c.Name.LocalName == "UserSort"), out page);
                    Write(w, "PageNumber", page);
                    Write(w, "ReportItem", item == null ? null : id);
                    break;
                case "NavigateDocumentMap":
                    // The page of the report item of that name.
                    id = Arg(request, "DocMapID");
                    GetExecution(header).Report.Find(e => (string)e.Attribute("Name") == id, out page);
                    Write(w, "PageNumber", page);
                    break;
                case "NavigateBookmark":
                    // The page of the item whose bookmark has that ID; the item's name is its unique name.
                    id = Arg(request, "BookmarkID");
                    item = GetExecution(header).Report.Find(e => e.Name.LocalName == "Bookmark" && e.Value == id, out page);
                    Write(w, "PageNumber", page);
                    Write(w, "UniqueName", item == null ? null : (string)item.Parent.Attribute("Name"));
                    break;
                default:
                    throw new ServerFault("rsOperationNotSupported", "The operation '" + operation + "' is not supported.");
            }
        }

        /// <summary>
        /// The report's parameters with the given values in place of the defaults; a parameter
        /// without a value, default or permission to be null is missing its value.
        /// </summary>
        private static ReportParameter[] GetParameters(ReportDefinition report, IEnumerable<ParameterValue> values)
        {
            ReportParameter[] result = new ReportParameter[report.Parameters.Count];
            for (int i = 0; i < result.Length; i++)
            {
                ReportParameter p = report.Parameters[i];
                string[] given = values.Where(v => string.Equals(v.Name, p.Name, StringComparison.OrdinalIgnoreCase)).Select(v => v.Value).ToArray();
                string[] current = given.Length > 0 ? given : p.DefaultValues;
                bool ok = current.Length > 0 || p.Nullable;
                result[i] = new ReportParameter
                {
                    Name = p.Name, Type = p.Type, TypeSpecified = true, Prompt = p.Prompt,
                    PromptUser = p.PromptUser, PromptUserSpecified = true,
                    Nullable = p.Nullable, NullableSpecified = true, AllowBlank = p.AllowBlank, AllowBlankSpecified = true,
                    MultiValue = p.MultiValue, MultiValueSpecified = true,
                    DefaultValues = current, ValidValues = p.ValidValues,
                    State = ok ? ParameterStateEnum.HasValidValue : ParameterStateEnum.MissingValidValue, StateSpecified = true,
                };
            }
            return result;
        }

        private static Execution.ExecutionInfo GetExecutionInfo(ExecutionState state)
        {
            ParameterValue[] values = state.Values.Select(v => new ParameterValue { Name = v.Name, Value = v.Value, Label = v.Label }).ToArray();
            return new Execution.ExecutionInfo
            {
                ExecutionID = state.ID,
                ReportPath = state.Report.Path,
                NumPages = state.Report.PageCount,
                Parameters = ReportSession.ToExecutionParameters(GetParameters(state.Report, values)) ?? new Execution.ReportParameter[0],
                ReportPageSettings = state.Report.PageSettings,
            };
        }

        /// <summary>
        /// Renders the pages StartPage..EndPage of the device info (0 for all) as RPL; the other
        /// formats need the server's renderers, which the stand-in does not have.
        /// </summary>
        private static byte[] Render(ExecutionState state, string format, string deviceInfo)
        {
            if (format != "RPL" && format != "RGDI")
                throw new ServerFault("rsRenderingExtensionNotFound", "The rendering extension '" + format + "' is not available.");
            // Only StartPage and EndPage are read from the device info; every other rendering
            // setting in it is ignored.
            XElement info = XElement.Parse(deviceInfo);
            int start = (int?)info.Element("StartPage") ?? 0;
            int end = (int?)info.Element("EndPage") ?? 0;
            if (start == 0)
            {
                start = 1;
                end = state.Report.PageCount;
            }
            if (start < 1 || end > state.Report.PageCount || end < start)
                throw new ServerFault("rsInvalidParameter", "The pages " + start + " to " + end + " do not exist.");
            return RplPageWriter.Write(state.Report, start, end);
        }
    }
}
