using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    public partial class C1FlexReport
    {
        private const string ReportsElement = "Reports";
        private const string ReportElement = "Report";
        private const string NameElement = "Name";
        private FontHolder reportFont;

        #region ** the generated document

        /// <summary>
        /// Gets the document the report generates.
        /// </summary>
        internal C1Document Document
        {
            get { return OutputDocument.Document; }
        }

        /// <summary>Gets the pages generated.</summary>
        public override IList<C1Page> Pages
        {
            get { return OutputDocument.Pages; }
        }

        /// <summary>Gets or sets the number of the page being generated, as scripts see it.</summary>
        internal int Page
        {
            get { return PageCounter; }
            set { PageCounter = value; }
        }

        /// <summary>Gets the font the report's fields follow until they set their own.</summary>
        public FontHolder Font
        {
            get { return reportFont; }
        }

        /// <summary>Gets the graphics the report measures with.</summary>
        internal GraphicsHolder Graphics
        {
            get { return graphics; }
        }

        /// <summary>Gets the context that measures the report's text.</summary>
        internal IC1TextMeasurementContext TextMeasurement
        {
            get { return TextMeasurer; }
        }

        /// <summary>Gets the group pages context of the section being laid out.</summary>
        internal EvaluationContext CurrentSectionContext
        {
            get { return EvaluationContext; }
        }

        /// <summary>Queues an action to complete when all pages are known.</summary>
        internal void QueueAction(GroupEntry entry)
        {
            PendingGroups.Add(entry);
        }

        /// <summary>
        /// Notes the characters a text shows in a font, so the embedded font keeps the glyphs the text needs.
        /// </summary>
        internal void InitializeKinsoku(FontHolder font, string text)
        {
            if (font == null || string.IsNullOrEmpty(text))
            {
                return;
            }
            FontData data = fonts.FindFont(font.EffectiveFont);
            if (data != null)
            {
                data.MarkUnicodeBlocks(text);
            }
        }

        /// <summary>
        /// Creates the element shown in place of a field that failed to render: the message and the error.
        /// </summary>
        internal FieldElement CreateErrorBlock(FieldBase field, string message, Exception ex)
        {
            ValueSection block = new ValueSection(field);
            block.ValueRender = new RenderValue();
            string text = message + ex.Message;
            block.ValueRender.SetValue(text, text, null);
            block.ValueFragment = new RenderValueFragment(block.ValueRender);
            return block;
        }

        /// <summary>Puts the fields in drawing order: by z-order, keeping the order of equal ones.</summary>
        private void SortFields()
        {
            List<FieldBase> items = ReportStore.Items;
            // OrderBy is a stable sort.
            List<FieldBase> sorted = items.OrderBy(f => f.ZOrder).ToList();
            items.Clear();
            items.AddRange(sorted);
        }

        /// <summary>
        /// Checks the parameter values: a missing value is an error unless the parameter may be null, an empty
        /// text unless it may be blank.
        /// </summary>
        private void InternalValidateParameters(List<ParameterValidationError> errors, IExecutionContext context)
        {
            foreach (Parameter p in ParameterList)
            {
                if (p.Value == null && !p.Nullable)
                {
                    errors.Add(new ParameterValidationError(p, Strings.InvalidReportParameters));
                }
                else if (p.Value is string && ((string)p.Value).Length == 0 && !p.AllowBlank)
                {
                    errors.Add(new ParameterValidationError(p, Strings.InvalidReportParameters));
                }
            }
        }

        #endregion

        #region ** generating

        /// <summary>
        /// Generates the report's pages, then tells listeners their count and that generation is complete.
        /// </summary>
        public void Generate()
        {
            GenerateReport(null, null, null);
            PageCount = Pages.Count;
            FirePageCountChanged();
            OnGenerateCompleted(null, false);
        }

        /// <summary>
        /// Generates the report's pages; as a sub-report, <paramref name="filter"/> restricts its records to
        /// those of the master record.
        /// </summary>
        internal void GenerateReport(IExecutionContext context, string filter, object state)
        {
            DataSource ds = DataSources.FindByName(dataSourceName);
            string saved = ds == null ? null : ds.Filter;
            if (ds != null && !string.IsNullOrEmpty(filter))
            {
                ds.Filter = string.IsNullOrEmpty(saved) ? filter : "(" + saved + ") AND (" + filter + ")";
            }
            try
            {
                BusyState = C1DocumentSourceBusyState.Rendering;
                RenderReportPages(context ?? new NoProgressContext());
            }
            finally
            {
                BusyState = C1DocumentSourceBusyState.Idle;
                if (ds != null)
                {
                    ds.Filter = saved;
                }
            }
        }

        /// <summary>
        /// Gets whether the report has records, with <paramref name="filter"/> applied as in
        /// <see cref="GenerateReport"/>.
        /// </summary>
        internal bool CheckHasData(string filter, object state)
        {
            DataSource ds = DataSources.FindByName(dataSourceName);
            if (ds == null)
            {
                return false;
            }
            string saved = ds.Filter;
            if (!string.IsNullOrEmpty(filter))
            {
                ds.Filter = string.IsNullOrEmpty(saved) ? filter : "(" + saved + ") AND (" + filter + ")";
            }
            try
            {
                ds.Open(null);
                return !ds.DataHandler.Empty;
            }
            finally
            {
                ds.Close();
                ds.Filter = saved;
            }
        }

        /// <summary>A context that reports progress to no one and is never cancelled.</summary>
        private class NoProgressContext : IExecutionContext
        {
            public void LongOperationThrowIfCancelled(double progress)
            {
            }
        }

        #endregion

        #region ** report definition files

        /// <summary>
        /// Gets the names of the reports a report definition document holds.
        /// </summary>
        internal static string[] GetReportList(XmlDocumentWrapperBase doc)
        {
            List<string> names = new List<string>();
            XmlNodeWrapperBase root = doc.Root;
            if (root != null)
            {
                foreach (XmlNodeWrapperBase report in root.SelectNodes(ReportElement))
                {
                    string name = Legacy.Utils.ReadString(report, NameElement, null);
                    if (!string.IsNullOrEmpty(name))
                    {
                        names.Add(name);
                    }
                }
            }
            return names.ToArray();
        }

        /// <summary>
        /// Loads a report from a report definition document.
        /// </summary>
        public void Load(XDocument doc, string reportName)
        {
            bool isEmpty;
            LoadReportDefinitions(XDocumentWrapper.FromXDocument(doc), reportName, out isEmpty);
            if (isEmpty)
            {
                throw new Exception(Strings.NoReportDefinitions);
            }
        }

        /// <summary>
        /// Loads a report from a report definition file.
        /// </summary>
        public void Load(string fileName, string reportName)
        {
            bool isEmpty;
            basePath = Path.GetDirectoryName(Path.GetFullPath(fileName));
            LoadReportDefinitions(LoadXmlFromFile(fileName), reportName, out isEmpty);
            if (isEmpty)
            {
                throw new Exception(Strings.NoReportDefinitions);
            }
        }

        /// <summary>
        /// Loads a report from a report definition stream.
        /// </summary>
        public void Load(Stream stream, string reportName)
        {
            bool isEmpty;
            LoadReportDefinitions(LoadXmlFromStream(stream), reportName, out isEmpty);
            if (isEmpty)
            {
                throw new Exception(Strings.NoReportDefinitions);
            }
        }

        /// <summary>
        /// Reads the report named <paramref name="reportName"/> from a report definition document: a report
        /// written by this engine (it has a FormatVersion) or a legacy report definition.
        /// <paramref name="isEmpty"/> tells whether the document holds no report at all.
        /// </summary>
        internal void LoadReportDefinitions(XmlDocumentWrapperBase doc, string reportName, out bool isEmpty)
        {
            XmlNodeWrapperBase root = doc.Root;
            IList<XmlNodeWrapperBase> reports = root == null ? new List<XmlNodeWrapperBase>() : root.SelectNodes(ReportElement);
            isEmpty = reports.Count == 0;
            if (isEmpty)
            {
                return;
            }
            XmlNodeWrapperBase node = null;
            foreach (XmlNodeWrapperBase report in reports)
            {
                if (string.Equals(Legacy.Utils.ReadString(report, NameElement, null), reportName, StringComparison.OrdinalIgnoreCase))
                {
                    node = report;
                    break;
                }
            }
            if (node == null)
            {
                throw new Exception(string.Format(Strings.ReportNotFound, reportName));
            }
            if (node.SelectSingleNode(FormatVersionKey) != null || root.GetAttr(FormatVersionKey) != null)
            {
                DeserializeReport(node, basePath, CurrentFormatVersion, reports, null);
            }
            else
            {
                ReadReport(node);
            }
        }

        /// <summary>
        /// Reads a report written by this engine from its element; <paramref name="nodes"/> are the report
        /// elements of the same document, where the sub-reports named by their name are found.
        /// </summary>
        internal void DeserializeReport(XmlNodeWrapperBase node, string basePath, C1FormatVersion version, IList<XmlNodeWrapperBase> nodes, object state)
        {
            FontSerializer serializer = new FontSerializer();
            serializer.BasePath = basePath;
            serializer.FormatVersion = version;
            if (nodes != null)
            {
                List<XmlNodeWrapperBase> names = new List<XmlNodeWrapperBase>();
                foreach (XmlNodeWrapperBase n in nodes)
                {
                    XmlNodeWrapperBase name = n.SelectSingleNode(NameElement);
                    if (name != null)
                    {
                        names.Add(name);
                    }
                }
                serializer.XmlNodes = names;
            }
            serializer.Deserialize(node, this);
        }

        /// <summary>
        /// Writes the report to a stream as a report definition document holding this report.
        /// </summary>
        public void Save(Stream stream, bool includeMetadata, bool writeFullReport, bool closeStream, FontEmbedType embedFonts)
        {
            FontSerializer serializer = new FontSerializer();
            serializer.IncludeMetadata = includeMetadata;
            serializer.WriteFullReport = writeFullReport;
            serializer.FontEmbedType = embedFonts;
            serializer.BasePath = basePath;
            using (XmlWriter xml = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true, CloseOutput = closeStream }))
            {
                xml.WriteStartElement(ReportsElement);
                xml.WriteAttributeString(FormatVersionKey, FormatVersionNumber);
                serializer.Serialize(xml, ReportElement, this);
                xml.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes the report to a report definition file.
        /// </summary>
        public void Save(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
            {
                Save(stream, true, true, false, FontEmbedType.None);
            }
        }

        #endregion

        internal partial class FlexReportPropsTable<T>
        {
            private static void WriteSections(C1WriterBase writer, T report)
            {
                writer.WriteCollection(Sections, report.sections, false, false, false, true);
            }

            private static void ReadSections(C1ReaderBase reader, T report)
            {
                reader.ReadCollection(report.sections);
            }

            private static void WriteFields(C1WriterBase writer, T report)
            {
                writer.WriteCollection(Fields, report.ReportStore, false, false, false, true);
            }

            private static void ReadFields(C1ReaderBase reader, T report)
            {
                reader.ReadCollection(report.ReportStore);
            }
        }
    }
}
