/*
 * Holds the settings of a chart legend (title, position, orientation and styles for the legend
 * body and its title) for the report serializer and for copying into the document-side legend.
 * Setters return early on an unchanged value, so OnPropertyChanged fires only on a real change. A
 * static props table registers a writer and reader per property; its readers set fields directly
 * without notifications. ShouldSerialize and Reset test against Position.Right and
 * Orientation.Auto, and a null title counts as default. CreateSame builds an ownerless legend that
 * AssignFrom can then fill from another one.
 */
using System;
using C1.Chart;
using DSerialization = C1.WPF.Document.Serialization;
using C1.WPF.Document.FlexChart;

namespace C1.WPF.FlexReport.FlexChart
{
    public class Legend : ChartObject, IChartAxis
    {
        #region Fields

        #region Default Values

        private const Position DEF_POSITION = Position.Right;
        private const Orientation DEF_ORIENTATION = Orientation.Auto;

        #endregion

        private ChartStyle _style;
        private ChartStyle _titleStyle;
        private string _title = null;
        /// <summary>
        /// These initial values match what Reset restores, so a freshly built legend and a reset
        /// one compare equal in ShouldSerialize.
        /// </summary>
        private Orientation _orientation = DEF_ORIENTATION;
        private Position _position = DEF_POSITION;

        #endregion Fields

        #region Ctor

        internal Legend(FlexChartFieldBase chart)
        {
            Owner = chart;
            // chart may be null, as CreateSame shows; the styles then start with a null font
            // instead of the chart's.
            _style = new ChartStyle(this, chart != null ? chart.Font : null);
            _titleStyle = new ChartStyle(this, chart != null ? chart.Font : null);
        }

        #endregion Ctor

        #region Serialization

        internal bool ShouldSerializeTitle()
        {
            // An empty title is treated like null and is not written.
            return !string.IsNullOrEmpty(_title);
        }

        internal void ResetTitle()
        {
            _title = null;
        }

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

        internal virtual bool ShouldSerialize()
        {
            // For example, a legend whose only change is Position = Left returns true, so the
            // whole legend gets written.
            return   ShouldSerializeTitle() ||
                     _position != DEF_POSITION ||
                     _orientation != DEF_ORIENTATION ||
                     _style.ShouldSerialize() ||
                     _titleStyle.ShouldSerialize();
        }

        internal virtual void Reset()
        {
            ResetTitle();
            _position = DEF_POSITION;
            _orientation = DEF_ORIENTATION;
            // The styles are reset in place, so references handed out by Style and TitleStyle stay
            // valid.
            _style.Reset();
            _titleStyle.Reset();
        }

        #endregion Serialization

        internal override Document.Serialization.IC1PropsTable GetPropsTable()
        {
            return _tbl;
        }

        #region Public Props

        /// <inheritdoc />
        public override FlexChartFieldBase Field
        {
            // For a legend made by CreateSame, Owner is null and this returns null.
            get { return (FlexChartFieldBase)Owner; }
        }

        /// <summary>
        /// Indicates chart legend <see cref="Position"/>.
        /// </summary>
        /// <remarks>
        /// Default value: <see cref="C1.Chart.Position.Right"/>.
        /// </remarks>
        [System.ComponentModel.DefaultValue(DEF_POSITION)]
        public Position Position
        {
            get { return _position; }
            set
            {
                if (_position == value)
                {
                    return;
                }
                _position = value;
                OnPropertyChanged();
            }
        }

        public ChartStyle Style
        {
            get { return _style; }
        }

        public ChartStyle TitleStyle
        {
            get { return _titleStyle; }
        }

        public string Title
        {
            get { return _title; }
            set
            {
                // String == compares text, so setting an equal title raises no change
                // notification.
                if (_title == value)
                {
                    return;
                }
                _title = value;
                OnPropertyChanged();
            }
        }

        [System.ComponentModel.DefaultValue(DEF_ORIENTATION)]
        public C1.Chart.Orientation Orientation
        {
            get { return _orientation; }
            set
            {
                if (_orientation == value)
                {
                    return;
                }
                _orientation = value;
                OnPropertyChanged();
            }
        }

        #endregion Public Props

        #region Serialization

        /// <summary>
        /// A single static, private table shared by every Legend, returned by GetPropsTable.
        /// </summary>
        private static readonly LegendPropsTable _tbl = new LegendPropsTable();

        private class LegendPropsTable : DSerialization.C1PropsTable<Legend>
        {
            #region Serialization Props Names

            private const string PROPNAME_TITLE = "Title";
            private const string PROPNAME_POSITION = "Position";
            private const string PROPNAME_ORIENTATION = "Orientation";
            private const string PROPNAME_STYLE = "Style";
            private const string PROPNAME_TITLE_STYLE = "TitleStyle";

            #endregion Serialization Props Names

            public LegendPropsTable()
            {
                RegisterProp(PROPNAME_TITLE, (w, obj) =>
                {
                    if (obj.ShouldSerializeTitle())
                        w.WriteString(PROPNAME_TITLE, obj._title);
                }, (r, obj) =>
                {
                    obj._title = r.ReadString();
                });

                RegisterProp(PROPNAME_POSITION, (w, obj) =>
                {
                    // Enums are written with their default alongside, and the reader rebuilds them
                    // through ReadEnum with the matching enum type.
                    w.WriteEnum(PROPNAME_POSITION, obj._position, DEF_POSITION);
                }, (r, obj) =>
                {
                    obj._position = r.ReadEnum<Position>();
                });

                RegisterProp(PROPNAME_ORIENTATION, (w, obj) =>
                {
                    w.WriteEnum(PROPNAME_ORIENTATION, obj._orientation, DEF_ORIENTATION);
                }, (r, obj) =>
                {
                    obj._orientation = r.ReadEnum<Orientation>();
                });

                RegisterProp(PROPNAME_STYLE, (w, obj) =>
                {
                    if (obj.ShouldSerializeStyle())
                        w.WriteObject(PROPNAME_STYLE, obj._style);
                }, (r, obj) =>
                {
                    // Reads into the style instance the constructor created, so its owner stays
                    // this legend.
                    r.ReadObject(obj._style, null);
                });

                RegisterProp(PROPNAME_TITLE_STYLE, (w, obj) =>
                {
                    if (obj.ShouldSerializeTitleStyle())
                        w.WriteObject(PROPNAME_TITLE_STYLE, obj._titleStyle);
                }, (r, obj) =>
                {
                    r.ReadObject(obj._titleStyle, null);
                });
            }
        }

        #endregion Serialization

        public override void AssignFrom(object source)
        {
            // The cast throws InvalidCastException if source is not a Legend; values are copied
            // field by field with no change notifications.
            var b = (Legend)source;
            _title = b._title;
            _position = b._position;
            _orientation = b._orientation;
            _style.AssignFrom(b._style);
            _titleStyle.AssignFrom(b._titleStyle);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Legend"/> class.
        /// </summary>
        public override object CreateSame()
        {
            // Returns a detached legend with no owner and null-font styles, ready to be filled by
            // AssignFrom.
            return new Legend(null);
        }

        /// <inheritdoc />
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void CopyTo(C1.WPF.Document.FlexChart.Legend dst)
        {
            // Uses the destination's public setters, so each value goes through the document-side
            // legend's own property logic; the styles are copied last.
            dst.Orientation = _orientation;
            dst.Position = _position;
            dst.Title = _title;
            _style.CopyTo(dst.Style);
            _titleStyle.CopyTo(dst.TitleStyle);
        }
    }
}
