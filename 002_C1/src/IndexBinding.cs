using System;
using System.Collections.Generic;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// Binds an index definition to the objects it is built on.
/// </summary>
/// <typeparam name="T">Type of the indexed objects.</typeparam>
internal struct IndexBinding<T>
{
    /// <summary>
    /// A null scanner factory marks the binding as unavailable. Empty is the default value and is
    /// therefore unavailable.
    /// </summary>
    public readonly Func<IIndexScanner<T>> ScannerFactory;
    public readonly IndexDefinition<T> Definition;
    public readonly IEnumerable<T> Rows;
    public readonly bool IsTemporary;
    public readonly IIndexRemover<T> Registry;
    public static IndexBinding<T> Empty;

    /// <summary>
    /// Gets the type of the index key.
    /// </summary>
    public Type KeyType
    {
        get
        {
            // With no index, the key type is reported as object, so callers that close generics
            // over it still get a valid type.
            if (this.IsUnavailable)
                return typeof(object);
            return this.Definition.KeyType;
        }
    }

    public IndexBinding(Func<IIndexScanner<T>> scannerFactory, IndexDefinition<T> definition, IEnumerable<T> rows, bool isTemporary, IIndexRemover<T> registry)
    {
        this.Definition = definition;
        this.ScannerFactory = scannerFactory;
        this.Registry = registry;
        this.IsTemporary = isTemporary;
        this.Rows = rows;
    }

    /// <summary>
    /// Removes the index if it was created only for this query.
    /// </summary>
    public void RemoveIfTemporary()
    {
        // Drops an index that was built just for one query; the registry is used only for
        // temporary bindings.
        if (this.IsTemporary)
            this.Registry.Remove(this.Definition);
    }

    /// <summary>
    /// Gets a value indicating whether no index is available.
    /// </summary>
    public bool IsUnavailable
    {
        get { return this.ScannerFactory == null; }
    }
}
