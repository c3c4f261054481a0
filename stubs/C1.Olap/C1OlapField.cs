// Stand-in for the pivot engine's field (C1.Olap.C1OlapField): a column of the source with its caption, format,
// aggregate, weight, width, filter and styles, and the area list it sits in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace C1.Olap
{
    /// <summary>
    /// A field of the pivot engine.
    /// </summary>
    public class C1OlapField : INotifyPropertyChanged
    {
        string _caption, _format;
        Subtotal _subtotal;
        C1OlapField _weightField;
        internal C1OlapEngine _engine;
        internal PropertyDescriptor _property;

        /// <summary>
        /// Initializes a field over a source column or property.
        /// </summary>
        public C1OlapField(string name, Type type)
        {
            Name = name;
            Type = type;
            Width = -1;
            _format = string.Empty;
            _subtotal = NumericTypes.IsNumber(type) ? Subtotal.Sum : Subtotal.Count;
            Filter = new C1OlapFilter(this);
            Style = new C1OlapFieldStyle();
            StyleHigh = new C1OlapConditionalFieldStyle(true);
            StyleLow = new C1OlapConditionalFieldStyle(false);
        }

        /// <summary>Gets the engine that owns the field.</summary>
        public C1OlapEngine OlapEngine
        {
            get { return _engine; }
        }

        /// <summary>Gets the name of the source column or property.</summary>
        public string Name { get; private set; }

        /// <summary>Gets the type of the field's values.</summary>
        public Type Type { get; private set; }

        /// <summary>Gets or sets the caption; null gives back the name.</summary>
        public string Caption
        {
            get { return _caption ?? Name; }
            set { _caption = value; OnChanged("Caption"); }
        }

        /// <summary>Gets or sets the .NET format of the field's values.</summary>
        public string Format
        {
            get { return _format; }
            set { _format = value ?? string.Empty; OnChanged("Format"); }
        }

        /// <summary>Gets or sets the aggregate the field shows as a value field.</summary>
        public Subtotal Subtotal
        {
            get { return _subtotal; }
            set { _subtotal = value; OnChanged("Subtotal"); }
        }

        /// <summary>Gets or sets the field whose values weigh this one's, or null.</summary>
        public C1OlapField WeightField
        {
            get { return _weightField; }
            set { _weightField = value; OnChanged("WeightField"); }
        }

        /// <summary>Gets or sets the column width in the grid, or -1 for the default.</summary>
        public int Width { get; set; }

        /// <summary>Gets the field's filter.</summary>
        public C1OlapFilter Filter { get; private set; }

        /// <summary>Gets the style of the field's value cells.</summary>
        public C1OlapFieldStyle Style { get; private set; }

        /// <summary>Gets the style of value cells above a threshold.</summary>
        public C1OlapConditionalFieldStyle StyleHigh { get; private set; }

        /// <summary>Gets the style of value cells below a threshold.</summary>
        public C1OlapConditionalFieldStyle StyleLow { get; private set; }

        /// <summary>Gets the area list (rows, columns, values or filter) that holds the field, or null.</summary>
        public C1OlapFieldList ParentList { get; internal set; }

        /// <summary>
        /// Gets or sets whether the field is in an area: clearing removes it, setting places it in the values
        /// (numbers) or the rows.
        /// </summary>
        public bool IsActive
        {
            get { return ParentList != null; }
            set
            {
                if (value == IsActive || _engine == null)
                    return;
                if (value)
                    (NumericTypes.IsNumber(Type) ? _engine.ValueFields : _engine.RowFields).Add(this);
                else
                    ParentList.Remove(this);
            }
        }

        /// <summary>
        /// Gets the distinct values of the field in the source, sorted.
        /// </summary>
        public IList Values
        {
            get { return _engine == null ? new object[0] : _engine.GetDistinctValues(this); }
        }

        /// <summary>
        /// Gets the caption shown in headers.
        /// </summary>
        public string GetCaption()
        {
            return Caption;
        }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        public override string ToString()
        {
            return Caption;
        }

        internal object GetValue(object item)
        {
            object value = _property == null ? null : _property.GetValue(item);
            return value == DBNull.Value ? null : value;
        }

        internal string FormatValue(object value)
        {
            if (value == null)
                return string.Empty;
            var f = value as IFormattable;
            return f != null && !string.IsNullOrEmpty(_format)
                ? f.ToString(_format, CultureInfo.CurrentUICulture)
                : value.ToString();
        }

        internal void OnChanged()
        {
            OnChanged("Filter");
        }

        void OnChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            if (_engine != null && ParentList != null)
                _engine.Update();
        }

        internal void OnListChanged()
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs("IsActive"));
        }

        /// <summary>Fires when a property of the field changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Tells numeric types, for the fields' default aggregate.
    /// </summary>
    internal static class NumericTypes
    {
        /// <summary>
        /// Gets whether a type (or the type under a nullable) is a number.
        /// </summary>
        internal static bool IsNumber(Type type)
        {
            if (type == null)
                return false;
            type = Nullable.GetUnderlyingType(type) ?? type;
            var tc = Type.GetTypeCode(type);
            return tc >= TypeCode.SByte && tc <= TypeCode.Decimal;
        }
    }
}
