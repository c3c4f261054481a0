/*
 * Loads report data into DataSet objects from XML streams after passing the XML through a filter.
 * PrepareXml copies the input node by node into a new UTF-8 memory stream. It drops every element
 * that declares xmlns="xhtml", together with its content. It returns null on node kinds it does
 * not copy and on any exception. ReadXmlDataSet and ReadXmlSchema each start from an empty DataSet
 * made by CreateDataSet and load from the filtered copy when there is one; otherwise they reread
 * the caller's stream through a reader that ignores DTDs and has no resolver.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// **For internal use only!** Provides some utility functions.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class DbUtils
    {
        /// <summary>
        /// **For internal use only!** Prepares XML input stream.
        /// </summary>
        /// <param name="ss">Input stream</param>
        /// <returns>Returns result stream.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static Stream PrepareXml(Stream ss)
        {
            try
            {
                var rs = new XmlReaderSettings();
                // CloseInput is false, so disposing the reader at the end of the using block
                // leaves ss open for the caller and for the fallback read in ReadXmlDataSet and
                // ReadXmlSchema.
                rs.CloseInput = false;
                using (XmlReader xmlReaderToFilter = XmlReader.Create(ss, rs))
                {
                    // This is set only after the copy has been flushed and rewound. While it is
                    // false, the finally block disposes the memory stream, so every null return
                    // and every exception discards the partial copy.
                    var complete = false;

                    Stream filteredStream = new MemoryStream();
                    XmlTextWriter xmlWriter = null;

                    try
                    {
                        while(xmlReaderToFilter.Read())
                        {
                            // The writer is created on the first node. If the input yields no
                            // node, either Read throws or the writer stays null and Flush below
                            // throws; both reach the outer catch and produce null.
                            if (xmlWriter == null)
                            {
                                xmlWriter = new XmlTextWriter(filteredStream, Encoding.UTF8);
                            }

                            switch (xmlReaderToFilter.NodeType)
                            {
                                case XmlNodeType.CDATA:
                                    xmlWriter.WriteCData(xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.Comment:
                                    xmlWriter.WriteComment(xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.EntityReference:
                                case XmlNodeType.Entity:
                                case XmlNodeType.Document:
                                case XmlNodeType.DocumentType:
                                case XmlNodeType.DocumentFragment:
                                case XmlNodeType.Notation:
                                case XmlNodeType.EndEntity:
                                    // These node kinds are not reproduced by the filter, so it
                                    // abandons the copy. The null result makes callers read the
                                    // original stream instead.
                                    return null;
                                case XmlNodeType.None:
                                    return null;
                                case XmlNodeType.Element:
                                    // The name, namespace and emptiness are captured before
                                    // walking the attributes, because moving to an attribute
                                    // changes what these reader properties report.
                                    string prefix = xmlReaderToFilter.Prefix;
                                    string localName = xmlReaderToFilter.LocalName;
                                    string ns = xmlReaderToFilter.NamespaceURI;

                                    bool isEmpty = xmlReaderToFilter.IsEmptyElement;

                                    bool isHTMLTag = false;
                                    while (xmlReaderToFilter.MoveToNextAttribute())
                                    {
                                        // This matches only an attribute named exactly xmlns, not
                                        // a prefixed xmlns:x declaration, whose value is xhtml;
                                        // both are compared case-insensitively. For example, <Body
                                        // XMLNS="XHTML"> is dropped along with all its children.
                                        if (string.Compare(xmlReaderToFilter.Name, "xmlns", StringComparison.OrdinalIgnoreCase) == 0 &&
                                            string.Compare(xmlReaderToFilter.Value, "xhtml", StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            isHTMLTag = true;
                                            break;
                                        }
                                    }

                                    if (isHTMLTag)
                                    {
                                        // Skips the whole element and its content, stopping on its end tag
                                        // so the next Read reaches the following sibling.
                                        xmlReaderToFilter.MoveToElement();
                                        if (!isEmpty)
                                        {
                                            int depth = xmlReaderToFilter.Depth;
                                            while (xmlReaderToFilter.Read() && xmlReaderToFilter.Depth > depth)
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The attribute scan left the reader on the last attribute
                                        // it visited. Moving back to the first one lets
                                        // WriteAttributes copy the whole set, including defaulted
                                        // attributes since defattr is true. With no attributes,
                                        // the reader stays on the element and nothing is written.
                                        xmlReaderToFilter.MoveToFirstAttribute();

                                        xmlWriter.WriteStartElement(prefix, localName, ns);
                                        xmlWriter.WriteAttributes(xmlReaderToFilter, true);

                                        // An empty element such as <a/> produces no EndElement
                                        // node, so it is closed here; non-empty elements are
                                        // closed by the EndElement case.
                                        if (isEmpty)
                                        {
                                            xmlWriter.WriteEndElement();
                                        }
                                    }
                                    break;
                                case XmlNodeType.EndElement:
                                    xmlWriter.WriteEndElement();
                                    break;
                                case XmlNodeType.ProcessingInstruction:
                                    xmlWriter.WriteProcessingInstruction(xmlReaderToFilter.Name, xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.Text:
                                    xmlWriter.WriteString(xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.Whitespace:
                                    xmlWriter.WriteWhitespace(xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.SignificantWhitespace:
                                    xmlWriter.WriteWhitespace(xmlReaderToFilter.Value);
                                    break;
                                case XmlNodeType.XmlDeclaration:
                                    // The declaration is rebuilt from its name and value. For
                                    // example, Name "xml" and Value version="1.0" give <?xml
                                    // version="1.0"?>.
                                    xmlWriter.WriteRaw(
                                        string.Format("<?{0} {1}?>", xmlReaderToFilter.Name, xmlReaderToFilter.Value));
                                    break;
                                default:
                                    return null;
                            }
                        }

                        xmlWriter.Flush();

                        complete = true;

                        // Rewinds so the DataSet reads the copy from its first byte.
                        filteredStream.Seek(0, SeekOrigin.Begin);
                        return filteredStream;
                    }
                    finally
                    {
                        if (!complete)
                        {
                            filteredStream.Dispose();
                        }
                    }
                }
            }
            catch
            {
                // Any exception while filtering rewinds the input to position 0, so the fallback
                // reader starts at the beginning.
                ss.Seek(0, SeekOrigin.Begin);
                return null;
            }
        }

        /// <summary>
        /// Creates an XML reader that does not resolve external entities.
        /// </summary>
        /// <param name="stream">Input stream.</param>
        /// <returns>Returns the XML reader.</returns>
        private static XmlReader CreateSafeReader(Stream stream)
        {
            // DTDs are skipped and no resolver is set, so external entities are not fetched.
            // CloseInput is false, so the stream is left to the caller.
            var settings = new XmlReaderSettings();
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;
            settings.CloseInput = false;
            return XmlReader.Create(stream, settings);
        }

        /// <summary>
        /// **For internal use only!** Creates <see cref="DataSet"/>.
        /// </summary>
        /// <returns>Returns new <see cref="DataSet"/> object.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DataSet CreateDataSet()
        {
            DataSet ds = new DataSet();
            ds.Locale = CultureInfo.InvariantCulture;
            ds.Locale = CultureInfo.CurrentCulture;
            // Loaded rows are not checked against keys or unique constraints, so duplicate or
            // dangling values do not stop a load.
            ds.EnforceConstraints = false;
            return ds;
        }

        /// <summary>
        /// **For internal use only!** Reads XML data set.
        /// </summary>
        /// <param name="inputStream">Input stream.</param>
        /// <returns>Returns <see cref="DataSet"/> loaded from input stream.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DataSet ReadXmlDataSet(Stream inputStream)
        {
            DataSet ds = CreateDataSet();
            Stream preFilteredStream = PrepareXml(inputStream);
            // Null means the filter gave up, so the original stream is read directly.
            if (preFilteredStream == null)
            {
                using (XmlReader reader = CreateSafeReader(inputStream))
                {
                    ds.ReadXml(reader);
                }
            }
            else
            {
                // The filtered copy belongs to this method and is disposed after loading;
                // inputStream is not disposed here.
                using (preFilteredStream)
                {
                    ds.ReadXml(preFilteredStream);
                }
            }
            return ds;
        }

        /// <summary>
        /// **For internal use only!** Reads XML schema.
        /// </summary>
        /// <param name="inputStream">The input stream.</param>
        /// <returns>Returns loaded <see cref="DataSet"/>.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public static DataSet ReadXmlSchema(Stream inputStream)
        {
            DataSet ds = CreateDataSet();
            // Follows the same fallback rule as ReadXmlDataSet, but loads only the schema, so the
            // returned DataSet has tables and columns and no rows.
            Stream preFilteredStream = PrepareXml(inputStream);
            if (preFilteredStream == null)
            {
                using (XmlReader reader = CreateSafeReader(inputStream))
                {
                    ds.ReadXmlSchema(reader);
                }
            }
            else
            {
                using (preFilteredStream)
                {
                    ds.ReadXmlSchema(preFilteredStream);
                }
            }
            return ds;
        }
    }
}
