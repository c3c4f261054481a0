// Stand-in for the RTF document library's enums (outside code): the values of RTF borders,
// shading patterns, shape fills, positions and tokens.

namespace C1.WPF.Word
{
    /// <summary>The shading pattern of a paragraph or cell: a percentage of the foreground colour or a hatch.</summary>
    internal enum RtfPatternType
    {
        Automatic,
        Solid,
        Percent2_5,
        Percent5,
        Percent7_5,
        Percent10,
        Percent12_5,
        Percent15,
        Percent17_5,
        Percent20,
        Percent22_5,
        Percent25,
        Percent27_5,
        Percent30,
        Percent32_5,
        Percent35,
        Percent37_5,
        Percent40,
        Percent42_5,
        Percent45,
        Percent47_5,
        Percent50,
        Percent52_5,
        Percent55,
        Percent57_5,
        Percent60,
        Percent62_5,
        Percent65,
        Percent67_5,
        Percent70,
        Percent72_5,
        Percent75,
        Percent77_5,
        Percent80,
        Percent82_5,
        Percent85,
        Percent87_5,
        Percent90,
        Percent92_5,
        Percent95,
        Percent97_5,
        BackwardDiagonal,
        Cross,
        DarkBackwardDiagonal,
        DarkCross,
        DarkDiagonalCross,
        DarkForwardDiagonal,
        DarkHorizontal,
        DarkVertical,
        DiagonalCross,
        ForwardDiagonal,
        Horizontal,
        Vertical
    }
}

namespace C1.WPF.Word.Canvas
{
    /// <summary>How a shape is filled (the RTF "fillType" shape property).</summary>
    internal enum FillType : byte
    {
        Solid = 0,
        Pattern = 1,
        Texture = 2,
        Picture = 3,
        Gradient = 4
    }
}

/// <summary>The kind of the token an RtfReader is on.</summary>
internal enum TokenKind
{
    None,
    GroupStart,
    StarGroupStart,
    GroupEnd,
    Element,
    Property,
    Text,
    NewLine,
    Semicolon,
    /// <summary>The ';' that ends an entry of a table (fonts, colours, styles): a semicolon token.</summary>
    Delimiter = Semicolon,
    Ignorable
}

/// <summary>The line style of a border (the RTF \brdr* control words).</summary>
internal enum BorderStyle2
{
    None,
    Default,
    Single,
    Thick,
    Double,
    Shadow,
    Dotted,
    Dashed,
    Hairline,
    Inset,
    Outset,
    Triple,
    Wave
}

/// <summary>What a shape's position is measured from (\shpbx* and \shpby*).</summary>
internal enum RelativeTo
{
    Page,
    Margin,
    Column,
    Paragraph
}

/// <summary>Whether a shadow falls outside or inside the shape.</summary>
internal enum ShadowType
{
    Outer,
    Inner
}

/// <summary>How an image fills its shape.</summary>
internal enum ImageScaling
{
    Clip,
    Scale,
    Stretch
}

/// <summary>How an image is placed in its shape.</summary>
internal enum PictureLayout
{
    Clip,
    Scale,
    Stretch
}
