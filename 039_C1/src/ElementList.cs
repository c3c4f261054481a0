/*
 * A typed list of layout elements that can also be handed out as an IList of the base
 * LayoutElement type, which is how Children returns it. CloneList and CopyListFrom deep-copy the
 * items through CreateEmpty plus CopyFrom and set each copy's parent. The base-typed interface
 * members forward to the typed List members after a cast. Any of them given an element of a
 * different subtype throws InvalidCastException.
 */
using System;
using System.Collections.Generic;

internal class ElementList<T> : List<T>, IList<LayoutElement> where T : LayoutElement
{
    public ElementList<T> CloneList(LayoutElement parent)
    {
        var result = new ElementList<T>();
        result.CopyListFrom(this, parent);
        return result;
    }
    public void CopyListFrom(ElementList<T> source, LayoutElement parent)
    {
        // Clearing first makes the copy replace the current items rather than append to them.
        Clear();
        foreach (T item in source)
        {
            // The cast holds only while each subtype's CreateEmpty returns an instance of that
            // same subtype.
            T copy = (T)(item.CreateEmpty());
            copy.CopyFrom(item);
            copy.Parent = parent;
            Add(copy);
        }
    }
    #region IList<LayoutElement> Members
    int IList<LayoutElement>.IndexOf(LayoutElement item)
    {
        return IndexOf((T)item);
    }
    void IList<LayoutElement>.Insert(int index, LayoutElement item)
    {
        Insert(index, (T)item);
    }
    void IList<LayoutElement>.RemoveAt(int index)
    {
        RemoveAt(index);
    }
    LayoutElement IList<LayoutElement>.this[int index]
    {
        get
        {
            return this[index];
        }
        set
        {
            this[index] = (T)value;
        }
    }
    #endregion
    #region ICollection<LayoutElement> Members
    void ICollection<LayoutElement>.Add(LayoutElement item)
    {
        Add((T)item);
    }
    void ICollection<LayoutElement>.Clear()
    {
        Clear();
    }
    bool ICollection<LayoutElement>.Contains(LayoutElement item)
    {
        return Contains((T)item);
    }
    void ICollection<LayoutElement>.CopyTo(LayoutElement[] array, int arrayIndex)
    {
        // When the target array is in fact a T[], the typed copy is used. Otherwise items are
        // written one by one, so three items with arrayIndex 2 fill slots 2, 3 and 4.
        if (array is T[] typed)
        {
            CopyTo(typed, arrayIndex);
            return;
        }
        for (int i = 0; i < Count; i++)
        {
            array[arrayIndex + i] = this[i];
        }
    }
    int ICollection<LayoutElement>.Count
    {
        get
        {
            return Count;
        }
    }
    bool ICollection<LayoutElement>.IsReadOnly
    {
        get
        {
            return false;
        }
    }
    bool ICollection<LayoutElement>.Remove(LayoutElement item)
    {
        return Remove((T)item);
    }
    #endregion
    #region IEnumerable<LayoutElement> Members
    IEnumerator<LayoutElement> IEnumerable<LayoutElement>.GetEnumerator()
    {
        return (IEnumerator<LayoutElement>)GetEnumerator();
    }
    #endregion
    #region IEnumerable Members
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return (System.Collections.IEnumerator)GetEnumerator();
    }
    #endregion
}
