// Stand-in for the document engine's property reader (C1.WPF.Document.Serialization): steps through the named
// property values of one object and converts them. C1XmlNodeReader reads the elements C1XmlWriter writes.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// Reads the named property values of one object.
    /// </summary>
    public abstract class C1ReaderBase
    {
        protected C1ReaderBase(C1Serializer serializer)
        {
            Serializer = serializer;
        }

        /// <summary>Gets the serializer that drives the reader.</summary>
        public C1Serializer Serializer { get; }

        /// <summary>Moves to the next property; false when there is none.</summary>
        public abstract bool ReadProp();

        /// <summary>Gets the name of the current property.</summary>
        public abstract string PropName { get; }

        /// <summary>Gets the text of the current property.</summary>
        public abstract string ReadString();

        /// <summary>Gets an attribute of the current property, or null.</summary>
        public abstract string GetAttr(string name);

        /// <summary>Gets a reader over the properties of the current property's object.</summary>
        protected abstract C1ReaderBase GetChildReader();

        /// <summary>Gets readers over the items of the current property's collection.</summary>
        protected abstract IList<C1ReaderBase> GetItemReaders();

        public bool ReadBool()
        {
            string s = ReadString();
            int i;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out i))
            {
                return i != 0;
            }
            return bool.Parse(s);
        }

        public CultureInfo ReadCulture() { return CultureInfo.GetCultureInfo(ReadString()); }
        public int ReadInt() { return int.Parse(ReadString(), CultureInfo.InvariantCulture); }
        public byte ReadByte() { return byte.Parse(ReadString(), CultureInfo.InvariantCulture); }
        public float ReadFloat() { return float.Parse(ReadString(), CultureInfo.InvariantCulture); }
        public double ReadDouble() { return double.Parse(ReadString(), CultureInfo.InvariantCulture); }
        public char ReadChar() { return (char)int.Parse(ReadString(), CultureInfo.InvariantCulture); }
        public byte[] ReadBytes() { return Convert.FromBase64String(ReadString()); }

        /// <summary>Reads an enumeration value written by name or by number.</summary>
        public T ReadEnum<T>() where T : struct
        {
            return (T)Enum.Parse(typeof(T), ReadString(), true);
        }

        /// <summary>Reads an optional enumeration value.</summary>
        public T? ReadNullableEnum<T>() where T : struct
        {
            string s = ReadString();
            return string.IsNullOrEmpty(s) ? (T?)null : (T)Enum.Parse(typeof(T), s, true);
        }

        /// <summary>Sets or clears the <paramref name="mask"/> bits of <paramref name="flags"/>.</summary>
        public void ReadFlag(ref int flags, int mask)
        {
            Utils.SetFlag(ref flags, mask, ReadBool());
        }

        public Color ReadColor()
        {
            return C1.WPF.Document.C1Colors.Parse(ReadString());
        }

        public Thickness ReadThickness()
        {
            string[] parts = ReadString().Split(',');
            return new Thickness(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture),
                double.Parse(parts[2], CultureInfo.InvariantCulture), double.Parse(parts[3], CultureInfo.InvariantCulture));
        }

        public C1ImageHelper ReadImage()
        {
            return new C1ImageHelper(ReadBytes());
        }

        /// <summary>
        /// Reads a brush into <paramref name="brush"/>, moving <paramref name="handler"/> from the old brush to the new.
        /// </summary>
        public void ReadBrush(ref C1Brush brush, PropertyChangedEventHandler handler)
        {
            C1Brush read = ReadObject(null, null) as C1Brush;
            if (brush != null && handler != null)
            {
                brush.PropertyChanged -= handler;
            }
            brush = read;
            if (brush != null && handler != null)
            {
                brush.PropertyChanged += handler;
            }
        }

        /// <summary>
        /// Reads an object: into <paramref name="target"/> when it is given and serializable, else a new object of
        /// the type the data names (or <paramref name="type"/>). Returns the object read.
        /// </summary>
        public object ReadObject(object target, Type type = null)
        {
            Type named = Serializer.ResolveType(GetAttr(C1WriterBase.TypeAttribute)) ?? Serializer.ResolveType(PropName);
            if (target == null)
            {
                Type t = named ?? type;
                if (t == null)
                {
                    return ReadString();
                }
                if (!typeof(IC1Serializable).IsAssignableFrom(t))
                {
                    return TypeDescriptor.GetConverter(t).ConvertFromInvariantString(ReadString());
                }
                target = Activator.CreateInstance(t, true);
            }
            IC1Serializable serializable = target as IC1Serializable;
            if (serializable != null)
            {
                serializable.Deserialize(GetChildReader());
            }
            return target;
        }

        /// <summary>
        /// Reads the items of a collection property into <paramref name="collection"/>.
        /// </summary>
        public void ReadCollection(IC1SerializableCollection collection, Type itemType = null)
        {
            foreach (C1ReaderBase item in GetItemReaders())
            {
                collection.Add(item.ReadObject(null, itemType));
            }
        }

        /// <summary>Reads the items of a collection property into a list.</summary>
        public void ReadCollection<T>(List<T> list, Type itemType)
        {
            foreach (C1ReaderBase item in GetItemReaders())
            {
                list.Add((T)item.ReadObject(null, itemType ?? typeof(T)));
            }
        }
    }

    /// <summary>
    /// Reads the child elements of an XML element as property values.
    /// </summary>
    public class C1XmlNodeReader : C1ReaderBase
    {
        private readonly IList<XmlNodeWrapperBase> _props;
        private int _index = -1;

        /// <summary>Reads the child elements of <paramref name="node"/>.</summary>
        public C1XmlNodeReader(C1Serializer serializer, XmlNodeWrapperBase node) : base(serializer)
        {
            _props = node.GetChildren();
        }

        private C1XmlNodeReader(C1Serializer serializer, XmlNodeWrapperBase item, bool single) : base(serializer)
        {
            _props = new List<XmlNodeWrapperBase> { item };
            _index = 0;
        }

        private XmlNodeWrapperBase Current { get { return _props[_index]; } }

        public override bool ReadProp()
        {
            if (_index + 1 >= _props.Count)
            {
                return false;
            }
            _index++;
            return true;
        }

        public override string PropName { get { return Current.Name; } }
        public override string ReadString() { return Current.GetInnerText(); }
        public override string GetAttr(string name) { return Current.GetAttr(name); }
        protected override C1ReaderBase GetChildReader() { return new C1XmlNodeReader(Serializer, Current); }

        protected override IList<C1ReaderBase> GetItemReaders()
        {
            List<C1ReaderBase> items = new List<C1ReaderBase>();
            foreach (XmlNodeWrapperBase item in Current.GetChildren())
            {
                items.Add(new C1XmlNodeReader(Serializer, item, true));
            }
            return items;
        }
    }
}
