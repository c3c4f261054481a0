using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using C1.LiveLinq.LiveViews.Xml;

namespace C1.LiveLinq.LiveViews.Xml
{
  /// <summary>
  /// Extension methods on <see cref="XObject"/> and related objects.
  /// </summary>
  [HintConverter(typeof(XmlHintConverter))]
  public static class XmlExtensions
  {
    /// <summary>
    /// All axis views share this path: the parent view supplies the unary view arguments and the
    /// axis decides which children of each parent are exposed; callers get the wrapper, not the
    /// NodeView itself.
    /// </summary>
    private static View<TChild> CreateUnary<TParent, TChild>(View<TParent> view, XAxis<TParent, TChild> axis)
      where TParent : XContainer
      where TChild : XObject
    {
      return new NodeView<TParent, TChild>(view.MakeUnaryViewArgs(), axis).Wrapper;
    }

    /// <summary>
    /// Returns a live view exposing the root element as a collection of <see cref="XElement"/>.
    /// </summary>
    /// <param name="documentView">The parent view.</param>
    public static View<XElement> Root(this View<XDocument> documentView)
    {
      // The root axis yields at most the single root element of each document, so the resulting
      // view holds zero or one item per document.
      return CreateUnary<XDocument, XElement>(documentView, new RootElementAxis());
    }

    /// <summary>
    /// Returns a live view exposing the child elements as a collection of <see cref="XElement"/>.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XElement> Elements<T>(this View<T> view) where T : XContainer
    {
      return CreateUnary<T, XElement>(view, new ChildElementAxis<T>());
    }

    /// <summary>
    /// Returns a live collection of child elements filtered by a name.
    /// </summary>
    /// <param name="view">The parent view.</param>
    /// <param name="name">The name of the child elements to include.</param>
    public static View<XElement> Elements<T>(this View<T> view, XName name) where T : XContainer
    {
      return CreateUnary<T, XElement>(view, new ChildElementAxis<T>(name));
    }

    /// <summary>
    /// Returns a live view exposing the attributes as a collection of <see cref="XAttribute"/>.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XAttribute> Attributes(this View<XElement> view)
    {
      return CreateUnary<XElement, XAttribute>(view, new AttributeAxis());
    }

    /// <summary>
    /// Returns a live collection of attributes filtered by a name.
    /// </summary>
    /// <param name="view">The parent view.</param>
    /// <param name="name">The name of the attributes to include. To return all attributes of an element regardless
    /// of name, use <see cref="Attributes(View{XElement})"/>.</param>
    public static View<XAttribute> Attributes(this View<XElement> view, XName name)
    {
      return CreateUnary<XElement, XAttribute>(view, new AttributeAxis(name));
    }

    /// <summary>
    /// Returns a live collection of the child nodes.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XNode> Nodes<T>(this View<T> view) where T : XContainer
    {
      return CreateUnary<T, XNode>(view, new ChildNodeAxis<T>());
    }

    /// <summary>
    /// Returns a live collection of the descendant elements.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XElement> Descendants<T>(this View<T> view) where T : XContainer
    {
      // The false flag excludes the parent itself; only nodes strictly below it are included.
      return CreateUnary<T, XElement>(view, new DescendantAxis<T, XElement>(false));
    }

    /// <summary>
    /// Returns a live collection of the descendant elements filtered by a name.
    /// </summary>
    /// <param name="view">The parent view.</param>
    /// <param name="name">The name of the elements to include.</param>
    public static View<XElement> Descendants<T>(this View<T> view, XName name) where T : XContainer
    {
      return CreateUnary<T, XElement>(view, new DescendantAxis<T, XElement>(name, false));
    }

    /// <summary>
    /// Returns a live collection of elements that contain this element, and all descendant elements of this element.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XElement> DescendantsAndSelf(this View<XElement> view)
    {
      // The true flag includes the starting element itself before its descendants, which is why
      // this overload is limited to XElement views.
      return CreateUnary<XElement, XElement>(view, new DescendantAxis<XElement, XElement>(true));
    }

    /// <summary>
    /// Returns a live collection of elements that contain this element, and all descendant elements of this element.
    /// </summary>
    /// <param name="view">The parent view.</param>
    /// <param name="name">The name of the elements to include.</param>
    public static View<XElement> DescendantsAndSelf(this View<XElement> view, XName name)
    {
      return CreateUnary<XElement, XElement>(view, new DescendantAxis<XElement, XElement>(name, true));
    }

    /// <summary>
    /// Returns a live collection of objects containing all the descendant nodes of this object.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XNode> DescendantNodes<T>(this View<T> view) where T : XContainer
    {
      return CreateUnary<T, XNode>(view, new DescendantAxis<T, XNode>(false));
    }

