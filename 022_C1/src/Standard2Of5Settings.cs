/// <summary>
/// Style for 2 of 5 barcodes whose default bar width, returned by GetDefaultWidth, is 6.25.
/// </summary>
internal class Standard2Of5Settings : CharWidthStyle
{
    internal const float DefaultBarWidth = 6.25f;

    protected override float GetDefaultWidth()
    {
        return DefaultBarWidth;
    }

    public Standard2Of5Settings()
    {
    }
}
