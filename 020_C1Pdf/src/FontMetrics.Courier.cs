internal partial class FontMetrics
{
    /// <summary>
    /// Builds the upright monospaced base font. Its glyph set is the oblique face's, and every
    /// width is 600, so the oblique table is built afresh and renamed.
    /// </summary>
    private static FontMetrics CreateCourier()
    {
        FontMetrics metrics = CreateCourierOblique();
        metrics.name = "Courier";
        return metrics;
    }

    /// <summary>
    /// Builds the bold monospaced base font: the same glyph set, every width 600.
    /// </summary>
    private static FontMetrics CreateCourierBold()
    {
        FontMetrics metrics = CreateCourierOblique();
        metrics.name = "Courier-Bold";
        return metrics;
    }
}
