using System;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.FlexChart;
using C1.Chart;
using System.Collections.Generic;
using System.ComponentModel;

namespace C1.WPF.FlexReport.FlexChart
{
    public class SeriesCollection : C1.WPF.Document.NamedCollection<Series>
    {
    }
    public class Series : ChartNamedObject, IChartBinding, IChartAxis
    {
        private string _dataSourceName;
        private string _expression;
        private string[] _yExpressions;
        private ScriptStringValue _label;
        private ChartType? _chartType;
        private SeriesVisibility _visibility = SeriesVisibility.Visible;
        private ChartStyle _style;
        private ChartStyle _altStyle;
        private double _symbolSize = 150;
        private SymbolMarker _symbolMarker = SymbolMarker.Auto;
        private ChartStyle _symbolStyle;
        private ReportHyperlink _hyperlink;

        public Series()
        {
            // Label, styles and hyperlink are created once here and owned by this series. The
            // Label setter copies into this instance rather than replacing it.
            _label = new ScriptStringValue() { Owner = this };
            _style = new ChartStyle(this);
            _altStyle = new ChartStyle(this);
            _symbolStyle = new ChartStyle(this);
            _hyperlink = new ReportHyperlink { Owner = this };
        }

        internal bool ShouldSerializeDataSourceName()
        {
            return !string.IsNullOrEmpty(_dataSourceName);
        }

        internal bool ShouldSerializeXExpression()
        {
            return !string.IsNullOrEmpty(_expression);
        }

        internal void ResetXExpression()
        {
            _expression = null;
        }

        internal bool ShouldSerializeYExpressions()
        {
            return _yExpressions != null && _yExpressions.Length > 0;
        }

        internal void ResetYExpressions()
        {
            _yExpressions = null;
        }

        internal bool ShouldSerializeChartType()
        {
            return _chartType != null;
        }

        internal void ResetChartType()
        {
            _chartType = null;
        }

        internal bool ShouldSerializeStyle()
        {
            return _style.ShouldSerialize();
        }

        internal void ResetStyle()
        {
            _style.Reset();
        }

        internal bool ShouldSerializeAltStyle()
        {
            return _altStyle.ShouldSerialize();
        }

        internal void ResetAltStyle()
        {
            _altStyle.Reset();
        }

        internal bool ShouldSerializeSymbolStyle()
        {
            return _symbolStyle.ShouldSerialize();
        }

        internal void ResetSymbolStyle()
        {
            _symbolStyle.Reset();
        }

        internal bool ShouldSerializeHyperlink()
        {
            return _hyperlink.ShouldSerialize();
        }

        internal void ResetHyperlink()
        {
            _hyperlink.Reset();
        }

        internal override IC1PropsTable GetPropsTable()
        {
            return ReportPropsTable;
        }

        /// <summary>
        /// Attach resets the label's evaluation and refreshes the hyperlink. Detach invalidates the
        /// label's value and prepares the hyperlink for saving.
        /// </summary>
        internal virtual void Attach()
        {
            _label.ResetEvaluation();
            _hyperlink.RefreshAll();
        }

        internal virtual void Detach()
        {
            _label.InvalidateValue();
            _hyperlink.PrepareForSave();
        }

        protected override void SetOwner(object value)
        {
            base.SetOwner(value);
            // A series that is not inside a chart field's SeriesCollection gets a null font parent
            // for all three styles.
            FontHolder font = Field == null ? null : Field.Font;
            _style.Font.Parent = font;
            _altStyle.Font.Parent = font;
            _symbolStyle.Font.Parent = font;
        }

        #region properties

        /// <summary>Gets the <see cref="FlexChartFieldBase"/> that owns this <see cref="Series"/>.</summary>
        public override FlexChartFieldBase Field
        {
            get
            {
                // Field resolves only through a SeriesCollection whose owner is a
                // FlexChartFieldBase. Any other owner yields null.
                var owner = Owner as SeriesCollection;
                return owner?.Owner as FlexChartFieldBase;
            }
        }

