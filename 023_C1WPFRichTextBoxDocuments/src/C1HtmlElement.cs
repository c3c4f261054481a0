namespace C1.WPF.RichTextBox.Documents
{
    /// <summary>
    /// Represents an HTML element: a node that other nodes name as their <see cref="C1HtmlNode.Parent"/>.
    /// </summary>
    public class C1HtmlElement : C1HtmlNode
    {
    }
}
