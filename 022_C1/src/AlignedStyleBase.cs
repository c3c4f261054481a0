using System.Drawing;

/// <summary>
/// Base class for elements with an alignment. 
/// </summary>
internal abstract class AlignedStyleBase : ContainerBase
{
    private ContentAlignment alignment;

    // Constructor
    /// <summary>
    /// Construct a <see cref="AlignedStyleBase"/>.
    /// </summary>
    internal AlignedStyleBase(RtfNode2 owner)
        : base(owner)
    {
        Init();
    }

    /// <summary>
    /// Construct a <see cref="AlignedStyleBase"/>.
    /// </summary>
    internal AlignedStyleBase()
    {
        Init();
    }

    //Init this instance.
    private void Init()
    {
    }

    // Public Properties
    /// <summary>
    /// The alignment of the element.
    /// </summary>
    public ContentAlignment Alignment
    {
        get
        {
            return this.alignment;
        }

        set
        {
            this.alignment = value;
        }
    }

    internal override void Reset()
    {
        base.Reset();
        Init();
    }
}
