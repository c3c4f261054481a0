/*
 * Keeps value-type items in a growable backing array, where _size counts the live items at the
 * front and the rest of the array is spare capacity. Items are handed out by reference through the
 * indexer and ForEach, and predicates, comparers and converters receive them by in or out
 * reference. All growth goes through EnsureCapacity, and every removal clears the slots it frees.
 * Sorting uses an insertion sort for up to 32 items. Larger ranges sort an array of indices with
 * Array.Sort and then move the items into that order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

internal class StructList<T> where T : struct
{
  /// <summary>
  /// Backing store whose length is Capacity. Only the first _size slots hold items.
  /// </summary>
  private T[] _items;
  /// <summary>
  /// Created on first read of SyncRoot. It is not used by any member of this class.
  /// </summary>
  private object _syncRoot;
  private int _size;

  public StructList()
  {
    this._items = StructList<T>.s_emptyArray;
  }

  public StructList(int capacity)
  {
    // A capacity of zero or less shares the static empty array, so an empty list allocates
    // nothing.
    this._items = capacity > 0 ? new T[capacity] : StructList<T>.s_emptyArray;
  }

  public StructList(T[] array, int index, int count)
  {
    if (array == null)
      throw new ArgumentNullException("array");
    // A count of zero or less gives an empty list. Index and range errors are left to Array.Copy.
    if (count > 0)
    {
      this._items = new T[count];
      System.Array.Copy(array, index, this._items, 0, count);
      this._size = count;
    }
    else
      this._items = StructList<T>.s_emptyArray;
  }

  public StructList(IEnumerable<T> collection)
  {
    if (collection == null)
      throw new ArgumentNullException("collection");
    // A sized collection is copied with one CopyTo into an array of exact size. Any other sequence
    // is added item by item, so the array grows by doubling.
    ICollection<T> sizedCollection = collection as ICollection<T>;
    if (sizedCollection != null)
    {
      int count = sizedCollection.Count;
      if (count == 0)
      {
        this._items = StructList<T>.s_emptyArray;
      }
      else
      {
        this._items = new T[count];
        sizedCollection.CopyTo(this._items, 0);
        this._size = count;
      }
    }
    else
    {
      this._items = StructList<T>.s_emptyArray;
      foreach (T item in collection)
        this.Add(in item);
    }
  }

  /// <summary>
  /// Checks only the bounds of the backing array, not Count, so an index at or above Count but
  /// below Capacity returns a spare slot. Writes through the returned reference change the stored
  /// item.
  /// </summary>
  [System.Runtime.CompilerServices.IndexerName("Item")]
  public ref T this[int index] => ref this._items[index];

  public int Count => this._size;

  public int Capacity
  {
    get => this._items.Length;
    set
    {
      // Setting a smaller capacity than Count drops the items past the new capacity. A value of
      // zero or less empties the list and returns it to the shared empty array.
      if (value == this._items.Length)
        return;
      if (value > 0)
      {
        T[] newItems = new T[value];
        if (this._size > value)
          this._size = value;
        if (this._size > 0)
          System.Array.Copy(this._items, 0, newItems, 0, this._size);
        this._items = newItems;
      }
      else
      {
        this._items = StructList<T>.s_emptyArray;
        this._size = 0;
      }
    }
  }

  /// <summary>
  /// Returns the backing array itself, whose length is Capacity, not Count. It is replaced whenever
  /// the list grows or shrinks, so a reference held from an earlier call can go stale.
  /// </summary>
  public T[] Items => this._items;

  public object SyncRoot
  {
    get
    {
      // CompareExchange stores the new object only if the field is still null, so concurrent first
      // callers all receive the same object.
      if (this._syncRoot == null)
        Interlocked.CompareExchange<object>(ref this._syncRoot, new object(), null);
      return this._syncRoot;
    }
  }

  public void Clear()
  {
    if (this._size <= 0)
      return;
    // Only the live slots are cleared. The capacity stays, so refilling the list does not
    // allocate.
    System.Array.Clear(this._items, 0, this._size);
    this._size = 0;
  }

  public void Add(in T item)
  {
    // When the array is full, EnsureCapacity doubles it. For example, adding a fifth item to a
    // full array of 4 grows it to 8.
    if (this._size == this._items.Length)
      this.EnsureCapacity(this._size + 1);
    T[] items = this._items;
    int size = this._size;
    this._size = size + 1;
    items[size] = item;
  }

  public void AddRange(T[] array, int index, int count)
  {
    if (array == null)
      throw new ArgumentNullException("array");
    if (count <= 0)
      return;
    // EnsureCapacity may grow the array past double when the range is large. For example, size 4
    // in an array of 4 plus 20 items gives an array of 24.
    this.EnsureCapacity(this._size + count);
    System.Array.Copy(array, index, this._items, this._size, count);
    this._size += count;
  }

  /// <summary>
  /// Appending is an insert at the current end, so it uses the same sized-collection and one-by-one
  /// paths as InsertRange.
  /// </summary>
  public void AddRange(IEnumerable<T> collection) => this.InsertRange(this._size, collection);

  public void Insert(int index, in T item)
  {
    if (index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (this._size == this._items.Length)
      this.EnsureCapacity(this._size + 1);
    // The item is copied before the shift, because item is an in reference that may point into
    // this list's own array. The shift could otherwise overwrite it before it is stored.
    T value = item;
    if (index < this._size)
      System.Array.Copy(this._items, index, this._items, index + 1, this._size - index);
    this._items[index] = value;
    ++this._size;
  }

  public void InsertRange(int index, T[] array, int arrayIndex, int count)
  {
    if (array == null)
      throw new ArgumentNullException("array");
    if (index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count <= 0)
      return;
    this.EnsureCapacity(this._size + count);
    // Moves the tail up by count to open a gap at index.
    if (index < this._size)
      System.Array.Copy(this._items, index, this._items, index + count, this._size - index);
    // The source can be this list's backing array only when EnsureCapacity kept the same array. In
    // that case part of the source may already have been moved by the shift.
    if (this._items != array)
    {
      System.Array.Copy(array, arrayIndex, this._items, index, count);
    }
    else
    {
      // sourceIndex counts the source items before the insert point, which the shift left in
      // place, capped at count. The remaining tailCount items were moved up by count. Example:
      // items a,b,c,d, inserting 2 items from arrayIndex 0 at index 1. The shift gives
      // a,b,c,b,c,d, the first copy gives a,a,c,b,c,d, and the second copy reads b from slot 3
      // into slot 2, giving a,a,b,b,c,d.
      int sourceIndex = index - arrayIndex;
      if (sourceIndex > 0)
      {
        if (sourceIndex > count)
          sourceIndex = count;
        System.Array.Copy(array, arrayIndex, array, index, sourceIndex);
      }
      else
        sourceIndex = 0;
      int tailCount = count - sourceIndex;
      if (tailCount > 0)
        System.Array.Copy(array, arrayIndex + count + count - tailCount, array, index + count - tailCount, tailCount);
    }
    this._size += count;
  }

  public void InsertRange(int index, IEnumerable<T> collection)
  {
    if (collection == null)
      throw new ArgumentNullException("collection");
    if (index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    ICollection<T> sizedCollection = collection as ICollection<T>;
    if (sizedCollection == null)
    {
      // The position advances after each insert, so items keep their enumeration order. Each
      // insert shifts the whole tail again.
      foreach (T item in collection)
      {
        this.Insert(index++, in item);
      }
    }
    else
    {
      int count = sizedCollection.Count;
      if (count <= 0)
        return;
      this.EnsureCapacity(this._size + count);
      if (index < this._size)
        System.Array.Copy(this._items, index, this._items, index + count, this._size - index);
      // CopyTo writes the collection straight into the gap opened by the shift.
      sizedCollection.CopyTo(this._items, index);
      this._size += count;
    }
  }

  public int RemoveAll(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int size = this._size;
    int writeIndex = 0;
    // Items before the first match stay where they are. If nothing matches, the list is left
    // unchanged and 0 is returned.
    while (writeIndex < size && !match(in items[writeIndex]))
      ++writeIndex;
    if (writeIndex >= size)
      return 0;
    int readIndex = writeIndex + 1;
    // Compacts in one pass: each kept item is moved down to writeIndex. Order is kept, and the
    // predicate is called once per item.
    while (readIndex < size)
    {
      while (readIndex < size && match(in items[readIndex]))
        ++readIndex;
      if (readIndex < size)
        items[writeIndex++] = items[readIndex++];
    }
    // Clears the slots freed at the end and returns how many items were removed.
    System.Array.Clear(items, writeIndex, size - writeIndex);
    this._size = writeIndex;
    return size - writeIndex;
  }

  public void RemoveAt(int index)
  {
    // On an empty list lastIndex is -1, so every index is rejected as out of range.
    int lastIndex = this._size - 1;
    if (index > lastIndex)
      throw new ArgumentOutOfRangeException(nameof (index));
    this._size = lastIndex;
    if (index < lastIndex)
      System.Array.Copy(this._items, index + 1, this._items, index, lastIndex - index);
    // The slot freed at the end is reset to default.
    this._items[lastIndex] = default;
  }

  public void RemoveRange(int index, int count)
  {
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    if (count <= 0)
      return;
    // Example: size 10, RemoveRange(2, 3). The new size is 7, items 5 to 9 move down to 2 to 6,
    // and slots 7 to 9 are cleared.
    int length = this._size - count;
    this._size = length;
    if (index < length)
      System.Array.Copy(this._items, index + count, this._items, index, length - index);
    System.Array.Clear(this._items, length, count);
  }

  public void Reverse() => this.Reverse(0, this._size);

  public void Reverse(int index, int count)
  {
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    // Only live items are reversed. The range checks keep index plus count within Count.
    System.Array.Reverse(this._items, index, count);
  }

  /// <summary>
  /// The range must already be sorted in the order the comparison defines. The comparison is called
  /// with the stored element first, and a negative result means the element comes before item.
  /// </summary>
  public int BinarySearch(int index, int count, in T item, ComparisonFunc<T> comparison)
  {
    if (comparison == null)
      throw new ArgumentNullException(nameof (comparison));
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    T[] items = this._items;
    int low = index;
    int high = index + count - 1;
    while (low <= high)
    {
      // Taking the midpoint from low plus half the gap keeps the sum from overflowing int.
      int mid = low + (high - low >> 1);
      int order = comparison(in items[mid], in item);
      if (order == 0)
        return mid;
      if (order < 0)
        low = mid + 1;
      else
        high = mid - 1;
    }
    // With no match, returns the bitwise complement of the insertion point. Example: items 1,3,5,
    // searching 4. Mid 1 gives low 2, and mid 2 gives high 1, so the result is ~2, which is -3.
    // With duplicates, any matching index may be returned.
    return ~low;
  }

  /// <summary>
  /// Same search as the comparison overload, but it calls an IStructComparer.
  /// </summary>
  public int BinarySearch(int index, int count, in T item, IStructComparer<T> comparer)
  {
    if (comparer == null)
      throw new ArgumentNullException(nameof (comparer));
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    T[] items = this._items;
    int low = index;
    int high = index + count - 1;
    while (low <= high)
    {
      int mid = low + (high - low >> 1);
      int order = comparer.Compare(in items[mid], in item);
      if (order == 0)
        return mid;
      if (order < 0)
        low = mid + 1;
      else
        high = mid - 1;
    }
    return ~low;
  }

  public void Sort(ComparisonFunc<T> comparison) => this.Sort(0, this._size, comparison);

  public void Sort(int index, int count, ComparisonFunc<T> comparison)
  {
    if (comparison == null)
      throw new ArgumentNullException(nameof (comparison));
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    if (count <= 1)
      return;
    if (count <= 32)
    {
      // Small ranges are sorted in place with no allocation.
      StructList<T>.ComparisonSort(this._items, index, count, comparison);
    }
    else
    {
      // Each key holds an absolute index into the backing array. count & ~7 rounds count down to a
      // multiple of 8, for example 45 to 40, and the loop after the blocks fills the last 5 keys.
      int[] keys = new int[count];
      int blockCount = count & ~7;
      for (int blockStart = 0; blockStart < blockCount; blockStart += 8)
      {
        int firstKey = blockStart + index;
        keys[blockStart] = firstKey;
        keys[blockStart + 1] = firstKey + 1;
        keys[blockStart + 2] = firstKey + 2;
        keys[blockStart + 3] = firstKey + 3;
        keys[blockStart + 4] = firstKey + 4;
        keys[blockStart + 5] = firstKey + 5;
        keys[blockStart + 6] = firstKey + 6;
        keys[blockStart + 7] = firstKey + 7;
      }
      for (int keyIndex = blockCount; keyIndex < count; ++keyIndex)
        keys[keyIndex] = keyIndex + index;
      T[] items = this._items;
      // Array.Sort moves only the keys. The items stay in place while it runs, so the sorter can
      // read them by index.
      System.Array.Sort<int>(keys, 0, count, new StructList<T>.ComparisonSorter(items, comparison));
      // The range is copied first, so no item is overwritten before it is read. Example: index 10
      // and sorted keys 12,10,11 store copy[2], copy[0] and copy[1] into slots 10, 11 and 12.
      T[] copy = new T[count];
      System.Array.Copy(items, index, copy, 0, count);
      for (int offset = 0; offset < count; ++offset)
        items[offset + index] = copy[keys[offset] - index];
    }
  }

  public void Sort(IStructComparer<T> comparer) => this.Sort(0, this._size, comparer);

  /// <summary>
  /// Same procedure as the comparison overload, using an IStructComparer for both the insertion
  /// sort and the key sort.
  /// </summary>
  public void Sort(int index, int count, IStructComparer<T> comparer)
  {
    if (comparer == null)
      throw new ArgumentNullException(nameof (comparer));
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    if (count <= 1)
      return;
    if (count <= 32)
    {
      StructList<T>.ComparerSort(this._items, index, count, comparer);
    }
    else
    {
      int[] keys = new int[count];
      int blockCount = count & ~7;
      for (int blockStart = 0; blockStart < blockCount; blockStart += 8)
      {
        int firstKey = blockStart + index;
        keys[blockStart] = firstKey;
        keys[blockStart + 1] = firstKey + 1;
        keys[blockStart + 2] = firstKey + 2;
        keys[blockStart + 3] = firstKey + 3;
        keys[blockStart + 4] = firstKey + 4;
        keys[blockStart + 5] = firstKey + 5;
        keys[blockStart + 6] = firstKey + 6;
        keys[blockStart + 7] = firstKey + 7;
      }
      for (int keyIndex = blockCount; keyIndex < count; ++keyIndex)
        keys[keyIndex] = keyIndex + index;
      T[] items = this._items;
      System.Array.Sort<int>(keys, 0, count, new StructList<T>.ComparerSorter(items, comparer));
      T[] copy = new T[count];
      System.Array.Copy(items, index, copy, 0, count);
      for (int offset = 0; offset < count; ++offset)
        items[offset + index] = copy[keys[offset] - index];
    }
  }

  /// <summary>
  /// Callers pass a count of at least 2, so the last branch handles exactly 3 items.
  /// </summary>
  private static void ComparisonSort(T[] array, int index, int count, ComparisonFunc<T> comparison)
  {
    // Insertion sort for more than three items. Count is reduced by one because each pass places
    // the item after position prefixEnd into the sorted prefix.
    if (count > 3)
    {
      --count;
      for (int prefixEnd = 0; prefixEnd < count; ++prefixEnd)
      {
        int position = prefixEnd + index;
        T item = array[position + 1];
        // The test is a strict less-than, so the item stops before an equal item and ends up after
        // it.
        for (; position >= index && comparison(in item, in array[position]) < 0; --position)
          array[position + 1] = array[position];
        array[position + 1] = item;
      }
    }
    else if (count == 2)
    {
      StructList<T>.ComparisonSwap(array, index, index + 1, comparison);
    }
    else
    {
      // Three compare-swaps sort three items: the smallest moves to the first slot, and then the
      // other two are put in order.
      StructList<T>.ComparisonSwap(array, index, index + 1, comparison);
      StructList<T>.ComparisonSwap(array, index, index + 2, comparison);
      StructList<T>.ComparisonSwap(array, index + 1, index + 2, comparison);
    }
  }

  private static void ComparisonSwap(
    T[] array,
    int firstIndex,
    int secondIndex,
    ComparisonFunc<T> comparison)
  {
    // Swaps only when the first item compares greater, so equal items stay where they are.
    if (comparison(in array[firstIndex], in array[secondIndex]) <= 0)
      return;
    T first = array[firstIndex];
    array[firstIndex] = array[secondIndex];
    array[secondIndex] = first;
  }

  /// <summary>
  /// Same sort as ComparisonSort, using an IStructComparer.
  /// </summary>
  private static void ComparerSort(T[] array, int index, int count, IStructComparer<T> comparer)
  {
    if (count > 3)
    {
      --count;
      for (int prefixEnd = 0; prefixEnd < count; ++prefixEnd)
      {
        int position = prefixEnd + index;
        T item = array[position + 1];
        for (; position >= index && comparer.Compare(in item, in array[position]) < 0; --position)
          array[position + 1] = array[position];
        array[position + 1] = item;
      }
    }
    else if (count == 2)
    {
      StructList<T>.ComparerSwap(array, index, index + 1, comparer);
    }
    else
    {
      StructList<T>.ComparerSwap(array, index, index + 1, comparer);
      StructList<T>.ComparerSwap(array, index, index + 2, comparer);
      StructList<T>.ComparerSwap(array, index + 1, index + 2, comparer);
    }
  }

  /// <summary>
  /// Swaps only when the comparer ranks the first item greater.
  /// </summary>
  private static void ComparerSwap(
    T[] array,
    int firstIndex,
    int secondIndex,
    IStructComparer<T> comparer)
  {
    if (comparer.Compare(in array[firstIndex], in array[secondIndex]) <= 0)
      return;
    T first = array[firstIndex];
    array[firstIndex] = array[secondIndex];
    array[secondIndex] = first;
  }

  public void ForEach(RefAction<T> action)
  {
    if (action == null)
      throw new ArgumentNullException(nameof (action));
    T[] items = this._items;
    // Rounds Count down to a multiple of 4. For a size of 10, the block loop visits 0 to 7 and the
    // tail loop visits 8 and 9. The action receives each item by reference, so it can change items
    // in place.
    int blockEnd = this._size & ~3;
    int index = 0;
    while (index < blockEnd)
    {
      action(ref items[index]);
      action(ref items[index + 1]);
      action(ref items[index + 2]);
      action(ref items[index + 3]);
      index += 4;
    }
    while (index < this._size)
    {
      action(ref items[index]);
      ++index;
    }
  }

  public StructList<TOutput> ConvertAll<TOutput>(Transformer<T, TOutput> converter) where TOutput : struct
  {
    if (converter == null)
      throw new ArgumentNullException(nameof (converter));
    int size = this._size;
    // The output gets exactly Count slots. The converter writes each result directly into them,
    // and the size is set only after every slot is filled.
    StructList<TOutput> structList = new StructList<TOutput>(size);
    T[] items = this._items;
    TOutput[] arrayItems = structList._items;
    for (int index = 0; index < size; ++index)
      converter(in items[index], out arrayItems[index]);
    structList._size = size;
    return structList;
  }

  public StructList<T> GetRange(int index, int count)
  {
    if (index < 0 || index > this._size)
      throw new ArgumentOutOfRangeException(nameof (index));
    if (count < 0 || this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    // The result is a separate list. Later changes to this list do not reach it.
    if (count == 0)
      return new StructList<T>();
    StructList<T> structList = new StructList<T>(count);
    System.Array.Copy(this._items, index, structList._items, 0, count);
    structList._size = count;
    return structList;
  }

  public bool Exists(StructPredicate<T> match) => this.FindIndex(match) != -1;

  public int CountWhere(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int index = 0;
    int blockEnd = this._size & ~3;
    int matches = 0;
    for (; index < blockEnd; index += 4)
    {
      if (match(in items[index]))
        ++matches;
      if (match(in items[index + 1]))
        ++matches;
      if (match(in items[index + 2]))
        ++matches;
      if (match(in items[index + 3]))
        ++matches;
    }
    while (index < this._size)
    {
      if (match(in items[index]))
        ++matches;
      ++index;
    }
    return matches;
  }

  public StructList<T> FindAll(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    // The result starts empty and grows by doubling as matches are added in order.
    StructList<T> structList = new StructList<T>();
    T[] items = this._items;
    int size = this._size;
    for (int index = 0; index < size; ++index)
    {
      if (match(in items[index]))
        structList.Add(in items[index]);
    }
    return structList;
  }

  /// <summary>
  /// Returns the first matching index, or -1. Four items are checked per step.
  /// </summary>
  public int FindIndex(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int index = 0;
    int blockEnd = this._size & ~3;
    while (index < blockEnd)
    {
      if (match(in items[index]))
        return index;
      if (match(in items[index + 1]))
        return index + 1;
      if (match(in items[index + 2]))
        return index + 2;
      if (match(in items[index + 3]))
        return index + 3;
      index += 4;
    }
    while (index < this._size)
    {
      if (match(in items[index]))
        return index;
      ++index;
    }
    return -1;
  }

  public int FindIndex(int startIndex, StructPredicate<T> match) => this.FindIndex(startIndex, this._size - startIndex, match);

  public int FindIndex(int startIndex, int count, StructPredicate<T> match)
  {
    if (startIndex > this._size)
      throw new ArgumentOutOfRangeException(nameof (startIndex));
    if (count < 0 || startIndex > this._size - count)
      throw new ArgumentOutOfRangeException(nameof (count));
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int end = startIndex + count;
    int index = startIndex;
    // Checks single items until index is a multiple of 4. Full blocks of four follow, then the
    // rest. Example: start 5, count 10. The single checks cover 5 to 7, the block covers 8 to 11,
    // and the tail covers 12 to 14.
    for (; index < end && (index & 3) != 0; ++index)
    {
      if (match(in items[index]))
        return index;
    }
    int blockEnd = end & ~3;
    for (; index < blockEnd; index += 4)
    {
      if (match(in items[index]))
        return index;
      if (match(in items[index + 1]))
        return index + 1;
      if (match(in items[index + 2]))
        return index + 2;
      if (match(in items[index + 3]))
        return index + 3;
    }
    for (; index < end; ++index)
    {
      if (match(in items[index]))
        return index;
    }
    return -1;
  }

  public int FindLastIndex(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int index = this._size - 1;
    // Checks single items down to an index one below a multiple of 4, then checks four items per
    // block. Example: size 10 checks 9 and 8, then the blocks cover 7 to 4 and 3 to 0. An empty
    // list returns -1.
    for (; index >= 0 && (index & 3) != 3; --index)
    {
      if (match(in items[index]))
        return index;
    }
    while (index >= 0)
    {
      index -= 4;
      if (match(in items[index + 4]))
        return index + 4;
      if (match(in items[index + 3]))
        return index + 3;
      if (match(in items[index + 2]))
        return index + 2;
      if (match(in items[index + 1]))
        return index + 1;
    }
    return -1;
  }

  /// <summary>
  /// Searches from startIndex back to the start of the list.
  /// </summary>
  public int FindLastIndex(int startIndex, StructPredicate<T> match) => this.FindLastIndex(startIndex, startIndex + 1, match);

  public int FindLastIndex(int startIndex, int count, StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    // On an empty list, only a startIndex of -1 is accepted. Count must not reach below index 0.
    if (this._size == 0)
    {
      if (startIndex != -1)
        throw new ArgumentOutOfRangeException(nameof (startIndex));
    }
    else if (startIndex >= this._size)
      throw new ArgumentOutOfRangeException(nameof (startIndex));
    if (count < 0 || startIndex - count + 1 < 0)
      throw new ArgumentOutOfRangeException(nameof (count));
    T[] items = this._items;
    // bound is the first index below the search window and is never checked. Example: startIndex
    // 20, count 15 gives bound 5, so indices 20 down to 6 are searched.
    int bound = startIndex - count;
    int index = startIndex;
    for (; index > bound && (index & 3) != 3; --index)
    {
      if (match(in items[index]))
        return index;
    }
    // Takes the first multiple of 4 above the lower bound, plus 2, so the block loop checks four
    // items at a time only while all four lie above the bound; the last loop checks what remains.
    int blockBound = (bound + 4 & ~3) + 2;
    while (index > blockBound)
    {
      index -= 4;
      if (match(in items[index + 4]))
        return index + 4;
      if (match(in items[index + 3]))
        return index + 3;
      if (match(in items[index + 2]))
        return index + 2;
      if (match(in items[index + 1]))
        return index + 1;
    }
    for (; index > bound; --index)
    {
      if (match(in items[index]))
        return index;
    }
    return -1;
  }

  public bool TrueForAll(StructPredicate<T> match)
  {
    if (match == null)
      throw new ArgumentNullException(nameof (match));
    T[] items = this._items;
    int blockEnd = this._size & ~3;
    int index = 0;
    while (index < blockEnd)
    {
      if (!match(in items[index]) || !match(in items[index + 1]) || !match(in items[index + 2]) || !match(in items[index + 3]))
        return false;
      index += 4;
    }
    for (; index < this._size; ++index)
    {
      if (!match(in items[index]))
        return false;
    }
    return true;
  }

  public void TrimExcess()
  {
    // Shrinks only when Count is below 90 percent of Capacity. Example: capacity 100 gives a
    // threshold of 89, so a count of 88 shrinks the array and a count of 89 leaves it. A count of
    // 0 returns the list to the shared empty array.
    int threshold = (int) ((double) this._items.Length * 0.899999976158142);
    if (this._size >= threshold)
      return;
    this.Capacity = this._size;
  }

  /// <summary>
  /// The view holds this list, so later changes appear through it.
  /// </summary>
  public StructListView<T> AsReadOnly() => new StructListView<T>(this);

  /// <summary>
  /// Copies only the live items. Checks on the destination are left to Array.Copy.
  /// </summary>
  public void CopyTo(T[] array, int arrayIndex) => System.Array.Copy(this._items, 0, array, arrayIndex, this._size);

  public void CopyTo(int index, T[] array, int arrayIndex, int count)
  {
    // Only checks that the range ends within Count. Other argument checks are left to Array.Copy.
    if (this._size - index < count)
      throw new ArgumentOutOfRangeException(nameof (count));
    System.Array.Copy(this._items, index, array, arrayIndex, count);
  }

  public T[] ToArray()
  {
    T[] destinationArray = new T[this._size];
    System.Array.Copy(this._items, 0, destinationArray, 0, this._size);
    return destinationArray;
  }

  private void EnsureCapacity(int min)
  {
    int length = this._items.Length;
    if (length >= min)
      return;
    uint oldCapacity = (uint) length;
    // Growth uses uint so that doubling a large length cannot become negative. Capacity starts at
    // 4, doubles, is capped, and is then raised to min if doubling is not enough. Example: length
    // 4 and min 5 give 8. Length 4 and min 20 give 20.
    uint newCapacity = oldCapacity == 0U ? 4U : oldCapacity << 1;
    if (newCapacity > 2146435071U)
      newCapacity = 2146435071U;
    int capacity = (int) newCapacity;
    if (capacity < min)
      capacity = min;
    T[] newItems = new T[capacity];
    if (this._size > 0)
      System.Array.Copy(this._items, 0, newItems, 0, this._size);
    this._items = newItems;
  }

  /// <summary>
  /// Every empty StructList of the same T shares this array. It is replaced by a new array the
  /// first time the list grows.
  /// </summary>
  private static readonly T[] s_emptyArray = new T[0];

  /// <summary>
  /// Lets Array.Sort order integer keys by comparing the items at those indices of the array.
  /// </summary>
  private class ComparisonSorter : IComparer<int>
  {
    private readonly T[] Array;
    private readonly ComparisonFunc<T> Comparison;

    internal ComparisonSorter(T[] array, ComparisonFunc<T> comparison)
    {
      this.Array = array;
      this.Comparison = comparison;
    }

    public int Compare(int x, int y) => this.Comparison(in this.Array[x], in this.Array[y]);
  }

  /// <summary>
  /// Lets Array.Sort order integer keys through an IStructComparer, in the same way as
  /// ComparisonSorter.
  /// </summary>
  private class ComparerSorter : IComparer<int>
  {
    private readonly T[] Array;
    private readonly IStructComparer<T> Comparer;

    internal ComparerSorter(T[] array, IStructComparer<T> comparer)
    {
      this.Array = array;
      this.Comparer = comparer;
    }

    public int Compare(int x, int y) => this.Comparer.Compare(in this.Array[x], in this.Array[y]);
  }
}
