using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// The horizontal axis of a chart field.
    /// </summary>
    public class AxisX : Axis
    {
        internal AxisX(FlexChartField field) : base(field)
        {
        }
    }

    /// <summary>
    /// The vertical axis of a chart field.
    /// </summary>
    public class AxisY : Axis
    {
        internal AxisY(FlexChartField field) : base(field)
        {
        }
    }

    /// <summary>
    /// The visual options of a chart field that the chart takes over when it is built. No option is set apart
    /// from the chart's own defaults, so there is nothing to write, read or copy.
    /// </summary>
    public class ChartOptions : IC1Serializable
    {
        private readonly FlexChartField _owner;

        internal ChartOptions(FlexChartField owner)
        {
            _owner = owner;
        }

        internal bool ShouldSerialize()
        {
            return false;
        }

        internal void Reset()
        {
        }

        internal void AssignFrom(ChartOptions source)
        {
        }

        internal void CopyTo(C1.WPF.Document.FlexChart.ChartOptions dst)
        {
        }

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            while (reader.ReadProp())
            {
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
    }
}
