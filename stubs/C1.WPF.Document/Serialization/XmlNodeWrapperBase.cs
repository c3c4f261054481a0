// Stand-in for the document engine's XML node wrappers (C1.WPF.Document.Serialization): a read-only view of an
// XML element that the report loaders walk with slash-separated child paths ("Fields/Field").
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// A read-only XML element.
    /// </summary>
    public abstract class XmlNodeWrapperBase
    {
        /// <summary>Gets the element's name.</summary>
        public abstract string Name { get; }

        /// <summary>Gets the value of an attribute, or null when the element has none of that name.</summary>
        public abstract string GetAttr(string name);

        /// <summary>Gets the element's text.</summary>
        public abstract string GetInnerText();

        /// <summary>Gets the child elements.</summary>
        public abstract IList<XmlNodeWrapperBase> GetChildren();

        /// <summary>Gets the parent element, or null.</summary>
        public abstract XmlNodeWrapperBase GetParent();

        /// <summary>Gets the document the element belongs to.</summary>
        public abstract XmlDocumentWrapperBase GetOwnerDocument();

        /// <summary>Gets the first child element, or null.</summary>
        public XmlNodeWrapperBase GetFirstChild()
        {
            IList<XmlNodeWrapperBase> children = GetChildren();
            return children.Count > 0 ? children[0] : null;
        }

        /// <summary>
        /// Gets the elements reached by a slash-separated path of child names, in document order.
        /// </summary>
        public IList<XmlNodeWrapperBase> SelectNodes(string path)
        {
            List<XmlNodeWrapperBase> current = new List<XmlNodeWrapperBase> { this };
            foreach (string step in path.Split('/'))
            {
                List<XmlNodeWrapperBase> next = new List<XmlNodeWrapperBase>();
                foreach (XmlNodeWrapperBase node in current)
                {
                    next.AddRange(node.GetChildren().Where(c => c.Name == step));
                }
                current = next;
            }
            return current;
        }

        /// <summary>
        /// Gets the first element reached by a slash-separated path of child names, or null.
        /// </summary>
        public XmlNodeWrapperBase SelectSingleNode(string path)
        {
            return SelectNodes(path).FirstOrDefault();
        }
    }

    /// <summary>
    /// A loaded XML document; <see cref="Root"/> is its document element.
    /// </summary>
    public abstract class XmlDocumentWrapperBase : XmlNodeWrapperBase
    {
        /// <summary>Gets the document element.</summary>
        public abstract XmlNodeWrapperBase Root { get; }

        public override string Name { get { return Root.Name; } }
        public override string GetAttr(string name) { return Root.GetAttr(name); }
        public override string GetInnerText() { return Root.GetInnerText(); }
        public override IList<XmlNodeWrapperBase> GetChildren() { return new List<XmlNodeWrapperBase> { Root }; }
        public override XmlNodeWrapperBase GetParent() { return null; }
        public override XmlDocumentWrapperBase GetOwnerDocument() { return this; }
    }

    /// <summary>
    /// An element of an <see cref="XDocument"/>.
    /// </summary>
    public class XElementWrapper : XmlNodeWrapperBase
    {
        private readonly XElement _element;

        public XElementWrapper(XElement element)
        {
            _element = element;
        }

        public override string Name { get { return _element.Name.LocalName; } }

        public override string GetAttr(string name)
        {
            XAttribute a = _element.Attribute(name);
            return a == null ? null : a.Value;
        }

        public override string GetInnerText() { return _element.Value; }

        public override IList<XmlNodeWrapperBase> GetChildren()
        {
            return _element.Elements().Select(e => (XmlNodeWrapperBase)new XElementWrapper(e)).ToList();
        }

        public override XmlNodeWrapperBase GetParent()
        {
            return _element.Parent == null ? null : new XElementWrapper(_element.Parent);
        }

        public override XmlDocumentWrapperBase GetOwnerDocument()
        {
            return _element.Document == null ? null : XDocumentWrapper.FromXDocument(_element.Document);
        }

        /// <summary>Gets the wrapped element.</summary>
        public XElement Element { get { return _element; } }
    }

    /// <summary>
    /// Wraps an <see cref="XDocument"/>.
    /// </summary>
    public class XDocumentWrapper : XmlDocumentWrapperBase
    {
        private readonly XDocument _doc;

        protected XDocumentWrapper(XDocument doc)
        {
            _doc = doc;
        }

        /// <summary>Wraps a loaded document.</summary>
        public static XDocumentWrapper FromXDocument(XDocument doc)
        {
            return new XDocumentWrapper(doc);
        }

        public override XmlNodeWrapperBase Root
        {
            get { return _doc.Root == null ? null : new XElementWrapper(_doc.Root); }
        }
    }

    /// <summary>
    /// Loads an XML document from a stream, a string or a file.
    /// </summary>
    public class XmlDocumentWrapper : XDocumentWrapper
    {
        private XmlDocumentWrapper(XDocument doc) : base(doc)
        {
        }

        public static XmlDocumentWrapper FromStream(Stream stream) { return new XmlDocumentWrapper(XDocument.Load(stream)); }
        public static XmlDocumentWrapper FromString(string xml) { return new XmlDocumentWrapper(XDocument.Parse(xml)); }
        public static XmlDocumentWrapper FromFile(string fileName) { return new XmlDocumentWrapper(XDocument.Load(fileName)); }
    }
}
