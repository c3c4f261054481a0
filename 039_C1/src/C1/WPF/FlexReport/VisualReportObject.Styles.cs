namespace C1.WPF.FlexReport
{
    public abstract partial class VisualReportObject
    {
        /// <summary>
        /// Gets the styles this object created for its render objects during a rendering.
        /// </summary>
        internal StyleCache StyleSheets
        {
            get { return styleCache; }
        }
    }
}
