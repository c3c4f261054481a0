// Stand-in for the workbook engine's shape enums (outside code).

namespace C1.C1Excel
{
    /// <summary>The kind of a drawing shape; values are the file format's shape types.</summary>
    internal enum ShapeType
    {
        None = 0,
        Rectangle = 1,
        RoundRectangle = 2,
        PictureFrame = 75,
        TextBox = 202
    }

    /// <summary>What a shape is anchored as.</summary>
    internal enum AnchorType
    {
        Shape,
        Picture
    }

    /// <summary>How a picture's colours are shown.</summary>
    internal enum PictureColorMode
    {
        Auto,
        Grayscale,
        BlackAndWhite
    }

    /// <summary>How a picture is fitted into a given size.</summary>
    internal enum PictureSizeMode
    {
        Stretch,
        Contain,
        Cover
    }
}
