namespace C1.WPF.FlexViewer
{
    /// <summary>
    /// Specifies how the viewer scales pages.
    /// </summary>
    public enum FlexViewerZoomMode
    {
        /// <summary>Pages are shown at their actual size.</summary>
        ActualSize,
        /// <summary>Pages are scaled to the width of the view.</summary>
        PageWidth,
        /// <summary>Whole pages are scaled to fit in the view.</summary>
        WholePage,
        /// <summary>Pages are scaled by the zoom factor.</summary>
        Custom,
    }

    /// <summary>
    /// Specifies the rotation of the pages.
    /// </summary>
    public enum FlexViewerRotateView
    {
        /// <summary>Pages are not rotated.</summary>
        NoRotation,
        /// <summary>Pages are turned a quarter clockwise.</summary>
        Rotation90Clockwise,
        /// <summary>Pages are turned upside down.</summary>
        Rotation180,
        /// <summary>Pages are turned a quarter counter-clockwise.</summary>
        Rotation90CounterClockwise,
    }

    /// <summary>
    /// Specifies the direction in which the thumbnail view scrolls.
    /// </summary>
    public enum FlexViewerThumbScrollDirection
    {
        /// <summary>Thumbnails fill rows and scroll vertically.</summary>
        Vertical,
        /// <summary>Thumbnails fill columns and scroll horizontally.</summary>
        Horizontal,
    }

    /// <summary>
    /// Specifies what the tool frame beside the pages shows.
    /// </summary>
    public enum FlexViewerToolFrameContent
    {
        /// <summary>The tool frame is hidden.</summary>
        None,
        /// <summary>The document outline.</summary>
        Outlines,
        /// <summary>The page settings.</summary>
        PageSettings,
        /// <summary>The document parameters.</summary>
        Parameters,
    }
}
