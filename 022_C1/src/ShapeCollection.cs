using System.Collections;
using System;

/// <summary>
/// Ordered list of the shapes on one worksheet. Lookups go by each shape's Index value, not by
/// position.
/// </summary>
internal class ShapeCollection : IEnumerable {
    #region ** IEnumerable
    IEnumerator IEnumerable.GetEnumerator() {
        return _list.GetEnumerator();
    }
    #endregion

    #region ** Properties
    /// <summary>
    /// Gets the <see cref="ShapeBase"/> located at the specified index.
    /// </summary>
    /// <value>Shape to look for.</value>
    public ShapeBase this[int index] {
        get { return _list[index]; }
    }
    /// <summary>
    /// Gets the number of items this collection contains.
    /// </summary>
    public int Count {
        get { return _list.Count; }
    }
    /// <summary>
    /// Gets the <see cref="Worksheet"/> this collection lives in.
    /// </summary>
    public Worksheet Sheet {
        get { return _sheet; }
    }
    #endregion

    #region ** Methods
    /// <summary>
    /// Gets a value indicating whether this <see cref="ShapeCollection"/>
    /// contains the specified <paramref name="shape"/>.
    /// </summary>
    /// <param name="shape">Shape to check.</param>
    /// <returns>True if this collection contains the shape provided, false otherwise.</returns>
    public bool Contains(ShapeBase shape) {
        // Membership is decided by Index value, so a different shape object with the same Index
        // also counts as contained.
        return (Contains(shape.Index));
    }
    /// <summary>
    /// Gets a value indicating whether this <see cref="ShapeCollection"/>
    /// contains the specified <paramref name="id"/>.
    /// </summary>
    /// <param name="id">Unique identification of the shape in question.</param>
    /// <returns>True if this collection contains the shape provided, false otherwise.</returns>
    public bool Contains(int id) {
        return (IndexOf(id) != -1);
    }
    /// <summary>
    /// Gets the zero-based index of the specified <paramref name="shape"/>.
    /// </summary>
    /// <param name="shape">Shape to look for.</param>
    /// <returns>The zero-based index of shape if found, -1 otherwise.</returns>
    public int IndexOf(ShapeBase shape) {
        return IndexOf(shape.Index);
    }
    /// <summary>
    /// Gets the zero-based index of a <see cref="ShapeBase"/> with the specified Id.
    /// </summary>
    /// <param name="id">Unique identification of the shape in question.</param>
    /// <returns>The  zero-based index of the shape if found, -1 otherwise.</returns>
    public int IndexOf(int id) {
        // Linear scan that returns the first match. With duplicate Index values, the later shapes
        // are never found.
        for (int i = 0; i < _list.Count; i++) {
            if (this[i].Index == id)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Removes the specified <paramref name="shape"/> from this collection.
    /// </summary>
    /// <param name="shape">Shape to remove.</param>
    /// <returns>True if the operation succeeded.</returns>
    public bool Remove(ShapeBase shape) {
        if (shape == null) return false;
        return Remove(shape.Index);
    }
    /// <summary>
    /// Removes a shape with the specified Id from this collection.
    /// </summary>
    /// <param name="id">Unique identification of the shape to remove.</param>
    /// <returns>True if the operation succeeded.</returns>
    public bool Remove(int id) {
        int i = this.IndexOf(id);
        // An Index that is not found returns false instead of throwing.
        if (i < 0) return false;
        _list.RemoveAt(i);
        return true;
    }
    /// <summary>
    /// Adds a <paramref name="shape"/> to this collection.
    /// </summary>
    /// <param name="shape">Shape to add.</param>
    /// <returns>The shape provided after it has been added successfully, or null if an error occurred.</returns>
    public ShapeBase Add(ShapeBase shape) {
        return Insert(_list.Count, shape);
    }
    /// <summary>
    /// Inserts a <paramref name="shape"/> into this collection at the specified <paramref name="index"/>.
    /// </summary>
    /// <param name="index">Zero-based index to insert the shape at.</param>
    /// <param name="shape">Shape to insert into this collection.</param>
    /// <returns>The shape provided after it has been added successfully, or null if an error occurred.</returns>
    public virtual ShapeBase Insert(int index, ShapeBase shape) {
        // A shape whose IsVisible is true is silently refused, and null is returned.
        if (shape.IsVisible)
            return null;
        // The duplicate check only runs for a shape that already has an Owner; otherwise the same
        // shape may be inserted twice.
        if ((shape.Owner != null) && (this.Contains(shape)))
            throw new ArgumentException(C1.C1Excel.Strings.ShapeAlreadyInSheet);
        // Insert takes the shape over for this sheet, replacing any earlier Sheet.
        shape.Sheet = this._sheet;
        _list.Insert(index, shape);
        return shape;
    }
    internal void RemoveAt(int index) {
        _list.RemoveAt(index);
    }
    internal ShapeCollection CloneFor(Worksheet sheet) {
        ShapeCollection clone = new ShapeCollection(sheet);
        foreach (ShapeBase shape in this) {
            // Each shape is duplicated rather than shared, so both sheets own separate objects.
            // Duplicates whose IsVisible is true are dropped by Add.
            clone.Add(shape.Duplicate());
        }
        return clone;
    }
    #endregion

    #region ** Initialization
    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeCollection"/> class.
    /// </summary>
    /// <param name="sheet">Worksheet to initialize with.</param>
    internal ShapeCollection(Worksheet sheet) {
        _sheet = sheet;
        _list = new System.Collections.Generic.List<ShapeBase>();
    }

    #endregion

    #region ** Fields

    // sheet of this collection
    private Worksheet _sheet;

    // shape list
    private System.Collections.Generic.List<ShapeBase> _list;

    #endregion
}
