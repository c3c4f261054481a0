internal partial class FontMetrics {

    /// <summary>
    /// Starts as null, since the field has no initializer.
    /// </summary>
    private string name;

}
