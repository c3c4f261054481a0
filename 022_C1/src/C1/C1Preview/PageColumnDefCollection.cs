namespace C1.C1Preview
{
  using System;
  using System.Collections;
  using System.Windows;

  /// <summary>
  /// Represents the collection of the page columns.
  /// </summary>
  [Serializable]
  public class PageColumnDefCollection : CollectionBase
  {
    /// <summary>
    /// The constructor is internal, so instances are only created from within this assembly.
    /// </summary>
    internal PageColumnDefCollection()
    {
    }

    /// <summary>
    /// Adds new element of the column defition collection.
    /// </summary>
    /// <param name="pageColumnDef">PageColumDef object definition.</param>
    /// <returns>Index of the added object.</returns>
    public int Add(PageColumnDef pageColumnDef)
    {
      // Writing to InnerList directly skips the CollectionBase OnInsert/OnValidate hooks, so a
      // null element is accepted and no type check runs.
      this.InnerList.Add(pageColumnDef);
      // The index is the last position because Add always appends.
      return this.InnerList.Count - 1;
    }

    /// <summary>
    /// Adds new element of the column defition collection.
    /// </summary>
    /// <param name="columnWidth">Column width value.</param>
    /// <param name="columnSpacing">Column spacing value.</param>
    /// <returns>Index of the added object.</returns>
    public int Add(Unit columnWidth, Unit columnSpacing)
    {
      return this.Add(new PageColumnDef(columnWidth, columnSpacing));
    }

    /// <summary>
    /// Adds new element of the column defition collection.
    /// </summary>
    /// <returns>Index of the added object.</returns>
    public int Add()
    {
      return this.Add(new PageColumnDef());
    }

    /// <summary>
    /// Inserts the new element of the column defintion
    /// collection at a specified index.
    /// </summary>
    /// <param name="index">Insertion index.</param>
    /// <param name="pageColumnDef">PageColumnDef definition.</param>
    public void Insert(int index, PageColumnDef pageColumnDef)
    {
      InnerList.Insert(index, pageColumnDef);
    }

    /// <summary>
    /// Removes the element from the collection.
    /// </summary>
    /// <param name="pageColumnDef">Object being removed.</param>
    public void Remove(PageColumnDef pageColumnDef)
    {
      // Removal also goes through InnerList, so an element that is not present is ignored without
      // an exception, and only the first matching occurrence is removed.
      this.InnerList.Remove(pageColumnDef);
    }

    /// <summary>
    /// Returns the index of the PageColumnDef element.
    /// </summary>
    /// <param name="pageColumnDef">Object being searched for in the collection.</param>
    /// <returns>Zero based index of the element or -1 if element is not found.</returns>
    public int IndexOf(PageColumnDef pageColumnDef)
    {
      return this.InnerList.IndexOf(pageColumnDef);
    }

    /// <summary>
    /// Compares two <see cref="PageColumnDefCollection"/> instances.
    /// </summary>
    /// <param name="other">Other <see cref="PageColumnDefCollection"/> object to compare
    /// with the current instance.</param>
    /// <returns>true if both <see cref="PageColumnDefCollection"/> objects contain
    /// identical sets of <see cref="PageColumnDef"/> elements and
    /// false otherwise.</returns>
    public bool Compare(PageColumnDefCollection other)
    {
      // Order matters: columns are matched by position, so the same columns in a different order
      // compare as not equal. A differing count returns false before any element is compared.
      if (this.Count != other.Count)
      {
        return false;
      }

      for (int i = 0; i < this.Count; i++)
      {
        // Equality of each pair is decided by PageColumnDef.Compare, not by reference, so distinct
        // objects with matching values still count as identical.
        if (!this[i].Compare(other[i]))
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns the collection element with the given zero based index.
    /// </summary>
    public PageColumnDef this[int index] {
      // The cast assumes every stored element is a PageColumnDef; an index outside 0..Count-1
      // throws ArgumentOutOfRangeException.
      get { return (PageColumnDef)InnerList[index];}
      set { InnerList[index]= value; }
    }

  }
}
