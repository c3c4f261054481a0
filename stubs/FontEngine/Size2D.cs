// Stand-in for the font engine's Size2D: a width and height in font units.
public struct Size2D
{
    public readonly int Width;
    public readonly int Height;

    public Size2D(int width, int height)
    {
        Width = width;
        Height = height;
    }
}
