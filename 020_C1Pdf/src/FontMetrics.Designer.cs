internal partial class FontMetrics {

    private static global::System.Collections.Generic.Dictionary<string, FontMetrics> fontsByName;

    private string name;

}
