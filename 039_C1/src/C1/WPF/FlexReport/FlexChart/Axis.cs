/*
 * Holds the settings of one axis of a report chart field and moves them between three places: the
 * report's serialized form, another Axis, and the document-level chart axis. One static property
 * table, built once, maps a key for each setting to a delegate that writes it and one that reads
 * it back, and GetPropsTable hands that table to the serializer. The constructor sets the four
 * settings whose defaults come from overridable methods and creates four ChartStyle objects that
 * are never replaced afterwards. Serialization, ResetAll, AssignFrom and CopyTo all work on those
 * same style instances in place. Public setters raise a change notification only when the stored
 * value actually changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using C1.Chart;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// Defines the appearance of a <see cref="FlexChartField"/> axis.
    /// </summary>
    public class Axis : ChartObject, IChartAxis
    {
        #region c1 serialization

        /// <summary>
        /// Shared by every Axis instance, so a property registered in this table is known to the
        /// serializer for all axes, including instances created by CreateSame.
        /// </summary>
        static readonly C1PropsTable<Axis> s_c1Props = new AxisPropsTable();
        /// <summary>
        /// Each RegisterProp call pairs a key with a delegate that writes the matching private
        /// field and a delegate that reads the stored value back into that field.
        /// </summary>
        private class AxisPropsTable : C1PropsTable<Axis>
        {
            #region constant

            /// <summary>
            /// These strings name the entries in the serialized output. Renaming one means values
            /// saved under the old name are no longer matched on load.
            /// </summary>
            internal const string OriginKey = "Origin";
            internal const string MinKey = "Min";
            internal const string MaxKey = "Max";
            internal const string MajorUnitKey = "MajorUnit";
            internal const string MinorUnitKey = "MinorUnit";
            internal const string LogBaseKey = "LogBase";
            internal const string LabelAngleKey = "LabelAngle";
            internal const string ReversedKey = "Reversed";
            internal const string AxisLineKey = "AxisLine";
            internal const string LabelsKey = "Labels";
            internal const string MajorGridKey = "MajorGrid";
            internal const string MinorGridKey = "MinorGrid";
            internal const string FormatKey = "Format";
            internal const string TitleKey = "Title";
            internal const string LabelAlignmentKey = "LabelAlignment";
            internal const string MajorTickMarksKey = "MajorTickMarks";
            internal const string MinorTickMarksKey = "MinorTickMarks";
            internal const string PositionKey = "Position";
            internal const string OverlappingLabelsKey = "OverlappingLabels";
            internal const string StyleKey = "Style";
            internal const string MajorGridStyleKey = "MajorGridStyle";
            internal const string MinorGridStyleKey = "MinorGridStyle";
            internal const string TitleStyleKey = "TitleStyle";

            #endregion

            /// <summary>
            /// Settings with constant defaults pass that constant to the write call next to the
            /// value. The four settings whose defaults come from virtual methods test their
            /// ShouldSerialize helper instead. Strings and styles are checked on their own.
            /// </summary>
            public AxisPropsTable()
            {
                // Origin, Min, Max, MajorUnit, MinorUnit and LogBase all pair their value with a
                // NaN default constant. LabelAngle pairs its value with 0.
                RegisterProp(OriginKey, (x, y) => x.WriteDouble(OriginKey, y._origin, DefaultOrigin),
                (x, y) => y._origin = x.ReadDouble());

                RegisterProp(MinKey, (x, y) => x.WriteDouble(MinKey, y._min, DefaultMin),
                (x, y) => y._min = x.ReadDouble());

                RegisterProp(MaxKey, (x, y) => x.WriteDouble(MaxKey, y._max, DefaultMax),
                (x, y) => y._max = x.ReadDouble());

                RegisterProp(MajorUnitKey, (x, y) => x.WriteDouble(MajorUnitKey, y._majorUnit, DefaultMajorUnit),
                (x, y) => y._majorUnit = x.ReadDouble());

                RegisterProp(MinorUnitKey, (x, y) => x.WriteDouble(MinorUnitKey, y._minorUnit, DefaultMinorUnit),
                (x, y) => y._minorUnit = x.ReadDouble());

                RegisterProp(LogBaseKey, (x, y) => x.WriteDouble(LogBaseKey, y._logBase, DefaultLogBase),
                (x, y) => y._logBase = x.ReadDouble());

                RegisterProp(LabelAngleKey, (x, y) => x.WriteDouble(LabelAngleKey, y._labelAngle, DefaultLabelAngle),
                (x, y) => y._labelAngle = x.ReadDouble());

                RegisterProp(ReversedKey, (x, y) => x.WriteBool(ReversedKey, y._reversed, DefaultReversed),
                (x, y) => y._reversed = x.ReadBool());

                // AxisLine's default is DefaultAxisLine(), which a derived axis may override, so
                // no constant can be passed here. The explicit check writes the value only when it
                // differs from the default of the axis's actual type. Reading sets the field
                // whenever the key is present.
                RegisterProp(AxisLineKey, (x, y) =>
                     {
                         if (y.ShouldSerializeAxisLine())
                             x.WriteBool(AxisLineKey, y._axisLine);
                     },
                (x, y) => y._axisLine = x.ReadBool());

                RegisterProp(LabelsKey, (x, y) => x.WriteBool(LabelsKey, y._labels, DefaultLabels),
                (x, y) => y._labels = x.ReadBool());

                // Follows the AxisLine pattern because MajorGrid's default comes from the virtual
                // DefaultMajorGrid.
                RegisterProp(MajorGridKey, (x, y) =>
                    {
                        if (y.ShouldSerializeMajorGrid())
                            x.WriteBool(MajorGridKey, y._majorGrid);
                    },
                (x, y) => y._majorGrid = x.ReadBool());

                RegisterProp(MinorGridKey, (x, y) => x.WriteBool(MinorGridKey, y._minorGrid, DefaultMinorGrid),
                (x, y) => y._minorGrid = x.ReadBool());

                // Format and Title are written only when they hold text. A fresh axis starts with
                // null in both fields, which is the value they keep when no entry is read.
                RegisterProp(FormatKey, (x, y) => x.WriteIfNotNullOrEmpty(FormatKey, y._format),
                (x, y) => y._format = x.ReadString());

                RegisterProp(TitleKey, (x, y) => x.WriteIfNotNullOrEmpty(TitleKey, y._title),
                (x, y) => y._title = x.ReadString());

                RegisterProp(LabelAlignmentKey, (x, y) => x.WriteEnum(LabelAlignmentKey, y._labelAlignment, DefaultLabelAlignment),
                (x, y) => y._labelAlignment = x.ReadEnum<C1.Chart.AxisLabelAlignment>());

                // MajorTickMarks, and Position below, use the explicit check because their
                // defaults come from DefaultMajorTickMarks and DefaultPosition, which derived axes
                // can override.
                RegisterProp(MajorTickMarksKey, (x, y) =>
                     {
                         if (y.ShouldSerializeMajorTickMarks())
                             x.WriteEnum(MajorTickMarksKey, y._majorTickMarks);
                     },
                (x, y) => y._majorTickMarks = x.ReadEnum<C1.Chart.TickMark>());

                RegisterProp(MinorTickMarksKey, (x, y) => x.WriteEnum(MinorTickMarksKey, y._minorTickMarks, DefaultMinorTickMarks),
                (x, y) => y._minorTickMarks = x.ReadEnum<C1.Chart.TickMark>());

                RegisterProp(PositionKey, (x, y) =>
                    {
                        if (y.ShouldSerializePosition())
                            x.WriteEnum(PositionKey, y._position);
                    },
                (x, y) => y._position = x.ReadEnum<C1.Chart.Position>());

                RegisterProp(OverlappingLabelsKey, (x, y) => x.WriteEnum(OverlappingLabelsKey, y._overlappingLabels, DefaultOverlappingLabels),
                (x, y) => y._overlappingLabels = x.ReadEnum<C1.Chart.OverlappingLabels>());

                // A style is written only when its own ShouldSerialize reports a change. The read
                // delegate passes the existing ChartStyle to ReadObject and never reassigns the
                // field, so the instance returned by Style stays the same across a load.
                RegisterProp(StyleKey, (x, y) =>
                     {
                         if (y._style.ShouldSerialize())
                             x.WriteObject(StyleKey, y._style, false, false);
                     },
                (x, y) => x.ReadObject(y._style, null));

                // The major grid, minor grid and title styles follow the same write-if-changed,
                // read-into-existing-instance pattern as Style.
                RegisterProp(MajorGridStyleKey, (x, y) =>
                     {
                         if (y._majorGridStyle.ShouldSerialize())
                             x.WriteObject(MajorGridStyleKey, y._majorGridStyle, false, false);
                     },
                (x, y) => x.ReadObject(y._majorGridStyle, null));

                RegisterProp(MinorGridStyleKey, (x, y) =>
                     {
                         if (y._minorGridStyle.ShouldSerialize())
                             x.WriteObject(MinorGridStyleKey, y._minorGridStyle, false, false);
                     },
                (x, y) => x.ReadObject(y._minorGridStyle, null));

                RegisterProp(TitleStyleKey, (x, y) =>
                     {
                         if (y._titleStyle.ShouldSerialize())
                             x.WriteObject(TitleStyleKey, y._titleStyle, false, false);
                     },
                (x, y) => x.ReadObject(y._titleStyle, null));
            }
        }

        #endregion

        #region default values

        /// <summary>
        /// NaN is the default for the six numeric scale settings. ShouldSerialize tests each of
        /// these six fields against double.NaN directly rather than through these constants.
        /// </summary>
        internal const double DefaultOrigin = double.NaN;
        internal const double DefaultMin = double.NaN;
        internal const double DefaultMax = double.NaN;
        internal const double DefaultMajorUnit = double.NaN;
        internal const double DefaultMinorUnit = double.NaN;
        internal const double DefaultLogBase = double.NaN;
        /// <summary>
        /// For LabelAngle, Reversed, Labels and MinorGrid, the field initial values below equal
        /// these constants. Changing a constant here alters what the writer compares against, but
        /// not what a new axis starts with.
        /// </summary>
        internal const double DefaultLabelAngle = 0;
        internal const bool DefaultReversed = false;
        internal const bool DefaultLabels = true;
        internal const bool DefaultMinorGrid = false;
        /// <summary>
        /// No constants exist for AxisLine, MajorGrid, MajorTickMarks and Position. Their defaults
        /// are the virtual methods further down.
        /// </summary>
        internal const C1.Chart.AxisLabelAlignment DefaultLabelAlignment = C1.Chart.AxisLabelAlignment.Center;
        internal const C1.Chart.TickMark DefaultMinorTickMarks = C1.Chart.TickMark.None;
        internal const C1.Chart.OverlappingLabels DefaultOverlappingLabels = C1.Chart.OverlappingLabels.Auto;

        #endregion

        #region fields

        /// <summary>
        /// The setters, AssignFrom, ResetAll and the serializer delegates all write these fields.
        /// Only the setters raise change notifications.
        /// </summary>
        private double _origin = double.NaN;
        private double _min = double.NaN;
        private double _max = double.NaN;
        private double _majorUnit = double.NaN;
        private double _minorUnit = double.NaN;
        private double _logBase = double.NaN;
        private double _labelAngle;
        private bool _reversed;
        /// <summary>
        /// AxisLine, MajorGrid, MajorTickMarks and Position get their starting values in the
        /// constructor, from the overridable default methods, rather than from initializers here.
        /// </summary>
        private bool _axisLine;
        private bool _labels = true;
        private bool _majorGrid;
        private bool _minorGrid;
        private string _format;
        private string _title;
        private C1.Chart.AxisLabelAlignment _labelAlignment;
        private C1.Chart.TickMark _majorTickMarks;
        private C1.Chart.TickMark _minorTickMarks;
        private C1.Chart.Position _position;
        private C1.Chart.OverlappingLabels _overlappingLabels;
        /// <summary>
        /// The four ChartStyle fields are assigned only in the constructor. Every other member
        /// reads them or changes them in place.
        /// </summary>
        private ChartStyle _style;
        private ChartStyle _majorGridStyle;
        private ChartStyle _minorGridStyle;
        private ChartStyle _titleStyle;

        #endregion

        /// <summary>
        /// Requires a non-null field, whose Font seeds each of the four styles. The virtual default
        /// methods are called from here, so an override runs before the body of a derived class's
        /// constructor.
        /// </summary>
        internal Axis(FlexChartField field)
        {
            Owner = field;
            _axisLine = DefaultAxisLine();
            _majorTickMarks = DefaultMajorTickMarks();
            _position = DefaultPosition();
            _majorGrid = DefaultMajorGrid();
            // Each style gets its own instance, so changing the title style leaves the axis text
            // style and the grid styles untouched.
            _style = new ChartStyle(this, field.Font);
            _majorGridStyle = new ChartStyle(this, field.Font);
            _minorGridStyle = new ChartStyle(this, field.Font);
            _titleStyle = new ChartStyle(this, field.Font);
        }

        #region serialization

        #region should serialize and reset methods

        /// <summary>
        /// Null and empty are both treated as unset. For example, Format = "" gives false, just as
        /// null does.
        /// </summary>
        internal bool ShouldSerializeFormat()
        {
            return !string.IsNullOrEmpty(_format);
        }

        internal void ResetFormat()
        {
            _format = null;
        }

        internal bool ShouldSerializeTitle()
        {
            return !string.IsNullOrEmpty(_title);
        }

        internal void ResetTitle()
        {
            _title = null;
        }

        /// <summary>
        /// The style helpers delegate to ChartStyle. Reset is called on the existing object rather
        /// than replacing it, so references obtained earlier from Style or the other style
        /// properties stay attached to this axis.
        /// </summary>
        internal bool ShouldSerializeStyle()
        {
            return _style.ShouldSerialize();
        }

        internal void ResetStyle()
        {
            _style.Reset();
        }

        internal bool ShouldSerializeTitleStyle()
        {
            return _titleStyle.ShouldSerialize();
        }

        internal void ResetTitleStyle()
        {
            _titleStyle.Reset();
        }

        internal bool ShouldSerializeMajorGridStyle()
        {
            return _majorGridStyle.ShouldSerialize();
        }

        internal void ResetMajorGridStyle()
        {
            _majorGridStyle.Reset();
        }

        internal bool ShouldSerializeMinorGridStyle()
        {
            return _minorGridStyle.ShouldSerialize();
        }

        internal void ResetMinorGridStyle()
        {
            _minorGridStyle.Reset();
        }

        /// <summary>
        /// Compares against the virtual default, so the same Position value can be saved by one
        /// axis type and skipped by another. For example, Auto is skipped when DefaultPosition
        /// returns Auto, but written when an override returns any other value.
        /// </summary>
        internal bool ShouldSerializePosition()
        {
            return this._position != DefaultPosition();
        }

        /// <summary>
        /// Reset helpers assign the field directly, bypassing the property setter, so no change
        /// notification is raised.
        /// </summary>
        internal void ResetPosition()
        {
            this._position = DefaultPosition();
        }

        internal bool ShouldSerializeMajorGrid()
        {
            return this._majorGrid != DefaultMajorGrid();
        }

        internal void ResetMajorGrid()
        {
            this._majorGrid = DefaultMajorGrid();
        }

        internal bool ShouldSerializeMajorTickMarks()
        {
            return this._majorTickMarks != DefaultMajorTickMarks();
        }

        internal void ResetMajorTickMarks()
        {
            this._majorTickMarks = DefaultMajorTickMarks();
        }

        internal bool ShouldSerializeAxisLine()
        {
            return this._axisLine != DefaultAxisLine();
        }

        internal void ResetAxisLine()
        {
            this._axisLine = DefaultAxisLine();
        }

        #endregion

        /// <summary>
        /// True when any setting differs from its default. The checks mirror ResetAll field by
        /// field: NaN, 0 and the Default constants cover fixed defaults, the ShouldSerialize
        /// helpers cover the four virtual defaults, and each style reports on itself. A new
        /// property has to be added here, in ResetAll, AssignFrom, CopyTo and the props table
        /// together.
        /// </summary>
        internal bool ShouldSerialize()
        {
            return !C1.WPF.Document.Utils.AreDoublesSame(_origin, double.NaN) || !C1.WPF.Document.Utils.AreDoublesSame(_min, double.NaN) || !C1.WPF.Document.Utils.AreDoublesSame(_max, double.NaN) || !C1.WPF.Document.Utils.AreDoublesSame(_majorUnit, double.NaN) || !C1.WPF.Document.Utils.AreDoublesSame(_minorUnit, double.NaN) || !C1.WPF.Document.Utils.AreDoublesSame(_logBase, double.NaN)
                || !C1.WPF.Document.Utils.AreDoublesSame(_labelAngle, 0) || _reversed || ShouldSerializeAxisLine() || !_labels || ShouldSerializeMajorGrid() || _minorGrid || !string.IsNullOrEmpty(_format) || !string.IsNullOrEmpty(_title) || _labelAlignment != DefaultLabelAlignment
                || ShouldSerializeMajorTickMarks() || _minorTickMarks != DefaultMinorTickMarks || ShouldSerializePosition() || _overlappingLabels != DefaultOverlappingLabels || (_style.ShouldSerialize() || _majorGridStyle.ShouldSerialize() || _minorGridStyle.ShouldSerialize() || _titleStyle.ShouldSerialize());
        }

        /// <summary>
        /// Writes fields directly, so no change notifications are raised. The styles are reset in
        /// place, and the four virtual-default settings go through their Reset helpers so that
        /// overrides are respected.
        /// </summary>
        internal void ResetAll()
        {
            _origin = double.NaN;
            _min = double.NaN;
            _max = double.NaN;
            _majorUnit = double.NaN;
            _minorUnit = double.NaN;
            _logBase = double.NaN;
            _labelAngle = 0;
            _reversed = false;
            ResetAxisLine();
            _labels = true;
            ResetMajorGrid();
            _minorGrid = false;
            _format = null;
            _title = null;
            _labelAlignment = DefaultLabelAlignment;
            ResetMajorTickMarks();
            _minorTickMarks = DefaultMinorTickMarks;
            ResetPosition();
            _overlappingLabels = DefaultOverlappingLabels;
            _style.Reset();
            _majorGridStyle.Reset();
            _minorGridStyle.Reset();
            _titleStyle.Reset();
        }

        /// <summary>
        /// Returns the single shared table, not a per-instance one.
        /// </summary>
        internal override IC1PropsTable GetPropsTable()
        {
            return s_c1Props;
        }
        #endregion

        #region vritual

        /// <summary>
        /// A derived axis overrides this to change the default for its kind. The result feeds the
        /// constructor, ResetAxisLine, ShouldSerializeAxisLine and therefore the serializer's write
        /// check.
        /// </summary>
        internal virtual bool DefaultAxisLine()
        {
            return true;
        }

        internal virtual C1.Chart.TickMark DefaultMajorTickMarks()
        {
            return C1.Chart.TickMark.None;
        }

        internal virtual C1.Chart.Position DefaultPosition()
        {
            return C1.Chart.Position.Auto;
        }

        internal virtual bool DefaultMajorGrid()
        {
            return false;
        }

        #endregion

        /// <summary>
        /// Copies the settings of this object to the specified object.
        /// </summary>
        /// <param name="dst">The destination object.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void CopyTo(C1.WPF.Document.FlexChart.Axis dst)
        {
            // dst must be non-null. Each value is assigned through the destination's property as
            // it stands, NaN included. The styles are passed into the destination's existing style
            // objects through CopyTo, rather than these instances being assigned to dst.
            dst.Origin = _origin;
            dst.Min = _min;
            dst.Max = _max;
            dst.MajorUnit = _majorUnit;
            dst.MinorUnit = _minorUnit;
            dst.LogBase = _logBase;
            dst.LabelAngle = _labelAngle;
            dst.Reversed = _reversed;
            dst.AxisLine = _axisLine;
            dst.Labels = _labels;
            dst.MajorGrid = _majorGrid;
            dst.MinorGrid = _minorGrid;
            dst.Format = _format;
            dst.Title = _title;
            dst.LabelAlignment = _labelAlignment;
            dst.MajorTickMarks = _majorTickMarks;
            dst.MinorTickMarks = _minorTickMarks;
            dst.Position = _position;
            dst.OverlappingLabels = _overlappingLabels;
            _style.CopyTo(dst.Style);
            _majorGridStyle.CopyTo(dst.MajorGridStyle);
            _minorGridStyle.CopyTo(dst.MinorGridStyle);
            _titleStyle.CopyTo(dst.TitleStyle);
        }

        #region IC1Cloneable Members
        /// <summary>
        /// Creates a new instance of the <see cref="Axis"/> class.
        /// </summary>
        /// <returns>A new instance of the <see cref="Axis"/> class.</returns>
        public override object CreateSame()
        {
            // The new axis belongs to the same owner but holds only default settings. Values come
            // across through a later AssignFrom. Owner is cast back to FlexChartField, the type
            // the constructor received.
            return new Axis((FlexChartField)Owner);
        }

        /// <summary>
        /// Copies the properties and events of the specified object to this object.
        /// </summary>
        /// <param name="source">The source object.</param>
        public override void AssignFrom(object source)
        {
            // A null source or one of another type is ignored without error, leaving this axis
            // unchanged.
            Axis src = source as Axis;

            if (src == null) return;

            // Fields are copied directly, so no change notifications are raised. Owner is not
            // copied, so this axis stays with its own field.
            _origin = src._origin;
            _min = src._min;
            _max = src._max;
            _majorUnit = src._majorUnit;
            _minorUnit = src._minorUnit;
            _logBase = src._logBase;
            _labelAngle = src._labelAngle;
            _reversed = src._reversed;
            _axisLine = src._axisLine;
            _labels = src._labels;
            _majorGrid = src._majorGrid;
            _minorGrid = src._minorGrid;
            _format = src._format;
            _title = src._title;
            _labelAlignment = src._labelAlignment;
            _majorTickMarks = src._majorTickMarks;
            _minorTickMarks = src._minorTickMarks;
            _position = src._position;
            _overlappingLabels = src._overlappingLabels;

            // Styles are copied into this axis's own instances, so the two axes never end up
            // holding the same ChartStyle object.
            _style.AssignFrom(src._style);
            _majorGridStyle.AssignFrom(src._majorGridStyle);
            _minorGridStyle.AssignFrom(src._minorGridStyle);
            _titleStyle.AssignFrom(src._titleStyle);
        }
        #endregion

        #region public properties

        /// <summary>
        /// Gets the <see cref="FlexChartField"/> object that contains the <see cref="Axis"/>.
        /// </summary>
        public override FlexChartFieldBase Field
        {
            get 
            {
                // Returns the owner set by the constructor, typed as the base field class.
                return (FlexChartFieldBase)Owner;
            }
        }
            
        /// <summary>
        /// Gets or sets the position of the axis in the chart.
        /// </summary>
        public C1.Chart.Position Position
        {
            get
            {
                return this._position;
            }
            set
            {
                // Every setter follows this shape: return when the value is unchanged, otherwise
                // store it and notify. The early return keeps repeated equal assignments from
                // raising notifications.
                if (this._position == value)
                    return;
                this._position = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the base value for the axis.
        /// </summary>
        [DefaultValue(DefaultOrigin)]
        public double Origin
        {
            get
            {
                return _origin;
            }
            set
            {
                // NaN never equals itself under ==, so assigning NaN while Origin is already NaN
                // passes this test and still raises a notification. The same holds for every
                // double setter here.
                if (_origin == value)
                    return;
                _origin = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether the axis is reversed.
        /// </summary>
        [DefaultValue(DefaultReversed)]
        public bool Reversed
        {
            get
            {
                return _reversed;
            }
            set
            {
                if (_reversed == value)
                    return;
                _reversed = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether label should be drawn next to axes.
        /// </summary>
        [DefaultValue(DefaultLabels)]
        public bool Labels
        {
            get
            {
                return _labels;
            }
            set
            {
                if (_labels == value)
                    return;
                _labels = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the angle of the axis labels(in degrees).
        /// </summary>
        [DefaultValue(DefaultLabelAngle)]
        public double LabelAngle
        {
            get
            {
                return _labelAngle;
            }
            set
            {
                // Any double is accepted as the angle. No range is enforced before the value is
                // stored or later copied by CopyTo.
                if (_labelAngle == value)
                    return;
                _labelAngle = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value containing the format string used to convert axis values to
        /// elements in axis labels and tooltips.
        /// </summary>
        /// <remarks>
        /// <para>The <see cref="Axis.Format"/> is composed of optional literal text, a format
        /// identifier, and optional formatting codes. There are two types of format identifiers:
        /// numeric and date/time. The first account for * numeric formats and the later for
        /// * date/time formats (* see the <see cref="!:http://msdn.microsoft.com/en-us/library/dwhawy9k(v=vs.110).aspx">Formatting Types</see>
        /// topic in MSDN for more details).</para>
        /// <para>If this property is null, the axis values are converted to strings using their
        /// GetToString() method.
        /// If this property is set to an empty string, the axis values are converted to strings
        /// using the default format specified in the
        /// <see cref="C1.WPF.FlexChart.FlexChart.ValueFormat"/> property.
        /// </para>
        /// </remarks>
        public string Format
        {
            get
            {
                return _format;
            }
            set
            {
                // String == compares contents, so assigning an equal string held in a different
                // instance raises no notification. Null and empty count as different values here.
                if (_format == value)
                    return;
                _format = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the title of the axis.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                if (_title == value)
                    return;
                _title = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the style of the axis title text.
        /// </summary>
        public ChartStyle TitleStyle
        {
            get
            {
                // There is no setter. Callers change the returned style in place, and the same
                // instance is returned for the whole life of the axis.
                return _titleStyle;
            }
        }
        /// <summary>
        /// Gets or sets the style of the major tick marks.
        /// </summary>
        public C1.Chart.TickMark MajorTickMarks
        {
            get
            {
                return _majorTickMarks;
            }
            set
            {
                if (_majorTickMarks == value)
                    return;
                _majorTickMarks = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value that determines whether major grid lines are shown near the axis.
        /// </summary>
        public bool MajorGrid
        {
            get
            {
                return _majorGrid;
            }
            set
            {
                // Compares with the current field, not with DefaultMajorGrid, so setting the
                // default value still notifies when the field held the other value.
                if (_majorGrid == value)
                    return;
                _majorGrid = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the style of the axis major grid pen.
        /// </summary>
        public ChartStyle MajorGridStyle
        {
            get
            {
                return _majorGridStyle;
            }
        }
        /// <summary>
        /// Gets or sets the interval between major axis values.
        /// </summary>
        [DefaultValue(DefaultMajorUnit)]
        public double MajorUnit
        {
            get
            {
                return _majorUnit;
            }
            set
            {
                // MajorUnit and MinorUnit are stored, copied and serialized independently. Nothing
                // in this class requires MinorUnit to be smaller than MajorUnit.
                if (_majorUnit == value)
                    return;
                _majorUnit = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the style of the minor tick marks.
        /// </summary>
        [DefaultValue(DefaultMinorTickMarks)]
        public C1.Chart.TickMark MinorTickMarks
        {
            get
            {
                return _minorTickMarks;
            }
            set
            {
                if (_minorTickMarks == value)
                    return;
                _minorTickMarks = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value that determines whether minor grid lines are shown near the axis.
        /// </summary>
        [DefaultValue(DefaultMinorGrid)]
        public bool MinorGrid
        {
            get
            {
                return _minorGrid;
            }
            set
            {
                if (_minorGrid == value)
                    return;
                _minorGrid = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the style of the axis minor grid pen.
        /// </summary>
        public ChartStyle MinorGridStyle
        {
            get
            {
                return _minorGridStyle;
            }
        }
        /// <summary>
        /// Gets or sets the interval between minor axis values.
        /// </summary>
        [DefaultValue(DefaultMinorUnit)]
        public double MinorUnit
        {
            get
            {
                return _minorUnit;
            }
            set
            {
                if (_minorUnit == value)
                    return;
                _minorUnit = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value indicating the base of the logarithmic axis.
        /// </summary>
        [DefaultValue(DefaultLogBase)]
        public double LogBase
        {
            get
            {
                return _logBase;
            }
            set
            {
                // Any double is stored, including 0 or a negative value, and CopyTo passes it on
                // unchanged.
                if (_logBase == value)
                    return;
                _logBase = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets a value that determines whether the axis line visible.
        /// </summary>
        public bool AxisLine
        {
            get
            {
                return _axisLine;
            }
            set
            {
                if (_axisLine == value)
                    return;
                _axisLine = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the alignment of the axis labels.
        /// </summary>
        [DefaultValue(DefaultLabelAlignment)]
        public C1.Chart.AxisLabelAlignment LabelAlignment
        {
            get
            {
                return _labelAlignment;
            }
            set
            {
                if (_labelAlignment == value)
                    return;
                _labelAlignment = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the minimum value.
        /// </summary>
        [DefaultValue(DefaultMin)]
        public double Min
        {
            get
            {
                return _min;
            }
            set
            {
                // Min and Max are stored independently. Nothing here requires Min to be below Max;
                // CopyTo passes both exactly as they were set.
                if (_min == value)
                    return;
                _min = value;
                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        [DefaultValue(DefaultMax)]
        public double Max
        {
            get
            {
                return _max;
            }
            set
            {
                // Like Min, this compares with ==, so a NaN Max assigned again still notifies.
                if (_max == value)
                    return;
                _max = value;

                OnPropertyChanged();
            }
        }
        /// <summary>
        /// Gets the style of the axis text.
        /// </summary>
        public ChartStyle Style
        {
            get
            {
                // Same instance that ResetStyle, AssignFrom and the serializer change in place.
                return _style;
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates how to handle Axis labels that
        /// try to overlap.
        /// </summary>
        [DefaultValue(DefaultOverlappingLabels)]
        public C1.Chart.OverlappingLabels OverlappingLabels
        {
            get
            {
                return _overlappingLabels;
            }
            set
            {
                // Enum values are compared directly, so assigning the value already held raises no
                // notification.
                if (_overlappingLabels == value)
                    return;
                _overlappingLabels = value;
                OnPropertyChanged();
            }
        }

        #endregion


    }
}
