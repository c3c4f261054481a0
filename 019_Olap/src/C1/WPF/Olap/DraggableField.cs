using System;
using C1.Olap;

namespace C1.WPF.Olap
{
    /// <summary>
    /// A field of an OLAP cube, shown in the panel's cube tree: its kind decides the areas it may be dropped in
    /// (measures and KPIs only in Values, hierarchies and attributes not in Values).
    /// </summary>
    public class DraggableField : C1OlapField
    {
        /// <summary>
        /// Initializes a cube field of the given kind.
        /// </summary>
        public DraggableField(string name, Type type, DimensionType dataType)
            : base(name, type)
        {
            DataType = dataType;
            CanDrag = true;
        }

        /// <summary>
        /// Gets the kind of cube field.
        /// </summary>
        public DimensionType DataType { get; private set; }

        /// <summary>
        /// Gets or sets whether the field can be dragged (folders of the cube tree cannot).
        /// </summary>
        public bool CanDrag { get; set; }
    }
}
