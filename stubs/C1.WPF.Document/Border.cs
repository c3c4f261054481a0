// Stand-in for the document engine's lines and borders (C1.WPF.Document): a line's width, colour and dash style,
// and a border of four lines, which report objects store, compare, copy, write and read.
using System;
using System.ComponentModel;
using Color = System.Windows.Media.Color;
using C1.WPF.Document.Serialization;

namespace C1.WPF.Document
{
    /// <summary>Dash pattern of a line.</summary>
    public enum DashStyle { Solid, Dash, Dot, DashDot, DashDotDot }

    /// <summary>
    /// A line: width (twips), colour and dash style.
    /// </summary>
    public class Line : IC1Serializable
    {
        private static readonly PropsTable _propsTable = new PropsTable();

        public Line()
        {
        }

        public Line(double width, Color color, DashStyle dashStyle)
        {
            Width = width;
            Color = color;
            DashStyle = dashStyle;
        }

        public double Width { get; set; }
        public Color Color { get; set; } = C1Colors.Black;
        public DashStyle DashStyle { get; set; }

        /// <summary>Gets the width the line is drawn with: none when it is transparent.</summary>
        public double ActualWidth
        {
            get { return C1Colors.IsTransparent(Color) ? 0 : Width; }
        }

        public Line Clone()
        {
            return (Line)MemberwiseClone();
        }

        public int GetHashCodeInt()
        {
            return Width.GetHashCode() ^ C1Colors.ToArgb(Color) ^ DashStyle.GetHashCode();
        }

        /// <summary>Property table of the lines: width and colour.</summary>
        public class PropsTable : C1PropsTable<Line>
        {
            public PropsTable()
            {
                RegisterProp("Width", (w, l) => w.WriteDouble("Width", l.Width, 0), (r, l) => l.Width = r.ReadDouble());
                RegisterProp("Color", (w, l) => w.WriteColor("Color", l.Color, C1Colors.Black), (r, l) => l.Color = r.ReadColor());
            }
        }

        void IC1Serializable.Serialize(C1WriterBase writer) { _propsTable.Serialize(writer, this); }
        void IC1Serializable.Deserialize(C1ReaderBase reader) { _propsTable.Deserialize(reader, this); }
        void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    }

    /// <summary>
    /// A border: four lines, and the style they are drawn in.
    /// </summary>
    public class Border : IC1Serializable, INotifyPropertyChanged
    {
        private static readonly C1PropsTable<Border> _propsTable = CreatePropsTable();
        private Line _left = new Line();
        private Line _top = new Line();
        private Line _right = new Line();
        private Line _bottom = new Line();
        private BorderStyleEnum? _style = BorderStyleEnum.None;

        public Border()
        {
        }

        public Border(double width, Color color, DashStyle dashStyle)
        {
            _left = new Line(width, color, dashStyle);
            _top = _left.Clone();
            _right = _left.Clone();
            _bottom = _left.Clone();
            _style = null;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Line Left { get { return _left; } }
        public Line Top { get { return _top; } }
        public Line Right { get { return _right; } }
        public Line Bottom { get { return _bottom; } }

        /// <summary>Gets or sets the style of all four lines (null when they differ).</summary>
        public BorderStyleEnum? Style
        {
            get { return _style; }
            set { _style = value; Changed("Style"); }
        }

        /// <summary>Gets or sets the width of all four lines (null when they differ).</summary>
        public double? Width
        {
            get { return _left.Width == _top.Width && _left.Width == _right.Width && _left.Width == _bottom.Width ? _left.Width : (double?)null; }
            set { _left.Width = _top.Width = _right.Width = _bottom.Width = value ?? 0; Changed("Width"); }
        }

        /// <summary>Gets or sets the colour of all four lines.</summary>
        public Color Color
        {
            get { return _left.Color; }
            set { _left.Color = _top.Color = _right.Color = _bottom.Color = value; Changed("Color"); }
        }

        private void Changed(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public bool ShouldSerialize()
        {
            return _left.Width != 0 || _top.Width != 0 || _right.Width != 0 || _bottom.Width != 0;
        }

        public void Reset()
        {
            _left = new Line();
            _top = new Line();
            _right = new Line();
            _bottom = new Line();
            _style = BorderStyleEnum.None;
            Changed(null);
        }

        public void AssignFrom(Border source)
        {
            _left = source._left.Clone();
            _top = source._top.Clone();
            _right = source._right.Clone();
            _bottom = source._bottom.Clone();
            _style = source._style;
            Changed(null);
        }

        public Border Clone()
        {
            Border b = new Border();
            b.AssignFrom(this);
            return b;
        }

        public int GetHashCodeInt()
        {
            return _left.GetHashCodeInt() ^ (_top.GetHashCodeInt() << 1) ^ (_right.GetHashCodeInt() << 2) ^ (_bottom.GetHashCodeInt() << 3);
        }

        private static C1PropsTable<Border> CreatePropsTable()
        {
            C1PropsTable<Border> t = new C1PropsTable<Border>();
            t.RegisterProp("Left", (w, b) => w.WriteObject("Left", b._left), (r, b) => r.ReadObject(b._left));
            t.RegisterProp("Top", (w, b) => w.WriteObject("Top", b._top), (r, b) => r.ReadObject(b._top));
            t.RegisterProp("Right", (w, b) => w.WriteObject("Right", b._right), (r, b) => r.ReadObject(b._right));
            t.RegisterProp("Bottom", (w, b) => w.WriteObject("Bottom", b._bottom), (r, b) => r.ReadObject(b._bottom));
            return t;
        }

        void IC1Serializable.Serialize(C1WriterBase writer) { _propsTable.Serialize(writer, this); }
        void IC1Serializable.Deserialize(C1ReaderBase reader) { _propsTable.Deserialize(reader, this); }
        void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    }
}
