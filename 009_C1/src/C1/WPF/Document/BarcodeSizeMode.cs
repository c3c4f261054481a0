namespace C1.WPF.Document
{
    /// <summary>
    /// Specifies how the bar-code is sized.
    /// </summary>
    public enum BarcodeSizeMode
    {
        /// <summary>The bar-code keeps its normal size.</summary>
        Normal = 0,
    }
}
