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
                RegisterProp("Name", (a, b) => { a.WriteIfNotNullOrEmpty("Name", b.Description); }, (a, b) => { b.Description = a.ReadString(); });
                RegisterProp("DataSourceName", (a, b) => { a.WriteString("DataSourceName", b.LocalizationKey); }, (a, b) => { b.LocalizationKey = a.ReadString(); });
                RegisterProp(MaxPages2, (a, b) => { a.WriteInt(MaxPages2, b.PageNumberStart, 0); }, (a, b) => { b.PageNumberStart = a.ReadInt(); });
                RegisterProp(IgnoreScriptErrors2, (a, b) => { a.WriteBool(IgnoreScriptErrors2, b.ignoreScriptErrors, true); }, (a, b) => { b.ignoreScriptErrors = a.ReadBool(); });
                RegisterProp(ExposeScriptObjects2, (a, b) => { a.WriteBool(ExposeScriptObjects2, b.IsDirty, false); }, (a, b) => { b.IsDirty = a.ReadBool(); });
                RegisterProp(OnClose2, (a, b) => { a.WriteIfNotNullOrEmpty(OnClose2, b.SubjectText); }, (a, b) => { b.SubjectText = a.ReadString(); });
                RegisterProp(OnError2, (a, b) => { a.WriteIfNotNullOrEmpty(OnError2, b.CommentsText); }, (a, b) => { b.CommentsText = a.ReadString(); });
                RegisterProp(OnNoData2, (a, b) => { a.WriteIfNotNullOrEmpty(OnNoData2, b.AuthorText); }, (a, b) => { b.AuthorText = a.ReadString(); });
                RegisterProp(OnOpen2, (a, b) => { a.WriteIfNotNullOrEmpty(OnOpen2, b.TitleText); }, (a, b) => { b.TitleText = a.ReadString(); });
                RegisterProp(OnPage2, (a, b) => { a.WriteIfNotNullOrEmpty(OnPage2, b.KeywordsText); }, (a, b) => { b.KeywordsText = a.ReadString(); });
                RegisterProp(GlobalScripts2, (a, b) => { a.WriteIfNotNullOrEmpty(GlobalScripts2, b.CompanyText); }, (a, b) => { b.CompanyText = a.ReadString(); });
                // The tag is written only when set. It is read back as a new object that replaces
                // the current value.
                RegisterProp(Tag2, (a, b) => { if (b.ExtraData != null) { a.WriteObject(Tag2, b.ExtraData, false, true, false); } }, (a, b) => { b.ExtraData = a.ReadObject(null, null); });
                RegisterProp(LabelOffset, (a, b) => { a.WriteInt(LabelOffset, b.ZoomLevel, 0); }, (a, b) => { b.ZoomLevel = a.ReadInt(); });
                RegisterProp(GrowShrinkMode3, (a, b) => { a.WriteEnum(GrowShrinkMode3, b.GrowShrinkMode2, GrowShrinkModeEnum.C1Report); }, (a, b) => { b.GrowShrinkMode2 = a.ReadEnum<GrowShrinkModeEnum>(); });
                RegisterProp(RecordsPerPage2, (a, b) => { a.WriteInt(RecordsPerPage2, b.ScaleFactor, 0); }, (a, b) => { b.ScaleFactor = a.ReadInt(); });
                // Info, Behavior and PageLayout are read into the instances the report already
                // holds rather than assigned, so the readers depend on those properties being
                // non-null.
                RegisterProp(ReportInfo2, (a, b) => { if (b.Info.ShouldSerialize()) { a.WriteObject(ReportInfo2, b.Info, false, false); } }, (a, b) => { a.ReadObject(b.Info, null); });
                RegisterProp(BehaviorOptions2, (a, b) => { if (b.Behavior.ShouldSerialize()) { a.WriteObject(BehaviorOptions2, b.Behavior, false, false); } }, (a, b) => { a.ReadObject(b.Behavior, null); });
                RegisterProp(Layout2, (a, b) => { a.WriteObject(Layout2, b.PageLayout, false, false); }, (a, b) => { a.ReadObject(b.PageLayout, null); });

                // Font has an empty writer, so it is never saved. A definition that contains it is
                // still read into the existing Font object.
                RegisterProp("Font", (a, b) => { }, (a, b) => { a.ReadObject(b.Font, null); });
                // Fonts are skipped when the collection reports nothing worth saving. On read,
                // entries are loaded into the existing collection.
                RegisterProp(Fonts3, (a, b) => { if (b.Fonts2.ShouldSerialize()) { a.WriteCollection(Fonts3, b.Fonts2, false, false, false, true); } }, (a, b) => { a.ReadCollection(b.Fonts2, null); });

                // Empty data source, parameter and group collections are left out, so readers must
                // accept a definition without these keys.
                RegisterProp(DataSources, (a, b) => { if (b.DataSources.Count > 0) { a.WriteCollection(DataSources, b.DataSources, false, false, false, true); } }, (a, b) => { a.ReadCollection(b.DataSources, null); });
                RegisterProp(ReportParameters, (a, b) => { if (b.Parameters.Count > 0) { a.WriteCollection(ReportParameters, b.Parameters, false, false, false, true); } }, (a, b) => { a.ReadCollection(b.Parameters, null); });
                RegisterProp(Groups3, (a, b) => { if (b.Groups2.Count > 0) { a.WriteCollection(Groups3, b.Groups2, false, false, false, true); } }, (a, b) => { a.ReadCollection(b.Groups2, null); });
                // Sections and fields use dedicated routines instead of inline lambdas.
                RegisterProp(Sections3, WriteSections, ReadSections);
                RegisterProp(Fields2, WriteFields, ReadFields);

                // The culture is compared against the current thread's culture at save time, so
                // the same report may be written differently on machines with different cultures.
                RegisterProp(Culture2, (a, b) => { a.WriteCulture(Culture2, b.Culture, Thread.CurrentThread.CurrentCulture); }, (a, b) => { b.Culture = a.ReadCulture(); });
                RegisterProp(Watermark2, (a, b) => { a.WriteIfNotNullOrEmpty(Watermark2, b.Watermark); }, (a, b) => { b.Watermark = a.ReadString(); });
                RegisterProp(Overlay2, (a, b) => { a.WriteIfNotNullOrEmpty(Overlay2, b.Overlay); }, (a, b) => { b.Overlay = a.ReadString(); });
                // The text direction is stored as a FlowDirection value, with LeftToRight as its
                // default.
                RegisterProp(RightToLeft2, (a, b) => { a.WriteEnum(RightToLeft2,b.RightToLeft, FlowDirection.LeftToRight); }, (a, b) => { b.RightToLeft = a.ReadEnum<FlowDirection>(); });
            }
        }
        #endregion
    }
}
