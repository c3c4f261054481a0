/*
 * Declares the WCF client contract for three calls to the report server's catalog service: listing
 * the items under a path, getting an item's type, and reading a report's parameters. It uses the
 * same Begin/End asynchronous pattern, wrapped message contracts and XmlSerializer mapping as the
 * execution contract. Through the alias, it takes that contract's namespace constant, so both
 * share one XML namespace. Its ParameterValue, ValidValue, ReportParameter and parameter enums
 * repeat the execution contract's XML types as separate CLR types, so values read here must be
 * copied member by member before they can be sent through the execution contract.
 */
using System;
using System.ServiceModel;
using System.Xml.Serialization;
using ServiceNamespace = C1.WPF.ImportServices.ReportExecutionWPF.ServiceNamespace;

namespace C1.WPF.ImportServices.ReportingServiceWPF
{
    /// <summary>
    /// Client contract of the report server's catalog web service (ReportService2005.asmx), with
    /// the operations that <see cref="C1.WPF.Ssrs.ServerConnection"/> and
    /// <see cref="C1.WPF.Ssrs.ReportSession"/> call, in the asynchronous Begin/End form they use.
    /// </summary>
    [ServiceContract(Namespace = ServiceNamespace.Value, Name = "ReportingService2005Soap")]
    [XmlSerializerFormat(SupportFaults = true)]
    public interface ReportingService2005Soap
    {
        /// <summary>
        /// Begin sends the request and returns at once. End, given that IAsyncResult, returns the
        /// response or throws the fault. ReplyAction "*" accepts any reply action, and the other
        /// two operations work the same way.
        /// </summary>
        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/ListChildren", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginListChildren(ListChildrenRequest request, AsyncCallback callback, object asyncState);
        ListChildrenResponse EndListChildren(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/GetItemType", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginGetItemType(GetItemTypeRequest request, AsyncCallback callback, object asyncState);
        GetItemTypeResponse EndGetItemType(IAsyncResult result);

        [OperationContract(AsyncPattern = true, Action = ServiceNamespace.Value + "/GetReportParameters", ReplyAction = "*")]

        [XmlSerializerFormat(SupportFaults = true)]
        IAsyncResult BeginGetReportParameters(GetReportParametersRequest request, AsyncCallback callback, object asyncState);
        GetReportParametersResponse EndGetReportParameters(IAsyncResult result);
    }

    /// <summary>
    /// Channel of the catalog service, as created by a channel factory.
    /// </summary>
    public interface ReportingService2005SoapChannel : ReportingService2005Soap, IClientChannel
    {
    }

    #region Data types

    /// <summary>
    /// Read by name in GetItemType replies and in CatalogItem.Type. A name not listed here makes
    /// deserialization throw rather than fall back to Unknown.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public enum ItemTypeEnum
    {
        Unknown,
        Folder,
        Report,
        Resource,
        LinkedReport,
        DataSource,
        Model,
    }

    /// <summary>
    /// One entry in a ListChildren reply. Only Name, Path and Type are declared, and XmlSerializer
    /// skips any other element of the item. Type has no Specified flag, so an item with no Type
    /// element reads as Unknown, the default value.
    /// </summary>
    [XmlType(Namespace = ServiceNamespace.Value)]
    public class CatalogItem
    {
        public string Name { get; set; }
        public string Path { get; set; }
        public ItemTypeEnum Type { get; set; }
    }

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

    /// <summary>
    /// Has the same members and Specified flags as the execution contract's ReportParameter. A
    /// false flag means the element was missing and the paired value is just its default; for
    /// example, MultiValue then reads as false.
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
        public string Prompt { get; set; }
        public bool PromptUser { get; set; }
        [XmlIgnore] public bool PromptUserSpecified { get; set; }
        [XmlArrayItem("Dependency")]
        public string[] Dependencies { get; set; }
        public bool ValidValuesQueryBased { get; set; }
        [XmlIgnore] public bool ValidValuesQueryBasedSpecified { get; set; }
        public ValidValue[] ValidValues { get; set; }
        public bool DefaultValuesQueryBased { get; set; }
        [XmlIgnore] public bool DefaultValuesQueryBasedSpecified { get; set; }
        [XmlArrayItem("Value")]
        public string[] DefaultValues { get; set; }
        public ParameterStateEnum State { get; set; }
        [XmlIgnore] public bool StateSpecified { get; set; }
        public string ErrorMessage { get; set; }
    }

    #endregion

    #region Messages

    /// <summary>
    /// Item and Recursive are written as the first and second body elements, in that order.
    /// </summary>
    [MessageContract(WrapperName = "ListChildren", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class ListChildrenRequest
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string Item;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public bool Recursive;
    }

    [MessageContract(WrapperName = "ListChildrenResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class ListChildrenResponse
    {
        /// <summary>
        /// The entries are CatalogItem elements inside a CatalogItems wrapper. IsNullable false
        /// means a null entry is not written as an xsi:nil element.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        [XmlArrayItem(IsNullable = false)]
        public CatalogItem[] CatalogItems;
    }

    [MessageContract(WrapperName = "GetItemType", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetItemTypeRequest
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string Item;
    }

    [MessageContract(WrapperName = "GetItemTypeResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetItemTypeResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ItemTypeEnum Type;
    }

    [MessageContract(WrapperName = "GetReportParameters", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetReportParametersRequest
    {
        /// <summary>
        /// Report, ForRendering and Values are written in Order 0, 1 and 2. Values uses this
        /// contract's own ParameterValue type.
        /// </summary>
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public string Report;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 1)]
        public bool ForRendering;
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 2)]
        public ParameterValue[] Values;
    }

    [MessageContract(WrapperName = "GetReportParametersResponse", WrapperNamespace = ServiceNamespace.Value, IsWrapped = true)]
    public class GetReportParametersResponse
    {
        [MessageBodyMember(Namespace = ServiceNamespace.Value, Order = 0)]
        public ReportParameter[] Parameters;
    }

    #endregion
}
