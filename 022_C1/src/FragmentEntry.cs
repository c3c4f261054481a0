/*
 * Pairs a render fragment with a relative offset, a computed position and a GeneratedGroup
 * context. FragmentEntryList fills Position from Offset and the fragment's ancestors, and it
 * copies entries through Clone.
 */
using C1.C1Preview;

internal class FragmentEntry
{
    private RenderFragment _renderFragment;
    private double _relativeVertical;
    private double _actualVertical;
    private GeneratedGroup _generatedContainer;

    /// <summary>
    /// Leaves every field unset; Clone calls it and then fills the fields through CopyFrom.
    /// </summary>
    private FragmentEntry() { }
    public FragmentEntry(RenderFragment renderFragment, double relativeVertical, double actualVertical)
        : this()
    {
        _renderFragment = renderFragment;
        _relativeVertical = relativeVertical;
        _actualVertical = actualVertical;
        // Each entry built this way starts with its own new GeneratedGroup.
        _generatedContainer = new GeneratedGroup();
    }

    public FragmentEntry Clone()
    {
        FragmentEntry ret = new FragmentEntry();
        ret.CopyFrom(this);
        return ret;
    }
    /// <summary>
    /// Assigns all four fields directly from the source. Unlike the public constructor, it creates
    /// no new GeneratedGroup.
    /// </summary>
    public void CopyFrom(FragmentEntry param)
    {
        _renderFragment = param._renderFragment;
        _relativeVertical = param._relativeVertical;
        _actualVertical = param._actualVertical;
        _generatedContainer = param._generatedContainer;
    }

    public RenderFragment Fragment { get { return _renderFragment; } set { _renderFragment = value; } }
    public double Offset { get { return _relativeVertical; } set { _relativeVertical = value; } }
    public double Position { get { return _actualVertical; } set { _actualVertical = value; } }
    public GeneratedGroup Context { get { return _generatedContainer; } set { _generatedContainer = value; } }
}
