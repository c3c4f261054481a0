// Stand-in for the workbook engine's key of a shape's complex (variable-length) option (outside code).

/// <summary>
/// Identifies a complex option of a shape: the option id and the record instance it came from.
/// </summary>
internal struct ComplexPropertyKey
{
    internal ComplexPropertyKey(ushort id, int instance)
    {
        Id = id;
        Instance = instance;
    }

    internal ushort Id { get; private set; }

    internal int Instance { get; private set; }
}
