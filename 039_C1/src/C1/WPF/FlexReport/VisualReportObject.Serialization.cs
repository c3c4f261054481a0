/*
 * Maps each visual property of a report object to a pair of callbacks, one that writes it and one
 * that reads it back, under a fixed element name. The callbacks read and set the private fields
 * directly, so they bypass the public setters and their change notifications. Border, OutlineLabel
 * and Bookmark are written only when their own ShouldSerialize check passes. On reading, those
 * three are filled into the instances the constructor already created rather than replaced.
 */
using C1.WPF.Document;
namespace C1.WPF.FlexReport
{
    public abstract partial class VisualReportObject
    {
        internal class VisualReportObjectSerializer<T> : ReportObject.ReportObjectPropsTable<T> where T : VisualReportObject
        {
            /// <summary>
            /// Element names used as keys both when writing and when reading, so renaming one
            /// breaks reading of previously saved reports.
            /// </summary>
            private const string _BordersSplitVertMode = "BordersSplitVertMode";
            private const string _BordersSplitHorzMode = "BordersSplitHorzMode";
            private const string _Border = "Border";
            private const string _Background = "Background";
            private const string _OutlineLabel = "OutlineLabel";
            private const string _OutlineParent = "OutlineParent";
            private const string _Bookmark = "Bookmark";

            public VisualReportObjectSerializer()
            {
                // Both split modes hand the Each default to WriteEnum alongside the current value.
                RegisterProp(_BordersSplitVertMode, 
                    (writer, obj) => { writer.WriteEnum(_BordersSplitVertMode, obj._borderSplitVertMode, _DefaultBordersSplitVertMode); },
                    (reader, obj) => { obj._borderSplitVertMode = reader.ReadEnum<BordersSplitMode>(); });
                RegisterProp(_BordersSplitHorzMode,
                    (writer, obj) => { writer.WriteEnum(_BordersSplitHorzMode, obj._borderSplitHorzMode, _DefaultBordersSplitHorzMode); },
                    (reader, obj) => { obj._borderSplitHorzMode = reader.ReadEnum<BordersSplitMode>(); });
                // The reader fills the existing _border object instead of assigning a new one, so
                // the PropertyChanged subscription made in the constructor stays attached.
                RegisterProp(_Border,
                    (writer, obj) => 
                    {
                        if (obj._border.ShouldSerialize())
                            writer.WriteObject(_Border, obj._border);
                    },
                    (reader, obj) => { reader.ReadObject(obj._border); });
                // Unlike the other readers, ReadBrush takes the field by reference together with
                // the change handler, because the brush may be replaced rather than filled.
                RegisterProp(_Background,
                    (writer, obj) => { writer.WriteBrush(_Background, obj._background, TransparentColor); },
                    (reader, obj) => { reader.ReadBrush(ref obj._background, obj._OnObjectPropertyChanged); });
                RegisterProp(_OutlineLabel,
                    (writer, obj) =>
                    {
                        // This is the only write call that passes the extra flags (not a
                        // collection element, no expression code, check the element tag).
                        if (obj._outlineLabel.ShouldSerialize(null))
                            writer.WriteObject(_OutlineLabel, obj._outlineLabel, isCollectionElement: false, writeExpressionCode: false, checkElementTag: true);
                    },
                    (reader, obj) => { reader.ReadObject(obj._outlineLabel); });
                RegisterProp(_OutlineParent,
                    (writer, obj) => { writer.WriteIfNotNullOrEmpty(_OutlineParent, obj._outlineParent); },
                    (reader, obj) => { obj._outlineParent = reader.ReadString(); });
                RegisterProp(_Bookmark,
                    (writer, obj) =>
                    {
                        if (obj.ShouldSerializeBookmark())
                            writer.WriteObject(_Bookmark, obj._bookmark);
                    },
                    (reader, obj) => { reader.ReadObject(obj._bookmark); });
            }
        }
    }
}