    /// <summary>
    /// Returns a live collection of objects containing this object and all its descendant nodes.
    /// </summary>
    /// <param name="view">The parent view.</param>
    public static View<XNode> DescendantNodesAndSelf(this View<XElement> view)
    {
      return CreateUnary<XElement, XNode>(view, new DescendantAxis<XElement, XNode>(true));
    }

    /// <summary>
    /// Returns a live view exposing the document.
    /// </summary>
    /// <param name="document">The document to create a view on.</param>
    public static View<XDocument> AsLive(this XDocument document)
    {
      // The template builds a fresh empty document; it is passed to the view as a factory rather
      // than used to populate the given document.
      return document.CreateView(() => new XDocument());
    }
    
    /// <summary>
    /// Returns a live view exposing the element.
    /// </summary>
    /// <param name="element">The element to create a view on.</param>
    public static View<XElement> AsLive(this XElement element)
    {
      // The template element name is a fixed placeholder used only when the view needs a new
      // instance; it does not affect the wrapped element.
      return element.CreateView(() => new XElement("element"));
    }
    
    /// <summary>
    /// The view is cached on the node's annotation, so calling AsLive twice on the same node
    /// returns the same view object rather than a second, independently maintained one.
    /// </summary>
    private static View<T> CreateView<T>(this T node, Func<T> template) where T : XContainer
    {
      Argument.NotNull(node, "node");
      // Reuses or attaches the per-node state annotation; the view is created lazily on first
      // request.
      var wrapper = node.GetLiveAnnotation();
      if (wrapper.View == null)
      {
        wrapper.View = CreateNodeView(node, false, template);
      }

      // The cast holds because the cached view was created from this same node with the same T.
      return (View<T>) wrapper.View;
    }
    
    /// <summary>
    /// Guarantees exactly one NodeViewState per node: it is created and attached only when none is
    /// present, so later lookups, BeginUpdate and EndUpdate all share the same instance.
    /// </summary>
    internal static NodeViewState GetLiveAnnotation(this XObject node)
    {
      var wrapper = node.Annotation<NodeViewState>();
      if (wrapper == null)
      {
        wrapper = new NodeViewState(node);
        node.AddAnnotation(wrapper);
      }
      
      return wrapper;
    }

    internal static View<T> CreateNodeView<T>(this T node, bool workTreeObserver, Func<T> template) where T : XContainer
    {
      return new SingleItemView<T>(node, template, workTreeObserver).Wrapper;
    }
    
