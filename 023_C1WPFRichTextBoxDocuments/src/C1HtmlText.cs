using System;

namespace C1.WPF.RichTextBox.Documents
{
    /// <summary>
    /// Represnts an HTML text node.
    /// </summary>
    public class C1HtmlText : C1HtmlNode
    {
        private string _text;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HtmlText"/> class.
        /// </summary>
        public C1HtmlText() : this("")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1HtmlText"/> class.
        /// </summary>
        public C1HtmlText(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets or sets the text of this node.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                // Stored as given, without encoding; encoding happens only in ToString.
                _text = value;
            }
        }

        /// <summary>
        /// Returns a string that represents this text.
        /// </summary>
        public override string ToString()
        {
            // Encoding runs before the replacements so the added entities keep their ampersand;
            // replacing first would turn "&nbsp;" into "&amp;nbsp;". The two characters are
            // written as explicit entities so they stay visible in the markup.
            return System.Web.HttpUtility.HtmlEncode(Text)
                .Replace("\u200B", "&#x200b;")
                .Replace("\u00A0", "&nbsp;");
        }
    }
}
