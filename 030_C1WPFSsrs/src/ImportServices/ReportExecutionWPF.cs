/*
 * Declares the WCF client contract for the report server's execution service and the XML it
 * exchanges. Each operation is a Begin/End pair that WCF treats as one asynchronous call: it sends
 * a wrapped request message and returns the wrapped response. XmlSerializer maps the data classes
 * to and from the XML, so their property, field and enum member names are the element names and
 * values on the wire. LoadReport is the only request without an ExecutionHeader, and its reply's
 * ExecutionInfo supplies the ExecutionID that every other request sends back in that header, so an
 * execution starts with LoadReport.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;

namespace C1.WPF.ImportServices.ReportExecutionWPF
{
    /// <summary>
    /// Client contract of the report server's execution web service (ReportExecution2005.asmx),
    /// with the operations that <see cref="C1.WPF.Ssrs.ReportSession"/> calls, in the asynchronous
    /// Begin/End form it uses.
    /// </summary>
    [ServiceContract(Namespace = ServiceNamespace.Value, Name = "ReportExecutionServiceSoap")]
    [XmlSerializerFormat(SupportFaults = true)]
    public interface ReportExecutionServiceSoap
    {
        /// <summary>
        /// With AsyncPattern, WCF pairs BeginLoadReport with EndLoadReport. Begin sends the request
        /// and returns at once, and the callback runs when the reply arrives. End, called with that
        /// IAsyncResult, returns the response message or throws the SOAP fault. Action is the
        /// SOAPAction the call is sent with, and ReplyAction "*" accepts a reply with any action.
        /// Every operation below follows this shape.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/LoadReport", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginLoadReport(LoadReportRequest request, AsyncCallback callback, object asyncState);
        LoadReportResponse EndLoadReport(IAsyncResult result);

        /// <summary>
        /// The request names a drillthrough by DrillthroughID within the execution given in its
        /// header, and the reply carries an ExecutionInfo.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/LoadDrillthroughTarget", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginLoadDrillthroughTarget(LoadDrillthroughTargetRequest request, AsyncCallback callback, object asyncState);
        LoadDrillthroughTargetResponse EndLoadDrillthroughTarget(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/GetExecutionInfo", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginGetExecutionInfo(GetExecutionInfoRequest request, AsyncCallback callback, object asyncState);
        GetExecutionInfoResponse EndGetExecutionInfo(IAsyncResult result);

        /// <summary>
        /// The reply's ExecutionInfo lists the Parameters again, each with a State such as
        /// MissingValidValue, which the caller can check after sending values.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/SetExecutionParameters", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginSetExecutionParameters(SetExecutionParametersRequest request, AsyncCallback callback, object asyncState);
        SetExecutionParametersResponse EndSetExecutionParameters(IAsyncResult result);

        /// <summary>
        /// DeviceInfo is passed through as an opaque string, and the rendered output comes back as
        /// the bytes of RenderResponse.Result.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/Render", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginRender(RenderRequest request, AsyncCallback callback, object asyncState);
        RenderResponse EndRender(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/GetDocumentMap", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginGetDocumentMap(GetDocumentMapRequest request, AsyncCallback callback, object asyncState);
        GetDocumentMapResponse EndGetDocumentMap(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/ToggleItem", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginToggleItem(ToggleItemRequest request, AsyncCallback callback, object asyncState);
        ToggleItemResponse EndToggleItem(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/Sort", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginSort(SortRequest request, AsyncCallback callback, object asyncState);
        SortResponse EndSort(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/NavigateDocumentMap", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginNavigateDocumentMap(NavigateDocumentMapRequest request, AsyncCallback callback, object asyncState);
        NavigateDocumentMapResponse EndNavigateDocumentMap(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/NavigateBookmark", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginNavigateBookmark(NavigateBookmarkRequest request, AsyncCallback callback, object asyncState);
        NavigateBookmarkResponse EndNavigateBookmark(IAsyncResult result);
    }

    /// <summary>
    /// Channel of the execution service, as created by a channel factory.
    /// </summary>
    public interface ReportExecutionServiceSoapChannel : ReportExecutionServiceSoap, IClientChannel
    {
    }

    /// <summary>
    /// XML namespace of both report server web services.
    /// </summary>
    public static class ServiceNamespace
    {
        /// <summary>
        /// Every contract, XmlType and message wrapper here and in the catalog contract uses this
        /// namespace. Each Action is this value plus a slash and the operation name, so changing it
        /// changes every element namespace and SOAPAction sent.
        /// </summary>
        public const string Value = "http://schemas.microsoft.com/sqlserver/2005/06/30/reporting/reportingservices";
    }

    #region Data types

    /// <summary>
    /// Sent as a SOAP header by every request except LoadReport. ExecutionID is copied from the
    /// ExecutionInfo of an earlier reply.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ExecutionHeader
    {
        public string ExecutionID { get; set; }
    }

    /// <summary>
    /// Has no members, so a non-null instance is written as an empty element. Only
    /// GetExecutionInfoRequest carries it.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class TrustedUserHeader
    {
    }

    /// <summary>
    /// A value sent for a parameter by name, with Value and Label as text. It is a separate CLR
    /// type from the catalog contract's ParameterValue, although both map to the same XML type.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ParameterValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Label { get; set; }
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ValidValue
    {
        public string Label { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// XmlSerializer writes and reads enum members by name, so these names are the wire values. A
    /// reply holding a name that is not listed makes deserialization throw.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public enum ParameterTypeEnum
    {
        Boolean,
        DateTime,
        Integer,
        Float,
        String,
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public enum ParameterStateEnum
    {
        HasValidValue,
        MissingValidValue,
        HasOutstandingDependencies,
        DynamicValuesUnavailable,
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public enum SortDirectionEnum
    {
        None,
        Ascending,
        Descending,
    }

    /// <summary>
    /// Each value-type member has a companion XxxSpecified flag that XmlSerializer sets when the
    /// element is present and checks before writing it; XmlIgnore keeps the flag itself off the
    /// wire. For example, a reply with no Nullable element leaves both Nullable and
    /// NullableSpecified false, so only the flag tells "absent" apart from "false".
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ReportParameter
    {
        public string Name { get; set; }
        public ParameterTypeEnum Type { get; set; }
        [XmlIgnore] public bool TypeSpecified { get; set; }
        public bool Nullable { get; set; }
        [XmlIgnore] public bool NullableSpecified { get; set; }
        public bool AllowBlank { get; set; }
        [XmlIgnore] public bool AllowBlankSpecified { get; set; }
        public bool MultiValue { get; set; }
        [XmlIgnore] public bool MultiValueSpecified { get; set; }
        public bool QueryParameter { get; set; }
        [XmlIgnore] public bool QueryParameterSpecified { get; set; }
        /// <summary>
        /// Strings such as Prompt and ErrorMessage have no Specified flag, and a missing element
        /// leaves them null.
        /// </summary>
        public string Prompt { get; set; }
        public bool PromptUser { get; set; }
        [XmlIgnore] public bool PromptUserSpecified { get; set; }
        /// <summary>
        /// Read from a Dependencies element whose children are Dependency elements, each one
        /// string.
        /// </summary>
        [XmlArrayItem("Dependency")]
        public string[] Dependencies { get; set; }
        public bool ValidValuesQueryBased { get; set; }
        [XmlIgnore] public bool ValidValuesQueryBasedSpecified { get; set; }
        public ValidValue[] ValidValues { get; set; }
        public bool DefaultValuesQueryBased { get; set; }
        [XmlIgnore] public bool DefaultValuesQueryBasedSpecified { get; set; }
        /// <summary>
        /// The Value child elements each hold one default value as text.
        /// </summary>
        [XmlArrayItem("Value")]
        public string[] DefaultValues { get; set; }
        /// <summary>
        /// Only meaningful when StateSpecified is true. Otherwise it reads as HasValidValue, the
        /// enum's first member and default.
        /// </summary>
        public ParameterStateEnum State { get; set; }
        [XmlIgnore] public bool StateSpecified { get; set; }
        public string ErrorMessage { get; set; }
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ReportPaperSize
    {
        public double Height { get; set; }
        public double Width { get; set; }
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ReportMargins
    {
        public double Top { get; set; }
        public double Bottom { get; set; }
        public double Left { get; set; }
        public double Right { get; set; }
    }

    [XmlType(Namespace = ServiceNamespace.Value)]
    public class PageSettings
    {
        public ReportPaperSize PaperSize { get; set; }
        public ReportMargins Margins { get; set; }
    }

    /// <summary>
    /// The reply of LoadReport, LoadDrillthroughTarget, GetExecutionInfo and
    /// SetExecutionParameters. XmlSerializer skips any reply elements that have no matching member
    /// here. NumPages has no Specified flag, so a missing element reads as 0.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class ExecutionInfo
    {
        /// <summary>
        /// The value that later requests put into ExecutionHeader.ExecutionID.
        /// </summary>
        public string ExecutionID { get; set; }
        public string ReportPath { get; set; }
        public int NumPages { get; set; }
        public ReportParameter[] Parameters { get; set; }
        public PageSettings ReportPageSettings { get; set; }
    }

    /// <summary>
    /// A node of the tree whose root GetDocumentMapResponse.result holds. Children nests the same
    /// type, so the tree is walked recursively, and Children is null when a node has no Children
    /// element.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class DocumentMapNode
    {
        public string Label { get; set; }
        public string UniqueName { get; set; }
        public DocumentMapNode[] Children { get; set; }
    }

    #endregion

    #region Messages

    /// <summary>
    /// IsWrapped places the body members inside a LoadReport element in the service namespace, in
    /// Order. Report is the only member, and there is no header.
    /// </summary>
    [MessageContract(WrapperName = "LoadReport", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class LoadReportRequest
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string Report;
    }

    [MessageContract(WrapperName = "LoadReportResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class LoadReportResponse
    {
        /// <summary>
        /// The field name executionInfo is the XML element name read from the reply, so its casing
        /// must stay as it is. LoadDrillthroughTargetResponse reads ExecutionInfo with a capital E.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecutionInfo executionInfo;
    }

    [MessageContract(WrapperName = "LoadDrillthroughTarget", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class LoadDrillthroughTargetRequest
    {
        /// <summary>
        /// MessageHeader puts ExecutionHeader in the SOAP header rather than the body. The
        /// ExecutionHeader fields of the requests below work the same way.
        /// </summary>
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string DrillthroughID;
    }

    [MessageContract(WrapperName = "LoadDrillthroughTargetResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class LoadDrillthroughTargetResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecutionInfo ExecutionInfo;
    }

    [MessageContract(WrapperName = "GetExecutionInfo", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetExecutionInfoRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public TrustedUserHeader TrustedUserHeader;
    }

    [MessageContract(WrapperName = "GetExecutionInfoResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetExecutionInfoResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecutionInfo executionInfo;
    }

    [MessageContract(WrapperName = "SetExecutionParameters", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class SetExecutionParametersRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ParameterValue[] Parameters;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public string ParameterLanguage;
    }

    [MessageContract(WrapperName = "SetExecutionParametersResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class SetExecutionParametersResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ExecutionInfo executionInfo;
    }

    [MessageContract(WrapperName = "Render", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class RenderRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string Format;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public string DeviceInfo;
    }

    [MessageContract(WrapperName = "RenderResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class RenderResponse
    {
        /// <summary>
        /// DataType base64Binary carries the bytes as Base64 text in the XML, which is decoded back
        /// into the byte array.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        [XmlElement(DataType = "base64Binary")]
        public byte[] Result;
    }

    [MessageContract(WrapperName = "GetDocumentMap", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetDocumentMapRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
    }

    [MessageContract(WrapperName = "GetDocumentMapResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetDocumentMapResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public DocumentMapNode result;
    }

    [MessageContract(WrapperName = "ToggleItem", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class ToggleItemRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string ToggleID;
    }

    [MessageContract(WrapperName = "ToggleItemResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class ToggleItemResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public bool Found;
    }

    [MessageContract(WrapperName = "Sort", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class SortRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string SortItem;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public SortDirectionEnum Direction;
        /// <summary>
        /// Written as the third body element, after SortItem and Direction. The sequence comes from
        /// Order, not from the field declaration order.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 2)]
        public bool Clear;
    }

    [MessageContract(WrapperName = "SortResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class SortResponse
    {
        /// <summary>
        /// The Sort, NavigateDocumentMap and NavigateBookmark replies each return an int
        /// PageNumber.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public int PageNumber;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public string ReportItem;
    }

    [MessageContract(WrapperName = "NavigateDocumentMap", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class NavigateDocumentMapRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string DocMapID;
    }

    [MessageContract(WrapperName = "NavigateDocumentMapResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class NavigateDocumentMapResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public int PageNumber;
    }

    [MessageContract(WrapperName = "NavigateBookmark", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class NavigateBookmarkRequest
    {
        [MessageHeader(Namespace = ServiceNamespace.Value)]
        public ExecutionHeader ExecutionHeader;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string BookmarkID;
    }

    [MessageContract(WrapperName = "NavigateBookmarkResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class NavigateBookmarkResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public int PageNumber;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public string UniqueName;
    }

    #endregion
}
