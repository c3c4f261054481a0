// Stand-in for the document engine's brushes (C1.WPF.Document): a brush that report objects store, compare,
// clone, write and read, and that tells its owner when it changes. Only the called members.
using System;
using System.ComponentModel;
using System.Windows.Media;
using C1.WPF.Document.Serialization;

namespace C1.WPF.Document
{
    /// <summary>
    /// Base of the brushes.
    /// </summary>
    public abstract class C1Brush : IC1Serializable, INotifyPropertyChanged
    {
        /// <summary>Occurs when a brush property changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Creates a copy of the brush.</summary>
        public C1Brush Clone()
        {
            C1Brush copy = (C1Brush)MemberwiseClone();
            copy.PropertyChanged = null;
            return copy;
        }

        /// <summary>Gets a hash code of the brush's values.</summary>
        public abstract int GetHashCodeInt();

        public abstract void Serialize(C1WriterBase writer);
        public abstract void Deserialize(C1ReaderBase reader);

        public void ReadProp(C1ReaderBase reader)
        {
        }
    }

    /// <summary>
    /// A brush of one colour.
    /// </summary>
    public class C1SolidBrush : C1Brush
    {
        private const string ColorProp = "Color";
        private Color _color;

        public C1SolidBrush()
        {
        }

        public C1SolidBrush(Color color)
        {
            _color = color;
        }

        /// <summary>Gets or sets the colour.</summary>
        public Color Color
        {
            get { return _color; }
            set { SetColor(value); }
        }

        /// <summary>Sets the colour and tells the owner when it changes.</summary>
        public void SetColor(Color color)
        {
            if (_color != color)
            {
                _color = color;
                OnPropertyChanged(ColorProp);
            }
        }

        public override int GetHashCodeInt() { return C1Colors.ToArgb(_color); }

        public override void Serialize(C1WriterBase writer)
        {
            writer.WriteElementString(ColorProp, C1Colors.ToString(_color));
        }

        public override void Deserialize(C1ReaderBase reader)
        {
            while (reader.ReadProp())
            {
                if (reader.PropName == ColorProp)
                {
                    _color = reader.ReadColor();
                }
            }
        }
    }
}
