/*
 * Holds the settings of a chart data label (content text, border flag, connecting-line flag,
 * offset and two ChartStyle objects) and keeps them in step with the report serializer and with
 * the document-side label. Each setter returns early on an unchanged value, so OnPropertyChanged
 * fires only on a real change. One static props table, shared by every instance, registers a
 * writer and a reader per property. Its readers set fields directly and raise no notifications.
 * ShouldSerialize and Reset compare against the DEF_ constants. AssignFrom copies from another
 * report label, and CopyTo pushes values into a C1.WPF.Document.FlexChart.DataLabelBase.
 */
using System;
using C1.Chart;
using C1.WPF.Document.FlexChart;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// Defines the base class for chart data labels.
    /// </summary>
    public abstract class DataLabelBase : ChartObject, IChartAxis
    {
        #region Fields

        #region Default Values

        private const bool DEF_BORDER = false;
        private const bool DEF_CONNECTING_LINE = false;
        /// <summary>
        /// The long literal 0L converts to the double 0.0, the same value the Offset remarks give
        /// as its default.
        /// </summary>
        private const double DEF_OFFSET = 0L;

        #endregion

        private string _content;
        private bool _border;
        private bool _connectingLine;
        private double _offset;
        /// <summary>
        /// Both style objects are created once in the constructor and are never replaced; Reset,
        /// AssignFrom and the serializer readers all change them in place.
        /// </summary>
        private ChartStyle _style;
        private ChartStyle _borderStyle;

        #endregion Fields

        #region Ctor

        /// <summary>
        /// series must not be null, because its Font is read here; Legend's constructor checks for
        /// null, but this one does not. Both styles get this label as owner and start from the
        /// series font.
        /// </summary>
        internal DataLabelBase(FlexChartFieldBase series)
        {
            Owner = series;
            _style = new ChartStyle(this, series.Font);
            _borderStyle = new ChartStyle(this, series.Font);
        }

        #endregion Ctor

        #region Serialization

        internal bool ShouldSerializeContent()
        {
            // An empty string counts as unset, just like null, so Content = "" is not written.
            return !string.IsNullOrEmpty(_content);
        }

        internal void ResetContent()
        {
            _content = null;
        }

        internal bool ShouldSerializeStyle()
        {
            return _style.ShouldSerialize();
        }

        internal void ResetStyle()
        {
            _style.Reset();
        }

        internal bool ShouldSerializeBorderStyle()
        {
            return _borderStyle.ShouldSerialize();
        }

        internal void ResetBorderStyle()
        {
            _borderStyle.Reset();
        }

        internal virtual bool ShouldSerialize()
        {
            // True as soon as any one value differs from its default; for example, a label whose
            // only change is Offset = 2.5 reports true, so the whole label gets written.
            return ShouldSerializeContent() ||
                    _border != DEF_BORDER ||
                    _connectingLine != DEF_CONNECTING_LINE ||
                    _offset != DEF_OFFSET ||
                     _style.ShouldSerialize() ||
                     _borderStyle.ShouldSerialize();
        }

        internal virtual void Reset()
        {
            ResetContent();
            _border = DEF_BORDER;
            _connectingLine = DEF_CONNECTING_LINE;
            _offset = DEF_OFFSET;
            // The styles are reset rather than recreated, so any reference a caller got from Style
            // or BorderStyle still points at the live object.
            _style.Reset();
            _borderStyle.Reset();
        }

        #endregion Serialization

        internal override Document.Serialization.IC1PropsTable GetPropsTable()
        {
            // Returns the static table, so every label instance is written and read by the same
            // registered property handlers.
            return _tbl;
        }
        #region Public Props

        /// <inheritdoc />
        public override FlexChartFieldBase Field
        {
            // Owner is set to the series in the constructor, so this cast gives that series back.
            get { return (FlexChartFieldBase)Owner; }
        }

        /// <summary>
        /// The data label content.
        /// </summary>
        /// <remarks>
        /// Default Value: Null(Automatic)
        /// </remarks>
        public string Content
        {
            get { return _content; }
            set
            {
                // String == compares text, so assigning equal content held in a different string
                // instance raises no change notification.
                if (_content == value)
                {
                    return;
                }
                _content = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value to indicate whether the border of a data label is visible. 
        /// </summary>
        /// <remarks>
        /// Default Value: false
        /// </remarks>
        [System.ComponentModel.DefaultValue(DEF_BORDER)]
        public bool Border
        {
            get { return _border; }
            set
            {
                if (_border == value)
                {
                    return;
                }
                _border = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// When true, shows a line that connects each data label with the border of the corresponding pie slice.
        /// </summary>
        /// <remarks>
        /// Default Value: false
        /// </remarks>
        [System.ComponentModel.DefaultValue(DEF_CONNECTING_LINE)]
        public bool ConnectingLine
        {
            get { return _connectingLine; }
            set
            {
                if (_connectingLine == value)
                {
                    return;
                }
                _connectingLine = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The offset of data labels relative to their point/bar.
        /// </summary>
        /// <remarks>
        /// Default Value: 0.0
        /// </remarks>
        [System.ComponentModel.DefaultValue(DEF_OFFSET)]
        public double Offset
        {
            get { return _offset; }
            set
            {
                if (_offset == value)
                {
                    return;
                }
                _offset = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read-only: callers edit the returned style in place instead of assigning a new one.
        /// </summary>
        public ChartStyle Style
        {
            get { return _style; }
        }

        public ChartStyle BorderStyle
        {
            get { return _borderStyle; }
        }

        #endregion Public Props

        #region Serialization

        private static readonly DataLabelPropsTable<DataLabelBase> _tbl = new DataLabelPropsTable<DataLabelBase>();

        /// <summary>
        /// Being nested, the table's lambdas can reach the private fields of DataLabelBase; T is
        /// constrained to DataLabelBase so any derived label type fits the same handlers.
        /// </summary>
        internal class DataLabelPropsTable<T> : Document.Serialization.C1PropsTable<T> where T : DataLabelBase
        {
            #region Serialization Props Names

            private const string PROPNAME_CONTENT = "Content";
            private const string PROPNAME_BORDER = "Border";
            private const string PROPNAME_CONNECTING_LINE = "ConnectingLine";
            private const string PROPNAME_OFFSET = "Offset";
            private const string PROPNAME_STYLE = "Style";
            private const string PROPNAME_BORDER_STYLE = "BorderStyle";

            #endregion Serialization Props Names

            public DataLabelPropsTable()
            {
                RegisterProp(PROPNAME_CONTENT, (w, obj) =>
                {
                    // Content is only written when ShouldSerializeContent holds, so null or empty
                    // content leaves no entry.
                    if (obj.ShouldSerializeContent())
                        w.WriteString(PROPNAME_CONTENT, obj._content);
                }, (r, obj) =>
                {
                    obj._content = r.ReadString();
                });

                RegisterProp(PROPNAME_BORDER, (w, obj) =>
                {
                    // The default is passed along with the value, while the matching reader just
                    // assigns whatever bool it reads.
                    w.WriteBool(PROPNAME_BORDER, obj._border, DEF_BORDER);
                }, (r, obj) =>
                {
                    obj._border = r.ReadBool();
                });

                RegisterProp(PROPNAME_CONNECTING_LINE, (w, obj) =>
                {
                    w.WriteBool(PROPNAME_CONNECTING_LINE, obj._connectingLine, DEF_CONNECTING_LINE);
                }, (r, obj) =>
                {
                    obj._connectingLine = r.ReadBool();
                });

                RegisterProp(PROPNAME_OFFSET, (w, obj) =>
                {
                    w.WriteDouble(PROPNAME_OFFSET, obj._offset, DEF_OFFSET);
                }, (r, obj) =>
                {
                    obj._offset = r.ReadDouble();
                });

                RegisterProp(PROPNAME_STYLE, (w, obj) =>
                {
                    if (obj.ShouldSerializeStyle())
                        w.WriteObject(PROPNAME_STYLE, obj._style);
                }, (r, obj) =>
                {
                    // The stored style is read into the existing _style instance, which the
                    // constructor must already have created.
                    r.ReadObject(obj._style, null);
                });

                RegisterProp(PROPNAME_BORDER_STYLE, (w, obj) =>
                {
                    if (obj.ShouldSerializeBorderStyle())
                        w.WriteObject(PROPNAME_BORDER_STYLE, obj._borderStyle);
                }, (r, obj) =>
                {
                    r.ReadObject(obj._borderStyle, null);
                });
            }
        }
        #endregion Serialization

        public override void AssignFrom(object source)
        {
            // The cast throws InvalidCastException if source is not a DataLabelBase. Fields are
            // set directly below, so no change notifications fire.
            var b = (DataLabelBase)source;
            _content = b._content;
            _border = b._border;
            _connectingLine = b._connectingLine;
            _offset = b._offset;
            _style.AssignFrom(b._style);
            _borderStyle.AssignFrom(b._borderStyle);
        }

        /// <inheritdoc cref="ISupportsCopyTo.CopyTo" />
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public virtual void CopyTo(C1.WPF.Document.FlexChart.DataLabelBase dst)
        {
            // Goes through the destination's public setters, so the document-side label gets its
            // own change handling for each value; the styles are copied last through
            // ChartStyle.CopyTo.
            dst.Border = _border;
            dst.ConnectingLine = _connectingLine;
            dst.Content = _content;
            dst.Offset = _offset;
            _style.CopyTo(dst.Style);
            _borderStyle.CopyTo(dst.BorderStyle);
        }
    }
}
