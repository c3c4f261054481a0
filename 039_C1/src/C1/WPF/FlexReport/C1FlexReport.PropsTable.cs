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
            /// Each entry pairs a key with a writer and a reader that share the same property, so a
            /// change to one lambda must be mirrored in the other.
            /// </summary>
            public FlexReportPropsTable()
            {
                RegisterProp("Name", (writer, report) => { writer.WriteIfNotNullOrEmpty("Name", report.Description); }, (reader, report) => { report.Description = reader.ReadString(); });
                RegisterProp("DataSourceName", (writer, report) => { writer.WriteString("DataSourceName", report.LocalizationKey); }, (reader, report) => { report.LocalizationKey = reader.ReadString(); });
                RegisterProp(MaxPages2, (writer, report) => { writer.WriteInt(MaxPages2, report.PageNumberStart, 0); }, (reader, report) => { report.PageNumberStart = reader.ReadInt(); });
                RegisterProp(IgnoreScriptErrors2, (writer, report) => { writer.WriteBool(IgnoreScriptErrors2, report.ignoreScriptErrors, true); }, (reader, report) => { report.ignoreScriptErrors = reader.ReadBool(); });
                RegisterProp(ExposeScriptObjects2, (writer, report) => { writer.WriteBool(ExposeScriptObjects2, report.IsDirty, false); }, (reader, report) => { report.IsDirty = reader.ReadBool(); });
                RegisterProp(OnClose2, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnClose2, report.SubjectText); }, (reader, report) => { report.SubjectText = reader.ReadString(); });
                RegisterProp(OnError2, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnError2, report.CommentsText); }, (reader, report) => { report.CommentsText = reader.ReadString(); });
                RegisterProp(OnNoData2, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnNoData2, report.AuthorText); }, (reader, report) => { report.AuthorText = reader.ReadString(); });
                RegisterProp(OnOpen2, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnOpen2, report.TitleText); }, (reader, report) => { report.TitleText = reader.ReadString(); });
                RegisterProp(OnPage2, (writer, report) => { writer.WriteIfNotNullOrEmpty(OnPage2, report.KeywordsText); }, (reader, report) => { report.KeywordsText = reader.ReadString(); });
                RegisterProp(GlobalScripts2, (writer, report) => { writer.WriteIfNotNullOrEmpty(GlobalScripts2, report.CompanyText); }, (reader, report) => { report.CompanyText = reader.ReadString(); });
                // The tag is written only when set. It is read back as a new object that replaces
                // the current value.
                RegisterProp(Tag2, (writer, report) => { if (report.ExtraData != null) { writer.WriteObject(Tag2, report.ExtraData, false, true, false); } }, (reader, report) => { report.ExtraData = reader.ReadObject(null, null); });
                RegisterProp(LabelOffset, (writer, report) => { writer.WriteInt(LabelOffset, report.ZoomLevel, 0); }, (reader, report) => { report.ZoomLevel = reader.ReadInt(); });
                RegisterProp(GrowShrinkMode3, (writer, report) => { writer.WriteEnum(GrowShrinkMode3, report.GrowShrinkMode2, GrowShrinkModeEnum.C1Report); }, (reader, report) => { report.GrowShrinkMode2 = reader.ReadEnum<GrowShrinkModeEnum>(); });
                RegisterProp(RecordsPerPage2, (writer, report) => { writer.WriteInt(RecordsPerPage2, report.ScaleFactor, 0); }, (reader, report) => { report.ScaleFactor = reader.ReadInt(); });
                // Info, Behavior and PageLayout are read into the instances the report already
                // holds rather than assigned, so the readers depend on those properties being
                // non-null.
                RegisterProp(ReportInfo2, (writer, report) => { if (report.Info.ShouldSerialize()) { writer.WriteObject(ReportInfo2, report.Info, false, false); } }, (reader, report) => { reader.ReadObject(report.Info, null); });
                RegisterProp(BehaviorOptions2, (writer, report) => { if (report.Behavior.ShouldSerialize()) { writer.WriteObject(BehaviorOptions2, report.Behavior, false, false); } }, (reader, report) => { reader.ReadObject(report.Behavior, null); });
                RegisterProp(Layout2, (writer, report) => { writer.WriteObject(Layout2, report.PageLayout, false, false); }, (reader, report) => { reader.ReadObject(report.PageLayout, null); });

                // Font has an empty writer, so it is never saved. A definition that contains it is
                // still read into the existing Font object.
                RegisterProp("Font", (writer, report) => { }, (reader, report) => { reader.ReadObject(report.Font, null); });
                // Fonts are skipped when the collection reports nothing worth saving. On read,
                // entries are loaded into the existing collection.
                RegisterProp(Fonts3, (writer, report) => { if (report.Fonts2.ShouldSerialize()) { writer.WriteCollection(Fonts3, report.Fonts2, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.Fonts2, null); });

                // Empty data source, parameter and group collections are left out, so readers must
                // accept a definition without these keys.
                RegisterProp(DataSources, (writer, report) => { if (report.DataSources.Count > 0) { writer.WriteCollection(DataSources, report.DataSources, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.DataSources, null); });
                RegisterProp(ReportParameters, (writer, report) => { if (report.Parameters.Count > 0) { writer.WriteCollection(ReportParameters, report.Parameters, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.Parameters, null); });
                RegisterProp(Groups3, (writer, report) => { if (report.Groups2.Count > 0) { writer.WriteCollection(Groups3, report.Groups2, false, false, false, true); } }, (reader, report) => { reader.ReadCollection(report.Groups2, null); });
                // Sections and fields use dedicated routines instead of inline lambdas.
                RegisterProp(Sections3, WriteSections, ReadSections);
                RegisterProp(Fields2, WriteFields, ReadFields);

                // The culture is compared against the current thread's culture at save time, so
                // the same report may be written differently on machines with different cultures.
                RegisterProp(Culture2, (writer, report) => { writer.WriteCulture(Culture2, report.Culture, Thread.CurrentThread.CurrentCulture); }, (reader, report) => { report.Culture = reader.ReadCulture(); });
                RegisterProp(Watermark2, (writer, report) => { writer.WriteIfNotNullOrEmpty(Watermark2, report.Watermark); }, (reader, report) => { report.Watermark = reader.ReadString(); });
                RegisterProp(Overlay2, (writer, report) => { writer.WriteIfNotNullOrEmpty(Overlay2, report.Overlay); }, (reader, report) => { report.Overlay = reader.ReadString(); });
                // The text direction is stored as a FlowDirection value, with LeftToRight as its
                // default.
                RegisterProp(RightToLeft2, (writer, report) => { writer.WriteEnum(RightToLeft2,report.RightToLeft, FlowDirection.LeftToRight); }, (reader, report) => { report.RightToLeft = reader.ReadEnum<FlowDirection>(); });
            }
        }
        #endregion
    }
}
