using System;

/// <summary>
/// Identifies a product assembly; each assembly derives its own AssemblyInfo from it.
/// </summary>
internal abstract class ProductInfo
{
    public abstract Guid ProductId { get; }

    public abstract string ProductName { get; }

    public abstract Version ProductVersion { get; }
}
