/// <summary>
/// Units of <see cref="LengthValue"/>, in the order of its unit suffixes.
/// </summary>
internal enum LengthUnit
{
    Doc = 0,
    Inch = 1,
    Millimeter = 2,
    PicaPoint = 3,
    TypographicPoint = 4,
    Twip = 5,
    InchHighSpeed = 6,
    DisplayPixel = 7,
    Centimeter = 8,
    DependencyPixel = 9,
}