    /// <summary>
    /// Hint to the view maintenance support that the specified attribute should be indexed.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="name">The attribute name.</param>
    /// <returns>A hint object, that should be assigned to a local variable that is declared with <c>using</c>.</returns>
    public static XHint IndexedAttribute(this XElement element, XName name)
    {
      // These hint methods only mark intent inside query expressions for the view maintenance
      // support; calling them directly always throws.
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified element should be indexed.
    /// </summary>
    /// <param name="container">The parent container</param>
    /// <param name="name">The element name.</param>
    public static XHint IndexedElement(this XContainer container, XName name)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified element should be indexed.
    /// </summary>
    /// <param name="element">The element to index.</param>
    public static XHint IndexedElement(this XElement element)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified attribute should be indexed.
    /// </summary>
    /// <param name="attribute">The attribute to index.</param>
    public static XHint IndexedAttribute(this XAttribute attribute)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified attribute should be indexed.
    /// </summary>
    /// <param name="attribute">The attribute to index.</param>
    /// <param name="action">Specifies the indexing hint action to apply on the specified attribute and/or its ancestors.</param>
    public static XHint IndexedAttribute(this XAttribute attribute, IndexingHintAction action)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified attribute should be indexed.
    /// </summary>
    /// <param name="element">The element.</param>
    /// <param name="name">The attribute name.</param>
    /// <param name="action">Specifies the indexing hint action to apply on the specified element's attribute and/or its ancestors.</param>
    public static XHint IndexedAttribute(this XElement element, XName name, IndexingHintAction action)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified element should be indexed.
    /// </summary>
    /// <param name="element">The element to index.</param>
    /// <param name="action">Specifies the indexing hint action to apply on the specified element and/or its ancestors.</param>
    public static XHint IndexedElement(this XElement element, IndexingHintAction action)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Hint to the view maintenance support that the specified element should be indexed.
    /// </summary>
    /// <param name="container">The parent container</param>
    /// <param name="name">The element name.</param>
    /// <param name="action">Specifies the indexing hint action to apply on the specified element and/or its ancestors.</param>
    public static XHint IndexedElement(this XContainer container, XName name, IndexingHintAction action)
    {
      throw Hints.NotSupportedInLinqMode(MethodBase.GetCurrentMethod());
    }

    /// <summary>
    /// Removes the node or attribute from its parent.
    /// </summary>
    /// <param name="xobject">The node or attribute to remove from its parent.</param>
    internal static void RemoveNode(this XObject xobject)
    {
      // Any XObject that is not an XNode is treated as an attribute; passing another XObject kind
      // would fail the cast.
      if (xobject is XNode)
        ((XNode)xobject).Remove();
      else
        ((XAttribute)xobject).Remove();
    }

    /// <summary>
    /// Falls back to the owning document for top-level nodes with no parent element; a document
    /// itself has no container, so null is returned.
    /// </summary>
    internal static XContainer GetParentContainer(this XObject xobject)
    {
      // XObject.Parent is only an element, so nodes directly under a document report null here.
      if (xobject.Parent != null)
        return xobject.Parent;

      if (xobject.NodeType != XmlNodeType.Document)
        return xobject.Document;

      return null;
    }

    /// <summary>
    /// Only document and element ancestors are recognised; for any other node type of other the
    /// answer is always false.
    /// </summary>
    internal static bool IsAncestorOf(this XObject xobject, XObject other)
    {
      switch (other.NodeType)
      {
        case XmlNodeType.Document:
          return xobject.Document == other;
        case XmlNodeType.Element:
          // Walks up from the parent, so an object is never reported as its own ancestor.
          for (var p = xobject.Parent; p != null; p = p.Parent)
            if (other == p) return true;
          break;
      }

      return false;
    }

    /// <summary>
    /// Returns null for node kinds without a name, such as text, comments and documents.
    /// </summary>
    internal static XName GetNodeName(this XObject xobject)
    {
      switch (xobject.NodeType)
      {
        case XmlNodeType.Attribute:
          return ((XAttribute) xobject).Name;
        case XmlNodeType.Element:
          return ((XElement) xobject).Name;
        case XmlNodeType.ProcessingInstruction:
          return ((XProcessingInstruction) xobject).Target;
        case XmlNodeType.DocumentType:
          return ((XDocumentType) xobject).Name;
      }

      return null;
    }

    /// <summary>
    /// Attributes are not handled here because XAttribute.Name is read-only; they fall to the
    /// default branch and throw.
    /// </summary>
    internal static void SetNodeName(this XObject xobject, XName name)
    {
      switch (xobject.NodeType)
      {
        case XmlNodeType.Element:
          ((XElement) xobject).Name = name;
          break;
        case XmlNodeType.ProcessingInstruction:
          ((XProcessingInstruction) xobject).Target = Convert.ToString(name);
          break;
        case XmlNodeType.DocumentType:
          ((XDocumentType) xobject).Name = Convert.ToString(name);
          break;
        default:
          throw EnumValidator.UnexpectedValue(xobject.NodeType);
      }
    }

    internal static string ToNodeString(this XObject xobject)
    {
      var sb = new StringBuilder();
      AppendSerializationString(xobject, sb);
      return sb.ToString();
    }

    /// <summary>
    /// Nodes are serialized without indentation so the text is a single line; attributes use their
    /// own ToString form.
    /// </summary>
    private static void AppendSerializationString(XObject xobject, StringBuilder sb)
    {
      var node = xobject as XNode;
      if (node == null)
        sb.Append(xobject.ToString());
      else
        sb.Append(node.ToString(SaveOptions.DisableFormatting));
    }

    internal static string ToNodeText(this XObject xobject)
    {
      var sb = new StringBuilder();
      AppendSerializationString(xobject, sb);
      return sb.ToString();
    }

    /// <summary>
    /// Maps the .NET <see cref="XObjectChange"/> values to <see cref="ScanMode"/>.
    /// </summary>
    internal static ScanMode ToChangeKind(this XObjectChange changeType)
    {
      switch (changeType)
      {
        case XObjectChange.Add:
          return ScanMode.Full;
        case XObjectChange.Remove:
          return ScanMode.Prefix;
        case XObjectChange.Name:
          return ScanMode.Range;
        case XObjectChange.Value:
          return ScanMode.Point;
        default:
          // Only the four XObjectChange values are mapped; any other value is rejected.
          throw new ArgumentOutOfRangeException("changeType");
      }
    }

    /// <summary>
    /// Suspends notifications from the node and its descendants until a matching call to <see cref="EndUpdate(System.Xml.Linq.XContainer)"/>
    /// is made. This operation is additive, and can be nested.
    /// </summary>
    /// <param name="node">The node to begin an update on.</param>
    public static void BeginUpdate(this XContainer node)
    {
      // Calls nest: each BeginUpdate must be paired with an EndUpdate on the same node before
      // notifications resume.
      Argument.NotNull(node, "node");
      node.GetLiveAnnotation().BeginUpdate();
    }

    /// <summary>
    /// Resumes notifications from the node and its descendants.
    /// </summary>
    /// <param name="node">The node to end an update on.</param>
    public static void EndUpdate(this XContainer node)
    {
      Argument.NotNull(node, "node");
      node.GetLiveAnnotation().EndUpdate();
    }
  }
}
