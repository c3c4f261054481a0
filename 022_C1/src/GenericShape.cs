/*
 * Keeps a shape's option records as an uninterpreted map of ushort ids to int values. ReadOptions
 * copies every incoming record into it, and WriteOptions copies them all back out unchanged. The
 * shape type stays None until SetShapeType sets it.
 */
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using C1.C1Excel;
using Drawing = System.Drawing;

internal class GenericShape : ShapeBase {
    Dictionary<ushort, int> _rec;
    C1.C1Excel.ShapeType _shapeType;
    Dictionary<ComplexPropertyKey, byte[]> _complexProperties;
    internal GenericShape()
        : this(null) {
    }
    internal GenericShape(Worksheet sheet)
        : base(sheet) {
        _rec = new Dictionary<ushort, int>();
        _complexProperties = new Dictionary<ComplexPropertyKey, byte[]>();
        _shapeType = C1.C1Excel.ShapeType.None;
    }
    /// <summary>
    /// True only when no option records are held; ShapeCollection.Insert returns null instead of
    /// adding such a shape.
    /// </summary>
    public override bool IsVisible { get { return _rec.Count == 0; } }
    /// <summary>
    /// Dictionary of raw option records of this shape.
    /// </summary>
    internal Dictionary<ushort, int> RawProperties {
        get { return _rec; }
    }
    internal override C1.C1Excel.ShapeType Kind {
        get { return _shapeType; }
    }
    internal override bool IsGroup {
        get {
            switch (Kind) {
                case C1.C1Excel.ShapeType.Rectangle:
                case C1.C1Excel.ShapeType.RoundRectangle:
                case C1.C1Excel.ShapeType.TextBox:
                    return true;
            }
            return false;
        }
    }
    internal byte[] BlobData { get; set; }
    internal Dictionary<ComplexPropertyKey, byte[]> ComplexProperties {
        get { return _complexProperties; }
    }
    internal void SetShapeType(C1.C1Excel.ShapeType shapeType) {
        _shapeType = shapeType;
    }
    protected internal override IDictionary ReadOptions(IDictionary data) {
        Dictionary<ushort, int> processed = new Dictionary<ushort, int>();

        _rec.Clear();
        foreach (ushort key in data.Keys) {
            _rec.Add(key, (int)data[key]);
        }

        // The returned map is always empty, so no record is reported back as unhandled. Keys must
        // be ushort and values int, or the casts throw.
        return processed;
    }
    protected internal override void WriteOptions(IDictionary data) {
        foreach (ushort key in _rec.Keys) {
            data.Add(key, _rec[key]);
        }
    }
}