        /// <summary>
        /// Name of DataSource that will be used for Data.
        /// </summary>
        public string DataSourceName
        {
            get { return _dataSourceName; }
            set
            {
                if (_dataSourceName != value)
                {
                    _dataSourceName = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>Gets or sets the X expression for this <see cref="Series"/>.</summary>
        /// <remarks>It is bindable with strings and expressions, i.e. "Price".</remarks>
        public string XExpression
        {
            get { return _expression; }
            set
            {
                if (_expression != value)
                {
                    _expression = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating that Y or YExpressions supplied.
        /// </summary>
        public bool HasYExpressions
        {
            get
            {
                return _yExpressions != null && _yExpressions.Length > 0;
            }
        }

        /// <summary>
        /// Gets or sets the Y or YExpressions of this <see cref="Series"/>.
        /// </summary>
        /// <remarks>It is an array with multiple values, i.e: "Expr1", "Expr2",...; its first four items are also available as YExpression, Y1Expression, Y2Expression and Y3Expression.</remarks>
        public string[] YExpressions
        {
            get { return _yExpressions; }
            set
            {
                if (_yExpressions != value)
                {
                    _yExpressions = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the Y expression for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>It is bindable with strings and expressions, i.e. "Price".</remarks>
        public string YExpression
        {
            get { return GetYExpression(0); }
            set { SetYExpression(0, value); }
        }

        /// <summary>
        /// Gets or sets the Y1 expression for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>It is bindable with strings and expressions, i.e. "Price".</remarks>
        public string Y1Expression
        {
            get { return GetYExpression(1); }
            set { SetYExpression(1, value); }
        }

        /// <summary>
        /// Gets or sets the Y2 expression for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>It is bindable with strings and expressions, i.e. "Price".</remarks>
        public string Y2Expression
        {
            get { return GetYExpression(2); }
            set { SetYExpression(2, value); }
        }

        /// <summary>
        /// Gets or sets the Y3 expression for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>It is bindable with strings and expressions, i.e. "Price".</remarks>
        public string Y3Expression
        {
            get { return GetYExpression(3); }
            set { SetYExpression(3, value); }
        }

        private string GetYExpression(int index)
        {
            // An index past the end returns null rather than throwing, so Y3Expression reads as
            // null when only two Y expressions exist.
            return _yExpressions != null && _yExpressions.Length > index ? _yExpressions[index] : null;
        }

        /// <summary>
        /// Grows the array to exactly index + 1 slots and keeps the existing entries, so setting
        /// Y2Expression on a null array gives a length of 3 with slots 0 and 1 left null.
        /// </summary>
        private void SetYExpression(int index, string value)
        {
            if (_yExpressions == null)
            {
                _yExpressions = new string[index + 1];
            }
            else if (index >= _yExpressions.Length)
            {
                string[] tmp = new string[index + 1];
                for (int i = 0; i < _yExpressions.Length; i++)
                {
                    tmp[i] = _yExpressions[i];
                }
                _yExpressions = tmp;
            }
            // A change is raised only when the slot's value actually differs. Growing the array
            // alone raises nothing, although the longer array is kept.
            if (_yExpressions[index] != value)
            {
                _yExpressions[index] = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Label for this <see cref="Series"/>.</summary>
        public ScriptStringValue Label
        {
            get { return _label; }
            set
            {
                // The same instance is skipped. A different one is copied in, and a change is
                // raised only when TryAssignFrom reports success.
                if (_label == value)
                {
                    return;
                }
                if (_label.TryAssignFrom(value))
                {
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Gets the Style for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>
        /// You use this property to customize <b>Fill color, Stroke, StrokeThickness</b> of this <see cref="Series"/>.
        /// </remarks>
        public ChartStyle Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Gets the AltStyle for this <see cref="Series"/>.
        /// </summary>
        /// <remarks>
        /// You use this property to customize <b>Fill color, Stroke, StrokeThickness</b> of this <see cref="Series"/>.
        /// </remarks>
        public ChartStyle AltStyle
        {
            get { return _altStyle; }
        }

        /// <summary>Gets or sets the type of this <see cref="Series"/>.</summary>
        public ChartType? ChartType
        {
            get { return _chartType; }
            set
            {
                if (_chartType == value)
                {
                    return;
                }
                _chartType = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Gets or sets a value that determines whether this <see cref="Series"/> is visible.</summary>
        [DefaultValue(SeriesVisibility.Visible)]
        public SeriesVisibility Visibility
        {
            get { return _visibility; }
            set
            {
                if (_visibility == value)
                {
                    return;
                }
                _visibility = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the Style for Symbols.
        /// </summary>
        /// <remarks>
        /// You use this property to customize <b>Fill color, Stroke, StrokeThickness</b> of Symbols.
        /// </remarks>
        public ChartStyle SymbolStyle
        {
            get { return _symbolStyle; }
        }

        /// <summary>Gets or sets the size of symbols.</summary>
        [DefaultValue(150.0)]
        public double SymbolSize
        {
            get { return _symbolSize; }
            set
            {
                if (_symbolSize == value)
                {
                    return;
                }
                _symbolSize = value;
                OnPropertyChanged();
            }
        }

        /// <summary>Gets or sets the shape of the symbols used to mark each point.</summary>
        [DefaultValue(SymbolMarker.Auto)]
        public SymbolMarker SymbolMarker
        {
            get { return _symbolMarker; }
            set
            {
                if (_symbolMarker == value)
                {
                    return;
                }
                _symbolMarker = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Gets the <see cref="ReportHyperlink"/> for this <see cref="Series"/>.
        /// </summary>
        public ReportHyperlink Hyperlink
        {
            get
            {
                return _hyperlink;
            }
            // The setter ignores every value, so Hyperlink always returns the instance created in
            // the constructor.
            set
            {
                // prevent Hyperlink from being set to null
                // default value is set in ctor
            }
        }

        /// <summary>
        /// Any change inside one of the owned styles is surfaced as a property change on the
        /// series.
        /// </summary>
        void IChartBinding.OnObjectChanged(object style)
        {
            OnPropertyChanged();
        }

        ReportScriptContext IChartBinding.ActiveReport
        {
            get { return ParentReport?.ScriptContext; }
        }

        #region serialization

        /// <summary>Copies any object properties to another object.</summary>
        internal class SeriesProps<T> : ChartNamedObject.PropsTable<T> where T : Series
        {
            #region props names
            private const string YEXPRESSIONS = "YExpressions";
            private const string DATASOURCE = "DataSourceName";
            private const string EXPRESSION = "XExpression";
            private const string LABEL = "Label";
            private const string CHARTTYPE = "ChartType";
            private const string VISIBILITY = "Visibility";
            private const string SYMBOLSIZE = "SymbolSize";
            private const string SYMBOLMARKER = "SymbolMarker";
            private const string STYLE = "Style";
            private const string ALTSTYLE = "AltStyle";
            private const string SYMBOLSTYLE = "SymbolStyle";
            private const string HYPERLINK = "Hyperlink";
            #endregion
            public SeriesProps()
            {
                // The array is written only when it is non-empty. A read always replaces it with a
                // fresh array built from the stored items.
                RegisterProp(YEXPRESSIONS, (b, o) => { if (o._yExpressions != null && o._yExpressions.Length > 0) b.WriteCollection(YEXPRESSIONS, o._yExpressions, false, false, false); }, (b, o) => { var list = new List<string>(); b.ReadCollection(list, null); o._yExpressions = list.ToArray(); });
                RegisterProp(DATASOURCE, (b, o) => { b.WriteIfNotNullOrEmpty(DATASOURCE, o._dataSourceName); }, (b, o) => o._dataSourceName = b.ReadString());
                RegisterProp(EXPRESSION, (b, o) => { b.WriteIfNotNullOrEmpty(EXPRESSION, o._expression); }, (b, o) => o._expression = b.ReadString());
                // Label, the three styles and the hyperlink are read into the instances created in
                // the constructor, so those instances never change identity.
                RegisterProp(LABEL, (b, o) => { if (o._label.ShouldSerialize(null)) b.WriteObject(LABEL, o._label); }, (b, o) => b.ReadObject(o._label));
                RegisterProp(CHARTTYPE, (b, o) => { if (o.ShouldSerializeChartType()) b.WriteNullableEnum(CHARTTYPE, o._chartType); }, (b, o) => o._chartType = b.ReadNullableEnum<ChartType>());
                // Visibility, SymbolSize and SymbolMarker pass their constructor defaults
                // (Visible, 150, Auto) as the skip value. Changing a field initializer without
                // changing the value here breaks that match.
                RegisterProp(VISIBILITY, (b, o) => b.WriteEnum(VISIBILITY, o._visibility, SeriesVisibility.Visible), (b, o) => o._visibility = b.ReadEnum<SeriesVisibility>());
                RegisterProp(SYMBOLSIZE, (b, o) => b.WriteDouble(SYMBOLSIZE, o._symbolSize, 150d), (b, o) => o._symbolSize = b.ReadDouble());
                RegisterProp(SYMBOLMARKER, (b, o) => b.WriteEnum(SYMBOLMARKER, o._symbolMarker, SymbolMarker.Auto), (b, o) => o._symbolMarker = b.ReadEnum<SymbolMarker>());
                RegisterProp(STYLE, (b, o) => { if (o.ShouldSerializeStyle()) b.WriteObject(STYLE, o._style); }, (b, o) => b.ReadObject(o._style));
                RegisterProp(ALTSTYLE, (b, o) => { if (o.ShouldSerializeAltStyle()) b.WriteObject(ALTSTYLE, o._altStyle); }, (b, o) => b.ReadObject(o._altStyle));
                RegisterProp(SYMBOLSTYLE, (b, o) => { if (o.ShouldSerializeSymbolStyle()) b.WriteObject(SYMBOLSTYLE, o._symbolStyle); }, (b, o) => b.ReadObject(o._symbolStyle));
                RegisterProp(HYPERLINK, (b, o) => { if (o.ShouldSerializeHyperlink()) b.WriteObject(HYPERLINK, o._hyperlink); }, (b, o) => b.ReadObject(o._hyperlink));
            }
        }

        /// <summary>
        /// One shared table per type. TrendLine hides this with its own table and overrides
        /// GetPropsTable.
        /// </summary>
        private static readonly SeriesProps<Series> ReportPropsTable = new SeriesProps<Series>();

        #endregion

        #region Copying
        /// <summary>Called by Clone methods, returns instance of the same class that is parent for this object.</summary>
        public override object CreateSame()
        {
            return new Series();
        }

        /// <summary>Copies properties of argument to current object.</summary>
        /// <param name="source"></param>
        public override void AssignFrom(object source)
        {
            Series s = source as Series;
            if (s == null)
            {
                return;
            }
            // The Y array is cloned so that the two series do not share slots. Editing one series
            // through SetYExpression would otherwise change the other.
            _yExpressions = s._yExpressions == null ? null : (string[])s._yExpressions.Clone();
            _dataSourceName = s._dataSourceName;
            _expression = s._expression;
            // Reference-typed members are copied into this object's own instances rather than
            // replaced, which keeps each instance's Owner pointing at this series.
            _label.AssignFrom(s._label);
            _chartType = s._chartType;
            _visibility = s._visibility;
            _symbolSize = s._symbolSize;
            _symbolMarker = s._symbolMarker;
            _style.AssignFrom(s._style);
            _altStyle.AssignFrom(s._altStyle);
            _symbolStyle.AssignFrom(s._symbolStyle);
            _hyperlink.AssignFrom(s._hyperlink);
        }

        /// <summary>
        /// Copies <see cref="Series"/> properties to destination object.
        /// </summary>
        /// <param name="dst"></param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void CopyTo(C1.WPF.Document.FlexChart.Series dst)
        {
            dst.ChartType = _chartType;
            _style.CopyTo(dst.Style);
            _altStyle.CopyTo(dst.AltStyle);
            _symbolStyle.CopyTo(dst.SymbolStyle);
            dst.SymbolMarker = _symbolMarker;
            dst.SymbolSize = _symbolSize;
            dst.Visibility = _visibility;
        }
        #endregion
    }
}
