namespace C1.WPF.FlexReport
{
    /// <summary>
    /// An allowed value of a report parameter, with the label shown for it.
    /// </summary>
    public class LabeledValue
    {
        public LabeledValue(object value, string label)
        {
            Value = value;
            Label = label;
        }

        /// <summary>Gets the value.</summary>
        public object Value { get; }

        /// <summary>Gets the label shown for the value.</summary>
        public string Label { get; }
    }
}
