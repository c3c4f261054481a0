using System;

/// <summary>
/// Identity of the product an assembly belongs to: its id, name and version.
/// </summary>
internal abstract class ProductInfoBase
{
    public abstract Guid ProductId { get; }
    public abstract string ProductName { get; }
    public abstract Version ProductVersion { get; }
}
