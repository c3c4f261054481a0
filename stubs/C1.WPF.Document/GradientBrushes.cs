// Stand-in for the document engine's gradient brushes (C1.WPF.Document): a linear or radial gradient given by
// its stops, which report objects store, compare, write and read. They draw nothing.
using System.Collections.Generic;
using System.Windows.Media;
using C1.WPF.Document.Serialization;

namespace C1.WPF.Document
{
    /// <summary>A colour at a position (0 to 1) of a gradient.</summary>
    public class GradientStop : IC1Serializable
    {
        public double Offset { get; set; }
        public Color Color { get; set; }

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            writer.WriteDouble("Offset", Offset);
            writer.WriteColor("Color", Color, C1Colors.Transparent);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            while (reader.ReadProp())
            {
                if (reader.PropName == "Offset") Offset = reader.ReadDouble();
                else if (reader.PropName == "Color") Color = reader.ReadColor();
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
    }

    /// <summary>Base of the gradient brushes: their stops.</summary>
    public abstract class C1GradientBrush : C1Brush
    {
        private const string StopsKey = "GradientStops";

        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();

        public override int GetHashCodeInt()
        {
            int h = GetType().GetHashCode();
            foreach (GradientStop s in GradientStops)
            {
                h = h * 31 ^ s.Offset.GetHashCode() ^ C1Colors.ToArgb(s.Color);
            }
            return h;
        }

        public override void Serialize(C1WriterBase writer)
        {
            writer.WriteCollection(StopsKey, GradientStops, false, false, false, true);
        }

        public override void Deserialize(C1ReaderBase reader)
        {
            while (reader.ReadProp())
            {
                if (reader.PropName == StopsKey)
                {
                    GradientStops.Clear();
                    reader.ReadCollection(GradientStops, typeof(GradientStop));
                }
            }
        }
    }

    /// <summary>A gradient along a line.</summary>
    public class C1LinearBrush : C1GradientBrush
    {
    }

    /// <summary>A gradient from a centre outwards.</summary>
    public class C1RadialBrush : C1GradientBrush
    {
    }
}
