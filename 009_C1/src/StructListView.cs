/*
 * Wraps a StructList and forwards to it only the members that read, search, convert and copy
 * items. No Add, Insert, Remove, Sort or Reverse call is exposed. The view holds a reference to
 * the list, so later changes to the list show through it.
 */
using System;

internal class StructListView<T> where T : struct
{
  private readonly StructList<T> _list;

  public StructListView(StructList<T> list)
  {
    this._list = list ?? throw new ArgumentNullException(nameof (list));
  }

  /// <summary>
  /// Returns a reference into the wrapped list's storage, so writes through it change the list.
  /// ForEach also passes items by reference.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("Item")]
  public ref T this[int index] => ref this._list[index];

  public int Count => this._list.Count;

  public object SyncRoot => this._list.SyncRoot;

  public int BinarySearch(
    int index,
    int count,
    in T item,
    ComparisonFunc<T> comparison)
  {
    return this._list.BinarySearch(index, count, in item, comparison);
  }

  public int BinarySearch(
    int index,
    int count,
    in T item,
    IStructComparer<T> comparer)
  {
    return this._list.BinarySearch(index, count, in item, comparer);
  }

  public void ForEach(RefAction<T> action) => this._list.ForEach(action);

  /// <summary>
  /// ConvertAll, GetRange and FindAll return new lists that are separate from the wrapped one.
  /// </summary>
  public StructList<TOutput> ConvertAll<TOutput>(Transformer<T, TOutput> converter) where TOutput : struct => this._list.ConvertAll<TOutput>(converter);

  public StructList<T> GetRange(int index, int count) => this._list.GetRange(index, count);

  public bool Exists(StructPredicate<T> match) => this._list.Exists(match);

  public int CountWhere(StructPredicate<T> match) => this._list.CountWhere(match);

  public StructList<T> FindAll(StructPredicate<T> match) => this._list.FindAll(match);

  public int FindIndex(StructPredicate<T> match) => this._list.FindIndex(match);

  public int FindIndex(int startIndex, StructPredicate<T> match) => this._list.FindIndex(startIndex, match);

  public int FindIndex(int startIndex, int count, StructPredicate<T> match) => this._list.FindIndex(startIndex, count, match);

  public int FindLastIndex(StructPredicate<T> match) => this._list.FindLastIndex(match);

  public int FindLastIndex(int startIndex, StructPredicate<T> match) => this._list.FindLastIndex(startIndex, match);

  public int FindLastIndex(int startIndex, int count, StructPredicate<T> match) => this._list.FindLastIndex(startIndex, count, match);

  public bool TrueForAll(StructPredicate<T> match) => this._list.TrueForAll(match);

  public void CopyTo(T[] array, int arrayIndex) => this._list.CopyTo(array, arrayIndex);

  public void CopyTo(int index, T[] array, int arrayIndex, int count) => this._list.CopyTo(index, array, arrayIndex, count);

  public T[] ToArray() => this._list.ToArray();
}
