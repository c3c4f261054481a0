namespace C1.C1Preview
{
    /// <summary>
    /// Represents a vertical fragment of the <see cref="RenderParagraph"/> object.
    /// </summary>
    public class RenderVerticalParagraphFragment : RenderParagraphFragment
    {
        internal RenderVerticalParagraphFragment()
        {
        }

        internal RenderVerticalParagraphFragment(RenderObject renderObject)
            : base(renderObject)
        {
        }

        /// <summary>
        /// Marks the layout as owning its alignment before the base vertical-mode setup runs, so
        /// the base sees the flag already set.
        /// </summary>
        internal override void ApplyVerticalMode(TextLayoutBase layout, bool selectionCopy)
        {
            layout.OwnAlignment = true;
            base.ApplyVerticalMode(layout, selectionCopy);
        }

        /// <summary>
        /// Gets the RenderVerticalParagraph object held by this RenderVerticalParagraphFragment.
        /// </summary>
        public new RenderVerticalParagraph RenderObject
        {
            get
            {
                // The cast always succeeds when the fragment was built for a
                // RenderVerticalParagraph; any other render object throws InvalidCastException
                // here.
                return (RenderVerticalParagraph)base.RenderObject;
            }
        }
    }
}
