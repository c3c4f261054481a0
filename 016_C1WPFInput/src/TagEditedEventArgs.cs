using System;

namespace C1.WPF.Input
{
    /// <summary>
    /// Represents the method that handles the <see cref="C1Tag.TagEdited"/> event.
    /// </summary>
    /// <param name="sender">The tag that was edited.</param>
    /// <param name="e">The <see cref="TagEditedEventArgs"/> instance containing the event data.</param>
    public delegate void TagEditedEventHandler(object sender, TagEditedEventArgs e);

    /// <summary>
    /// Provides data for the <see cref="C1Tag.TagEdited"/> event.
    /// </summary>
    public class TagEditedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TagEditedEventArgs"/> class.
        /// </summary>
        /// <param name="text">The text of the tag's editor after the edit.</param>
        public TagEditedEventArgs(string text)
        {
            Text = text;
        }

        /// <summary>
        /// Gets the text of the tag's editor after the edit.
        /// </summary>
        public string Text { get; private set; }
    }
}
