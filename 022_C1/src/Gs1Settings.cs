/// <summary>
/// Style type returned by Gs1128Barcode.CreateSettings; it adds nothing to HeightStyle.
/// </summary>
internal class Gs1Settings : HeightStyle
{
    public Gs1Settings()
    {
    }
}
