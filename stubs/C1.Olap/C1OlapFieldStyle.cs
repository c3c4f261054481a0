// Stand-in for the pivot engine's cell styles (C1.Olap.C1OlapFieldStyle, C1OlapConditionalFieldStyle): the colours
// and weight a value field's cells take, plainly or when a value passes a threshold.
using System.Windows.Media;

namespace C1.Olap
{
    /// <summary>
    /// The style of a value field's cells.
    /// </summary>
    public class C1OlapFieldStyle
    {
        /// <summary>Gets or sets the background colour, or null for none.</summary>
        public Color? BackColor { get; set; }

        /// <summary>Gets or sets the text colour, or null for none.</summary>
        public Color? ForeColor { get; set; }

        /// <summary>Gets or sets whether the text is bold, or null for the default.</summary>
        public bool? FontBold { get; set; }

        /// <summary>
        /// Gets whether the style sets nothing.
        /// </summary>
        public virtual bool IsEmpty
        {
            get { return BackColor == null && ForeColor == null && FontBold == null; }
        }

        internal virtual void CopyFrom(C1OlapFieldStyle other)
        {
            BackColor = other.BackColor;
            ForeColor = other.ForeColor;
            FontBold = other.FontBold;
        }
    }

    /// <summary>
    /// A style applied to the cells whose value is above (high) or below (low) a threshold.
    /// </summary>
    public class C1OlapConditionalFieldStyle : C1OlapFieldStyle
    {
        bool _high;

        /// <summary>
        /// Initializes a style for high (above the threshold) or low values.
        /// </summary>
        public C1OlapConditionalFieldStyle(bool high)
        {
            _high = high;
        }

        /// <summary>Gets or sets how <see cref="Value"/> is read.</summary>
        public ConditionType ConditionType { get; set; }

        /// <summary>Gets or sets the threshold.</summary>
        public double Value { get; set; }

        /// <summary>
        /// Gets whether the style sets nothing or has no condition.
        /// </summary>
        public override bool IsEmpty
        {
            get { return ConditionType == ConditionType.None || base.IsEmpty; }
        }

        /// <summary>
        /// Gets whether a value passes the condition; <paramref name="low"/> and <paramref name="high"/> bound the
        /// column for percentage thresholds.
        /// </summary>
        public bool AppliesTo(double value, double low, double high)
        {
            if (IsEmpty)
                return false;
            double threshold = ConditionType == ConditionType.Percentage ? low + (high - low) * Value : Value;
            return _high ? value > threshold : value < threshold;
        }

        internal override void CopyFrom(C1OlapFieldStyle other)
        {
            base.CopyFrom(other);
            var cs = other as C1OlapConditionalFieldStyle;
            if (cs != null)
            {
                ConditionType = cs.ConditionType;
                Value = cs.Value;
            }
        }
    }
}
