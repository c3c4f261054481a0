/// <summary>
/// How a size is given: worked out from the content, or fixed.
/// </summary>
internal enum ElementSizeType
{
    Auto,
    Fixed,
}

/// <summary>
/// A size of a layout element: its kind and, for a fixed size, its value in twips.
/// </summary>
internal class ElementSize
{
    public ElementSizeType SizeType;
    public double Value;
}
