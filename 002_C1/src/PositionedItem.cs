/// <summary>
/// Pairs a PropertyBinding with a fixed integer position and a mutable IsMarked flag. Payload and
/// ToString expose the binding's Accessor path, and the path constructor wraps the path in a new
/// binding.
/// </summary>
internal class PositionedItem
{
    public readonly PropertyBinding Handle;
    public bool IsMarked;
    public readonly int Position;

    public PropertyPath Payload
    {
        get
        {
            return this.Handle.Accessor;
        }
    }

    public PositionedItem(PropertyPath path, int position)
        : this(new PropertyBinding(path), position)
    {
    }

    public PositionedItem(PropertyBinding handle, int position)
    {
        this.Handle = handle;
        this.Position = position;
    }

    public override string ToString()
    {
        return this.Payload.ToString();
    }
}
