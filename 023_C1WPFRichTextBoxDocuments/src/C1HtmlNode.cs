namespace C1.WPF.RichTextBox.Documents
{
    /// <summary>
    /// Represents a node of the <see cref="C1HtmlDocument"/>.
    /// </summary>
    public abstract class C1HtmlNode
    {
        /// <summary>
        /// Stays null until code in this assembly assigns a parent; nothing here checks the
        /// assigned value.
        /// </summary>
        private C1HtmlElement _parent;

        /// <summary>
        /// Gets the parent element of this node.
        /// </summary>
        public C1HtmlElement Parent
        {
            get
            {
                return _parent;
            }
            internal set
            {
                _parent = value;
            }
        }
    }
}
