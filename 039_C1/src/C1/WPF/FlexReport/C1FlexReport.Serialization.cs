/*
 * Loads and saves report definitions for the report class. It reads the legacy XML format into the
 * report's info, data source, layout, fonts, scripts, groups, sections and fields, and writes or
 * reads simple properties of custom fields by reflection. ReadReport works in a fixed order:
 * groups first, then sections, then fields, and only after that the default group sections,
 * column-layout flags and outline labels. It also maps the public report events onto the handler
 * fields they wrap.
 */
namespace C1.WPF.FlexReport
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Reflection;
    using System.Xml.Linq;
    using C1.WPF.Document;
    using C1.WPF.Document.Serialization;
    using C1.WPF.FlexReport.Legacy;
    using Utils = C1.WPF.FlexReport.Legacy.Utils;

    public partial class C1FlexReport : C1DocumentSource, IC1Serializable, IFlexReportSource
    {
        #region ** object model

        /// <summary>
        /// Gets the list of report names contained in the specified report definition document.
        /// </summary>
        public static string[] GetReportList(XDocument doc)
        {
            // Wraps the XDocument and hands it to the overload that takes the wrapper, so both
            // entry points share one parser.
            return GetReportList(XDocumentWrapper.FromXDocument(doc));
        }
        #endregion

        #region ** IC1Serializable

        /// <summary>
        /// Writes the properties known to the props table first, then whatever this.Write adds, so
        /// the matching reader must consume them in that order.
        /// </summary>
        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            GetPropsTable().Serialize(writer, this);
            this.Write(writer);

        }

        /// <summary>
        /// Empties sections and data sources before the props table fills them, so items from an
        /// earlier definition are not kept alongside the ones read.
        /// </summary>
        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            sections.ClearItems();
            DataSources.ClearItems();
            GetPropsTable().Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
            this.ReadProp(reader);
        }
        #endregion

        #region ** properties hiding

        /// <summary>
        /// Exposes the footer of the section collection through the interface without adding a
        /// public member.
        /// </summary>
        Section IFlexReportSource.FooterSection
        {
            get { return sections.Footer; }
        }
        /// <summary>
        /// Gives interface callers the report's root data scope.
        /// </summary>
        DataScope IFlexReportSource.DataScopeSource
        {
            get { return RootDataScope; }
        }
        #endregion

        #region ** event raising
        /// <summary>
        /// Occurs when the report has been generated.
        /// </summary>
        [Obsolete("Use GenerateCompleted instead")]
        public event EventHandler<AsyncCompletedEventArgs> RenderCompleted
        {
            // Forwards the obsolete event to the base GenerateCompleted event, so a handler added
            // here is raised by that event and can be removed through either name.
            add
            {
                base.GenerateCompleted += value;
            }
            remove
            {
                base.GenerateCompleted -= value;
            }
        }
        /// <summary>
        /// Occurs before any others events when the report definition is changed.
        /// </summary>
        public event EventHandler ReportDefinitionChanged
        {
            add
            {
                ReportStartedHandler += value;
            }
            remove
            {
                ReportStartedHandler -= value;
            }
        }
        /// <summary>
        /// Occurs when the report processor starts rendering elements.
        /// </summary>
        public event EventHandler StartReport
        {
            add
            {
                ReportFinishedHandler += value;
            }
            remove
            {
                ReportFinishedHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when the report processor finishes rendering the report.
        /// </summary>
        public event EventHandler EndReport
        {
            add
            {
                DataChangedHandler += value;
            }
            remove
            {
                DataChangedHandler -= value;
            }
        }
        /// <summary>
        /// This event occurs when a runtime error occurs during report rendering.
        /// </summary>
        public event ReportErrorEventHandler ReportError
        {
            add
            {
                ErrorHandler += value;
            }
            remove
            {
                ErrorHandler -= value;
            }
        }
        /// <summary>
        /// This event occurs when script reports script engine tries to link to an external object .
        /// </summary>
        public event ReportGetScriptObjectEventHandler GetScriptObject
        {
            add
            {
                ScriptObjectHandler += value;
            }
            remove
            {
                ScriptObjectHandler -= value;
            }
        }
        /// <summary>
        /// This event occurs when report data source is empty.
        /// </summary>
        public event EventHandler NoData
        {
            add
            {
                NoDataHandler += value;
            }
            remove
            {
                NoDataHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when the report starts rendering the section.
        /// </summary>
        public event ReportEventHandler StartSection
        {
            add
            {
                PageStartHandler += value;
            }
            remove
            {
                PageStartHandler -= value;
            }
        }

        /// <summary>
        /// Occurs after all others events when the report is about to finish rendering the section.
        /// </summary>
        public event ReportEventHandler PrintSection
        {
            add
            {
                PageEndHandler += value;
            }
            remove
            {
                PageEndHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when the report starts rendering the page.
        /// </summary>
        public event ReportEventHandler StartPage
        {
            add
            {
                SectionFormatHandler += value;
            }
            remove
            {
                SectionFormatHandler -= value;
            }
        }

        /// <summary>
        /// Occurs when the report finishes rendering the page (after the OnPage event).
        /// </summary>
        public event ReportEventHandler EndPage
        {
            add
            {
                SectionFinishHandler += value;
            }
            remove
            {
                SectionFinishHandler -= value;
            }
        }
        #endregion

        #region Reading fields
        /// <summary>
        /// Creates a plain field from its legacy node, then sets LineSpacing to 100 when the report
        /// version cannot be parsed (TryParse yields null) or compares lower than LicenseInfo.
        /// </summary>
        private Field CreateField(XmlNodeWrapperBase reader, string version)
        {
            Field field = new Field();
            field.ParentReport = this;
            field.ReadLegacyXml(reader);
            ReportVersion ver = ReportVersion.TryParse(version);
            if (ver == null || ReportVersion.Compare(ver, LicenseInfo) < 0)
                field.LineSpacing = 100d;
            return field;
        }

        /// <summary>
        /// Does not read the node; it returns a text field whose text is the formatted
        /// unsupported-type message naming the class, so the report still loads with a visible
        /// placeholder.
        /// </summary>
        private FieldBase CreateUnsupportedField(XmlNodeWrapperBase reader, string className)
        {
            return new TextField() { ParentReport = this, Text = (ScriptObjectValue)string.Format(Strings.UnsupportedFieldType, className) };
        }

        /// <summary>
        /// Reads a barcode field from the same legacy field node.
        /// </summary>
        private BarCodeField CreateBarCodeField(XmlNodeWrapperBase reader)
        {
            BarCodeField field = new BarCodeField() { ParentReport = this };
            field.LoadLegacy(reader);
            return field;
        }

        /// <summary>
        /// Reads a text field from the legacy node.
        /// </summary>
        private TextField CreateTextField(XmlNodeWrapperBase reader)
        {
            TextField field = new TextField() { ParentReport = this };
            field.LoadLegacy(reader);
            return field;
        }
        #endregion

        #region Properties Serialization
        /// <summary>
        /// Writes one element per qualifying property, named after the property. Only public
        /// instance properties declared on the object's own type are used, not inherited ones, and
        /// each must be readable, writable and of a serializable type. Null values are never
        /// written.
        /// </summary>
        internal static void WriteProperties(object o, System.Xml.XmlWriter writer)
        {
            PropertyInfo[] props = o.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo prop in props)
            {
                if (prop.CanRead && prop.CanWrite && prop.PropertyType.IsSerializable)
                {
                    // don't serialize properties with DesignerSerializationVisibility == Hidden
                    object[] ctattrs = prop.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), false);
                    if (ctattrs.Length > 0 && ((DesignerSerializationVisibilityAttribute)ctattrs[0]).Visibility == DesignerSerializationVisibility.Hidden)
                        continue;
                    object val = prop.GetValue(o, null);
                    if (val != null)
                    {
                        // When neither a DefaultValueAttribute nor a ShouldSerializeXX method
                        // settles the case, defVal stays null, so any non-null value is written,
                        // except an empty string.
                        object defVal = null;
                        // check for DefaultValueAttribute
                        ctattrs = prop.GetCustomAttributes(typeof(DefaultValueAttribute), false);
                        if (ctattrs.Length > 0)
                            defVal = ((DefaultValueAttribute)ctattrs[0]).Value;
                        else
                        {
                            // check for ShouldSerializeXX method
                            MethodInfo mi = o.GetType().GetMethod("ShouldSerialize" + prop.Name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[0], null);
                            // The ShouldSerialize method is looked up only when no
                            // DefaultValueAttribute exists, and it must take no parameters and
                            // return bool, because its result is cast directly.
                            if (mi != null && !(bool)mi.Invoke(o, null))
                                continue;
                        }
                        // serialize only if value is not default
                        if (!val.Equals(defVal))
                        {
                            // skip empty strings without a default value
                            if (val.Equals(string.Empty) && defVal == null)
                                continue;
                            // Booleans use "-1" for true and "0" for false. SetPropertyFromString
                            // reads any nonzero integer back as true.
                            if (val is bool)
                                writer.WriteElementString(prop.Name, ((bool)val) ? "-1" : "0");
                            else if (prop.PropertyType.IsEnum)
                            {
                                // Enums are written as their numeric value with invariant culture.
                                // For example, a value with underlying value 3 is written as "3",
                                // not by name.
                                if (prop.PropertyType.GetEnumUnderlyingType() == typeof(int))
                                {
                                    writer.WriteElementString(prop.Name, ((int)val).ToString(CultureInfo.InvariantCulture));
                                }
                                if (prop.PropertyType.GetEnumUnderlyingType() == typeof(short))
                                {
                                    writer.WriteElementString(prop.Name, ((short)val).ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            else if (val is System.Windows.Media.Color)
                            {
                                System.Windows.Media.Color c = (System.Windows.Media.Color)val;
                                // compare with named color
                                if (defVal is string)
                                {
                                    // A string default is read as a System.Drawing color name. A
                                    // value that matches it on all four channels counts as default
                                    // and is skipped.
                                    System.Drawing.Color nc = System.Drawing.Color.FromName((string)defVal);
                                    if (c.R == nc.R && c.G == nc.G && c.B == nc.B && c.A == nc.A)
                                        continue;
                                }
                                // ColorTranslator.ToOle gives an integer in OLE (BGR) order that
                                // does not keep alpha. For example, opaque pure red (255,0,0)
                                // becomes 255 and pure blue becomes 16711680.
                                writer.WriteElementString(prop.Name, System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.FromArgb(c.A, c.R, c.G, c.B)).ToString(CultureInfo.InvariantCulture));
                            }
                            else
                            {
                                // Other types go through their TypeConverter with invariant
                                // culture, so numbers and similar values are written the same on
                                // every machine.
                                TypeConverter tc = TypeDescriptor.GetConverter(val.GetType());
                                writer.WriteElementString(prop.Name, tc.ConvertToInvariantString(val));
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same property filter as WriteProperties. For each property it takes the first
        /// child element with the property's name and applies its text. Properties with no element
        /// keep their current value; default values are not restored.
        /// </summary>
        internal static void ReadProperties(object o, XmlNodeWrapperBase reader)
        {
            PropertyInfo[] props = o.GetType().GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo prop in props)
            {
                if (prop.CanRead && prop.CanWrite && prop.PropertyType.IsSerializable)
                {
                    // don't deserialize properties with DesignerSerializationVisibility == Hidden
                    object[] ctattrs = prop.GetCustomAttributes(typeof(DesignerSerializationVisibilityAttribute), false);
                    if (ctattrs.Length > 0 && ((DesignerSerializationVisibilityAttribute)ctattrs[0]).Visibility == DesignerSerializationVisibility.Hidden)
                        continue;
                    IList<XmlNodeWrapperBase> nl = reader.SelectNodes(prop.Name);
                    if (nl != null && nl.Count > 0)
                    {
                        // The success flag is ignored, so text that cannot be converted leaves the
                        // property as it was.
                        SetPropertyFromString(o, prop, nl[0].GetInnerText());
                    }
                }
            }
        }

        /// <summary>
        /// Converts the text to the property's type and sets it. It returns false, and does not set
        /// the property, when parsing, conversion or the setter fails.
        /// </summary>
        static bool SetPropertyFromString(object o, PropertyInfo prop, string sval)
        {
            // convert string to object
            object val = null;
            if (prop.PropertyType == typeof(bool))
            {
                int ival;
                // Booleans must be integers, as WriteProperties writes them. For example, "-1"
                // becomes true, "0" becomes false, and "True" fails the parse and returns false.
                if (!int.TryParse(sval, out ival))
                    return false;
                val = ival != 0;
            }
            else if (prop.PropertyType == typeof(System.Windows.Media.Color))
            {
                System.Windows.Media.Color color;
                // Colors are parsed by the shared legacy helper, so they accept whatever format
                // Utils.TryReadColor reads, including the values WriteProperties writes.
                if (!Utils.TryReadColor(sval, out color))
                    return false;
                val = color;
            }
            else
            {
                TypeConverter tc = TypeDescriptor.GetConverter(prop.PropertyType);
                if (tc == null)
                    return false;
                try
                {
                    // A converter that cannot convert from string is rejected before conversion.
                    // Exceptions from the conversion itself are caught and reported as false.
                    if (!tc.CanConvertFrom(typeof(string)))
                        return false;
                    val = tc.ConvertFromInvariantString(sval);
                }
                catch
                {
                    return false;
                }
            }

            // set value
            try
            {
                prop.SetValue(o, val, null);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Reading and Writing custom field
        /// <summary>
        /// Loads the assembly by partial name. A null result becomes an exception carrying the
        /// formatted load-failure message.
        /// </summary>
        Assembly LoadCustomAssembly(string asm)
        {
            Assembly a = Assembly.LoadWithPartialName(asm);
            if (a == null)
                throw new Exception(string.Format(Strings.FailedToLoadCustomFieldAssembly, asm));

            return a;
        }
        /// <summary>
        /// Builds a field of a class found by reflection in the named assembly. The legacy field
        /// XML is read first, then the extra properties under the CustomField node.
        /// </summary>
        Field CreateCustomField(XmlNodeWrapperBase reader, XmlNodeWrapperBase customfield, string assemblyName, string className)
        {
            try
            {
                Assembly assembly = LoadCustomAssembly(assemblyName);
                // The type lookup ignores case and returns null instead of throwing, so the check
                // below catches missing, abstract and non-Field types alike.
                Type fieldType = assembly.GetType(className, false, true);
                if (fieldType == null || fieldType.IsAbstract || !typeof(Field).IsAssignableFrom(fieldType))
                    throw new Exception(string.Format(Strings.UnsupportedFieldType, className));
                // Activator.CreateInstance needs a public parameterless constructor on the custom
                // field class.
                Field fBase = (Field)Activator.CreateInstance(fieldType);
                fBase.ParentReport = this;
                fBase.ReadLegacyXml(reader);
                ReadProperties(fBase, customfield);
                return fBase;
            }
            catch (System.Exception ex)
            {
                // Every failure, including the ones thrown above, is rethrown as one exception
                // whose message names the class and assembly and includes the underlying message
                // text.
                throw new Exception(string.Format(Strings.FailedToCreateCustomField, className, assemblyName, ex.Message));
            }
        }
        #endregion

        #region Document reading/writing
        /// <summary>
        /// Fills the report from the root node of one legacy report definition. Groups are read
        /// before sections and fields, and the default group sections are added only after the
        /// fields.
        /// </summary>
        internal void ReadReport(XmlNodeWrapperBase reader)
        {
            reportName = Utils.ReadString(reader, "Name", null);

            XmlNodeWrapperBase n = reader.SelectSingleNode("ReportInfo");
            if (n != null)
                Info.ReadFromNode(n);
            n = reader.SelectSingleNode("DataSource");
            if (n != null)
                DataSources[0].LoadLegacy(n);
            n = reader.SelectSingleNode("Layout");
            if (n != null)
                PageLayout.LoadLegacy(n);

            IList<XmlNodeWrapperBase> nl = reader.SelectNodes("Fonts/Font");
            if (nl != null)
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    // Each Fonts/Font node becomes a new FontData with no embedding before its
                    // node data is loaded. Fonts are appended to the existing list.
                    FontData fd = new FontData(new FontHolder(null), FontEmbedType.None);
                    fd.LoadFromNode(nl[i]);
                    fonts.Add(fd);
                }
            }

            onOpenScript = Utils.ReadString(reader, "OnOpen", null);
            onCloseScript = Utils.ReadString(reader, "OnClose", null);
            onNoDataScript = Utils.ReadString(reader, "OnNoData", null);
            onPageScript = Utils.ReadString(reader, "OnPage", null);
            onErrorScript = Utils.ReadString(reader, "OnError", null);
            globalScripts = Utils.ReadString(reader, "GlobalScripts", null);
            // Missing elements fall back to the defaults given here. For example, a report with no
            // MaxPages or RecordsPerPage element gets 0 for both.
            maxPages = Utils.ReadInt(reader, "MaxPages", 0);
            doEvents = Utils.ReadBool(reader, "DoEvents", true);
            tag = Utils.ReadTag(reader, "Tag", null);
            growShrinkMode = Utils.ReadEnum<GrowShrinkModeEnum>(reader, "GrowShrinkMode", GrowShrinkModeEnum.C1Report);
            ignoreScriptErrors = Utils.ReadBool(reader, "IgnoreScriptErrors", true);
            exposeScriptObjects = Utils.ReadBool(reader, "ExposeScriptObjects", false);
            recordsPerPage = Utils.ReadInt(reader, "RecordsPerPage", 0);

            RightToLeftSetting = Utils.ReadNullableBool(reader, "RightToLeft", null);

            // Aggregates on report fields are enabled before the CompatibilityOptions node, if
            // present, is loaded into Behavior.
            BehaviorOptions.EnableAggregatesOnReportFields = true;
            n = reader.SelectSingleNode("CompatibilityOptions");
            if (n != null)
                Behavior.LoadLegacy(n);
            // A missing version attribute becomes an empty string, which is passed to CreateField
            // for each non-custom field.
            var version = reader.GetAttr("version") ?? string.Empty;

                // Computed once for the whole report: true if at least one field node has a
                // BackStyle child. It is used below to decide whether the other fields'
                // backgrounds are cleared.
                bool seekUnconditionalFormatting = reader.SelectSingleNode("Fields/Field/BackStyle") != null;

            nl = reader.SelectNodes("Groups/Group");
            if (nl != null)
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    Group g = new Group();
                    g.ParentReport = this;
                    g.LoadLegacy(nl[i]);
                    groups.Items.Add(g);
                }
            }

            // Each Section node names its section through an integer Type parsed with invariant
            // culture. A missing or unparsable Type falls back to the node's position. For
            // example, the third node with no Type gets st = 2.
            nl = reader.SelectNodes("Sections/Section");
            if (nl != null)
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    XmlNodeWrapperBase typeNode = nl[i].SelectSingleNode("Type");
                    int st;
                    if (typeNode != null)
                    {
                        if (!int.TryParse(typeNode.GetInnerText(), NumberStyles.Any, CultureInfo.InvariantCulture, out st))
                            st = i;
                    }
                    else
                        st = i;

                    Section section;
                    // A type outside the current collection range, negative included, creates a
                    // new section of that type and appends it. Otherwise the existing section at
                    // that index is reused and overwritten by the node.
                    if (st < 0 || st >= sections.Count)
                    {
                        section = new Section(this, (SectionTypeEnum)st, null, true);
                        sections.Items.Add(section);
                    }
                    else
                    {
                        section = sections[st];
                    }

                    section.LoadLegacy(nl[i]);
                }
            }

            nl = reader.SelectNodes("Fields/Field");
            if (nl != null)
            {
                for (int i = 0; i < nl.Count; i++)
                {
                    XmlNodeWrapperBase r = nl[i];
                    // read field
                    FieldBase fb;
                    XmlNodeWrapperBase customField = r.SelectSingleNode("CustomField");
                    // Only a CustomField node with both a non-empty asm and a non-empty class
                    // attribute takes the custom path. Otherwise the node is read as a plain
                    // field.
                    if (customField != null && !string.IsNullOrEmpty(customField.GetAttr("asm")) && !string.IsNullOrEmpty(customField.GetAttr("class")))
                    {
                        string asm = customField.GetAttr("asm").ToLower(CultureInfo.InvariantCulture);
                        string className = customField.GetAttr("class");

                        // Classes are matched by name suffix: Chart becomes the unsupported-type
                        // placeholder, QRCode a barcode field, and Gradient a text field. Anything
                        // else is loaded by reflection from the lower-cased assembly name.
                        if (className.EndsWith(".Chart"))
                            fb = CreateUnsupportedField(r, className);
                        else if (className.EndsWith(".QRCode"))
                            fb = CreateBarCodeField(r);
                        else if (className.EndsWith(".Gradient"))
                            fb = CreateTextField(r);
                        else
                            fb = CreateCustomField(r, customField, asm, className);
                    }
                    else
                        fb = CreateField(r, version);

                    // skip 'unconditional formatting' on pre-2011_J3 reports
                    if (seekUnconditionalFormatting)
                    {
                        C1SolidBrush backBrush = fb.Background as C1SolidBrush;
                        // When the flag is set, a field with a non-transparent solid background
                        // but no BackStyle node of its own has its background set to transparent.
                        if (backBrush != null && !C1Colors.IsTransparent(backBrush.Color) && r.SelectSingleNode("BackStyle") == null)
                            backBrush.SetColor(C1Colors.Transparent);
                    }

                    // Every field, whatever its kind, is appended to ReportStore in document
                    // order.
                    ReportStore.Items.Add(fb);
                }
            }

            // create the two extra ones for every nesting level of grouping
            sections.AddDefaultSections(groups.Count);

            // With more than one column, every section from GroupHeader1 upward gets the
            // column-layout flag. The flag is true only when columns run Down, and false for any
            // other layout.
            if (PageLayout.Columns > 1)
            {
                var groupLayout = PageLayout.ColumnLayout == ColumnLayoutEnum.Down;
                foreach (var s in sections)
                {
                    if (s.Type >= SectionTypeEnum.GroupHeader1)
                        s.SetFlag(Section.UseColumnLayoutFlag, groupLayout);
                }
            }

            foreach (var g in groups)
            {
                var h = g.SectionHeader;

                // A group whose header is hidden or has zero or negative height gets its outline
                // label cleared, so it adds no outline entry.
                if (!h.Visible || DoubleExtensions.IsLessOrEqual(h.Height, 0.0))
                    g.OutlineLabel.Value = null;
            }
        }

        /// <summary>
        /// Parses the stored XML for the named report and returns the first child of its root as
        /// the report node. The key must be present in reportXmlByName.
        /// </summary>
        private XmlNodeWrapperBase GetReportRoot(string strKey)
        {
            return LoadXmlFromString(reportXmlByName[strKey]).Root.GetFirstChild();
        }
        #endregion

        internal partial class FlexReportPropsTable<T> : C1PropsTable<T> where T : C1FlexReport
        {
            /// <summary>
            /// Element names for the report's serialized properties, each equal to its own
            /// identifier.
            /// </summary>
            private const string Name = "Name";
            private const string MaxPages = "MaxPages";
            private const string IgnoreScriptErrors = "IgnoreScriptErrors";
            private const string ExposeScriptObjects = "ExposeScriptObjects";
            private const string OnOpen = "OnOpen";
            private const string OnClose = "OnClose";
            private const string OnNoData = "OnNoData";
            private const string OnPage = "OnPage";
            private const string OnError = "OnError";
            private const string GlobalScripts = "GlobalScripts";
            private const string Tag = "Tag";
            private const string LabelOffset = "LabelOffset";
            private const string GrowShrinkMode = "GrowShrinkMode";
            private const string RecordsPerPage = "RecordsPerPage";
            private const string ReportInfo = "ReportInfo";
            private const string BehaviorOptions = "BehaviorOptions";
            private const string Layout = "Layout";
            private const string Font = "Font";
            private const string Fonts = "Fonts";
            private const string Groups = "Groups";
            private const string Sections = "Sections";
            private const string DataSources = "DataSources";
            private const string ReportParameters = "ReportParameters";
            private const string Fields = "Fields";
            private const string Culture = "Culture";
            private const string Watermark = "Watermark";
            private const string Overlay = "Overlay";
            private const string DataSourceName = "DataSourceName";
            private const string RightToLeft = "RightToLeft";
        }
    }
}
