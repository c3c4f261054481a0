using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport.FlexChart
{
    /// <summary>
    /// Base of the parts of a chart field (axes, legend, titles, labels, series, groups): each belongs to an
    /// owner, copies itself, and writes and reads itself through its property table.
    /// </summary>
    public abstract class ChartObject : IOwnedObject, ICloneableObject, IC1Serializable
    {
        private object _owner;

        /// <summary>
        /// Gets the chart field that holds this part.
        /// </summary>
        public abstract FlexChartFieldBase Field { get; }

        /// <summary>
        /// Gets or sets the owner of this part.
        /// </summary>
        internal object Owner
        {
            get { return _owner; }
            set { SetOwner(value); }
        }

        object IOwnedObject.Owner
        {
            get { return _owner; }
            set { SetOwner(value); }
        }

        /// <summary>
        /// Stores a new owner.
        /// </summary>
        protected virtual void SetOwner(object value)
        {
            _owner = value;
        }

        /// <summary>
        /// Gets the report of the chart field that holds this part.
        /// </summary>
        internal C1FlexReport ParentReport
        {
            get { return Field == null ? null : Field.ParentReport; }
        }

        /// <summary>
        /// Tells the chart field that holds this part that the part changed.
        /// </summary>
        protected void OnPropertyChanged()
        {
            Field?.OnPropertyChanged();
        }

        internal abstract IC1PropsTable GetPropsTable();

        /// <summary>
        /// Creates a part of the same type.
        /// </summary>
        public abstract object CreateSame();

        /// <summary>
        /// Copies the settings of another part of the same type.
        /// </summary>
        public abstract void AssignFrom(object source);

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            GetPropsTable().Serialize(writer, this);
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            GetPropsTable().Deserialize(reader, this);
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
    }

    /// <summary>
    /// A chart part with a name, kept in a named collection.
    /// </summary>
    public abstract class ChartNamedObject : ChartObject, INamedObject
    {
        /// <summary>
        /// Gets or sets the name of this part.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Property table of the named parts: the name, then the keys a derived table adds.
        /// </summary>
        internal class PropsTable<T> : C1PropsTable<T> where T : ChartNamedObject
        {
            private const string NameKey = "Name";

            public PropsTable()
            {
                RegisterProp(NameKey, (w, o) => w.WriteIfNotNullOrEmpty(NameKey, o.Name), (r, o) => o.Name = r.ReadString());
            }
        }
    }

    /// <summary>
    /// The style of a chart part: its font, which follows the chart field's font until it is set.
    /// </summary>
    public class ChartStyle : IC1Serializable
    {
        private const string FontKey = "Font";
        private readonly object _owner;
        private readonly FontHolder _font;

        public ChartStyle(object owner) : this(owner, null)
        {
        }

        public ChartStyle(object owner, FontHolder parentFont)
        {
            _owner = owner;
            _font = new FontHolder(parentFont);
        }

        /// <summary>
        /// Gets the font of the style.
        /// </summary>
        public FontHolder Font
        {
            get { return _font; }
        }

        internal bool ShouldSerialize()
        {
            return _font.ShouldSerialize();
        }

        internal void Reset()
        {
            _font.Reset();
        }

        /// <summary>
        /// Copies the settings of another style.
        /// </summary>
        public void AssignFrom(ChartStyle source)
        {
            _font.UpdateFrom(source._font);
        }

        /// <summary>
        /// Hands the style to the chart that draws it.
        /// </summary>
        public void CopyTo(C1.WPF.Document.FlexChart.ChartStyle dst)
        {
            dst.Font = _font.EffectiveFont;
        }

        void IC1Serializable.Serialize(C1WriterBase writer)
        {
            if (_font.ShouldSerialize())
            {
                writer.WriteObject(FontKey, _font);
            }
        }

        void IC1Serializable.Deserialize(C1ReaderBase reader)
        {
            while (reader.ReadProp())
            {
                if (reader.PropName == FontKey)
                {
                    reader.ReadObject(_font);
                }
            }
        }

        void IC1Serializable.ReadProp(C1ReaderBase reader)
        {
        }
    }
}
