/// <summary>
/// Two element types that each hold an optional float. The float starts as the constructor's
/// standard value, and applying state replaces it with the layout value at position 2. The value is
/// read through the base class's preference lookup. The two types differ only in whether the
/// constructors' standard argument may be left out.
/// </summary>
internal class OptionalScaleElement : ElementBase
{
    private float? value;

    internal OptionalScaleElement()
    {
    }

    public OptionalScaleElement(int index, float? standard = default)
        : base(index)
    {
        value = standard;
    }

    public OptionalScaleElement(ElementDefinition definition, float? standard = default)
        : base(definition)
    {
        value = standard;
    }

    internal override void ApplyState(DocumentContext context, IPageLayout layout)
    {
        base.ApplyState(context, layout);

        // Position 2 needs at least three header entries. With fewer, the constructor's standard
        // value stays in place.
        if (layout.Header.Count > 2)
        {
            value = LayoutHelper.GetValue(layout, 2, default(float?));
        }
    }

    public float? ScaledValue
        => GetPrefValue(value);
}

internal class ScaleElement : ElementBase
{
    private float? value;

    internal ScaleElement()
    {
    }

    public ScaleElement(int index, float? standard)
        : base(index)
    {
        value = standard;
    }

    public ScaleElement(ElementDefinition definition, float? standard)
        : base(definition)
    {
        value = standard;
    }

    internal override void ApplyState(DocumentContext context, IPageLayout layout)
    {
        base.ApplyState(context, layout);

        if (layout.Header.Count > 2)
        {
            value = LayoutHelper.GetValue(layout, 2, default(float?));
        }
    }

    public float? ScaledValue
        => GetPrefValue(value);
}
