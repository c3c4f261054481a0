/*
 * Builds a table of named write and read delegates that save a C1FlexReport's settings to a
 * serializer and load them back. All registration happens in the constructor. Each entry pairs a
 * key with a writer and a reader that work on the same report member. Writers skip null or empty
 * strings, empty collections, a null tag and objects whose ShouldSerialize returns false. Readers
 * assign scalar fields directly but fill the existing Info, Behavior, PageLayout, Font and
 * collection objects in place.
 */
using System.Threading;
using System.Windows;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    public partial class C1FlexReport : C1.WPF.Document.C1DocumentSource, C1.WPF.Document.Serialization.IC1Serializable, IFlexReportSource
    {    
	#region SerializationProps

        internal partial class FlexReportPropsTable<T> : C1PropsTable<T> where T : C1FlexReport
        {
            /// <summary>
            /// Because T is constrained to C1FlexReport, these registrations also apply to tables
            /// built for subclasses of the report.
            /// </summary>
            public FlexReportPropsTable()
            {
                // The writer uses WriteIfNotNullOrEmpty, so an empty report name adds nothing to
                // the output, while the reader assigns whatever string it finds.
                RegisterProp(Name, (writer, report) => { writer.WriteIfNotNullOrEmpty(Name, report.reportName); }, (reader, report) => { report.reportName = reader.ReadString(); });
                // Unlike the name above, the data source name goes through WriteString with no
                // emptiness check on this side.
                RegisterProp(DataSourceName, (writer, report) => { writer.WriteString(DataSourceName, report.dataSourceName); }, (reader, report) => { report.dataSourceName = reader.ReadString(); });
                // Integer and boolean writers pass an extra value after the field (0 here, true or
                // false below), which the read side never uses.
                RegisterProp(MaxPages, (writer, report) => { writer.WriteInt(MaxPages, report.maxPages, 0); }, (reader, report) => { report.maxPages = reader.ReadInt(); });
                RegisterProp(IgnoreScriptErrors, (writer, report) => { writer.WriteBool(IgnoreScriptErrors, report.ignoreScriptErrors, true); }, (reader, report) => { report.ignoreScriptErrors = reader.ReadBool(); });
                RegisterProp(ExposeScriptObjects, (writer, report) => { writer.WriteBool(ExposeScriptObjects, report.exposeScriptObjects, false); }, (reader, report) => { report.exposeScriptObjects = reader.ReadBool(); });
                RegisterProp(OnClose, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnClose, report.onCloseScript); }, (reader, report) => { report.onCloseScript = reader.ReadString(); });
                RegisterProp(OnError, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnError, report.onErrorScript); }, (reader, report) => { report.onErrorScript = reader.ReadString(); });
                RegisterProp(OnNoData, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnNoData, report.onNoDataScript); }, (reader, report) => { report.onNoDataScript = reader.ReadString(); });
                RegisterProp(OnOpen, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnOpen, report.onOpenScript); }, (reader, report) => { report.onOpenScript = reader.ReadString(); });
                RegisterProp(OnPage, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnPage, report.onPageScript); }, (reader, report) => { report.onPageScript = reader.ReadString(); });
                RegisterProp(GlobalScripts, (writer, report) => { writer.WriteIfNotNullOrEmpty(GlobalScripts, report.globalScripts); }, (reader, report) => { report.globalScripts = reader.ReadString(); });
                // The tag is written only when it is non-null, and reading replaces report.tag
                // with the object that ReadObject returns.
                RegisterProp(Tag, (writer, report) => { if (report.tag != null) { writer.WriteObject(Tag, report.tag, false, true, false); } }, (reader, report) => { report.tag = reader.ReadObject(null, null); });
                RegisterProp(LabelOffset, (writer, report) => { writer.WriteInt(LabelOffset, report.labelOffset, 0); }, (reader, report) => { report.labelOffset = reader.ReadInt(); });
                RegisterProp(GrowShrinkMode, (writer, report) => { writer.WriteEnum(GrowShrinkMode, report.growShrinkMode, GrowShrinkModeEnum.C1Report); }, (reader, report) => { report.growShrinkMode = reader.ReadEnum<GrowShrinkModeEnum>(); });
                RegisterProp(RecordsPerPage, (writer, report) => { writer.WriteInt(RecordsPerPage, report.recordsPerPage, 0); }, (reader, report) => { report.recordsPerPage = reader.ReadInt(); });
                // Info is skipped unless Info.ShouldSerialize() returns true. The reader does not
                // assign a new object; it passes report.Info to ReadObject to be filled.
                RegisterProp(ReportInfo, (writer, report) => { if (report.Info.ShouldSerialize()) { writer.WriteObject(ReportInfo, report.Info, false, false); } }, (reader, report) => { reader.ReadObject(report.Info, null); });
                RegisterProp(BehaviorOptions, (writer, report) => { if (report.Behavior.ShouldSerialize()) { writer.WriteObject(BehaviorOptions, report.Behavior, false, false); } }, (reader, report) => { reader.ReadObject(report.Behavior, null); });
                // Unlike Info and Behavior, PageLayout is written on every save, with no
                // ShouldSerialize check.
                RegisterProp(Layout, (writer, report) => { writer.WriteObject(Layout, report.PageLayout, false, false); }, (reader, report) => { reader.ReadObject(report.PageLayout, null); });

                // The Font writer is an empty delegate, so this table never writes Font. A Font
                // entry that is read is still loaded into report.Font.
                RegisterProp(Font, (writer, report) => { }, (reader, report) => { reader.ReadObject(report.Font, null); });
                // The fonts collection is written only when its ShouldSerialize returns true. On
                // read it is filled through ReadCollection rather than replaced.
                RegisterProp(Fonts, (writer, report) => { if (report.fonts.ShouldSerialize()) { writer.WriteCollection(Fonts, report.fonts, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.fonts, null); });

                // Data sources, parameters and groups are written only when Count is above zero.
                // For example, a report with no parameters writes no ReportParameters entry.
                RegisterProp(DataSources, (writer, report) => { if (report.DataSources.Count > 0) { writer.WriteCollection(DataSources, report.DataSources, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.DataSources, null); });
                RegisterProp(ReportParameters, (writer, report) => { if (report.Parameters.Count > 0) { writer.WriteCollection(ReportParameters, report.Parameters, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.Parameters, null); });
                RegisterProp(Groups, (writer, report) => { if (report.groups.Count > 0) { writer.WriteCollection(Groups, report.groups, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.groups, null); });
                // Sections and fields use the named methods WriteSections/ReadSections and
                // WriteFields/ReadFields instead of inline lambdas.
                RegisterProp(Sections, WriteSections, ReadSections);
                RegisterProp(Fields, WriteFields, ReadFields);

                // The writer passes the culture of the thread doing the save, so its third
                // argument can differ from one machine or thread to another.
                RegisterProp(Culture, (writer, report) => { writer.WriteCulture(Culture, report.Culture, Thread.CurrentThread.CurrentCulture); }, (reader, report) => { report.Culture = reader.ReadCulture(); });
                RegisterProp(Watermark, (writer, report) => { writer.WriteIfNotNullOrEmpty(Watermark, report.Watermark); }, (reader, report) => { report.Watermark = reader.ReadString(); });
                RegisterProp(Overlay, (writer, report) => { writer.WriteIfNotNullOrEmpty(Overlay, report.Overlay); }, (reader, report) => { report.Overlay = reader.ReadString(); });
                // The RightToLeft property holds a FlowDirection value, and
                // FlowDirection.LeftToRight is passed as the writer's third argument.
                RegisterProp(RightToLeft, (writer, report) => { writer.WriteEnum(RightToLeft,report.RightToLeft, FlowDirection.LeftToRight); }, (reader, report) => { report.RightToLeft = reader.ReadEnum<FlowDirection>(); });
            }
        }
        #endregion
    }
}
