namespace C1.LiveLinq.Indexing.Search 
{
  /// <summary>
  /// Represents a group of items defined by an index during a query.
  /// </summary>
  /// <typeparam name="TKey">Generic parameter that indicates the type of the <see cref="IndexedGroup{TKey, T}.Key"/> property value.</typeparam>
  /// <typeparam name="T">Generic parameter that indicates the type of element in the source object.</typeparam>
  public abstract class IndexedGroup<TKey, T> : IndexedGroup<T>, System.Linq.IGrouping<TKey, T>
  {
    public abstract TKey Key { get; }

    /// <summary>
    /// Sealed so the reported key type always matches TKey, whatever a derived group does.
    /// </summary>
    public sealed override System.Type KeyType { get { return typeof(TKey); } }

    internal sealed override object GetKeyValue() 
    {
      return this.Key;
    }

    internal abstract IIndexScanner<T, TKey> ParentScanner { get; }

    /// <summary>
    /// A group scans through its parent's scanner, typed by the group key.
    /// </summary>
    internal sealed override IIndexScanner<T> GetScanner()
    {
      return this.ParentScanner;
    }

    internal IndexedGroup(IndexedGroup<T> group)
      : base(group)
    {
    }
  }
}
