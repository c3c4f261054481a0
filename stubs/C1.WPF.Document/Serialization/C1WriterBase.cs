// Stand-in for the document engine's property writer (C1.WPF.Document.Serialization): writes named, typed
// property values; a value equal to its default is not written. C1XmlWriter writes them as XML elements.
using System;
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// Writes named property values.
    /// </summary>
    public abstract class C1WriterBase
    {
        /// <summary>Attribute that names the type of an element's object.</summary>
        public const string TypeAttribute = "type";

        protected C1WriterBase(C1Serializer serializer)
        {
            Serializer = serializer;
        }

        /// <summary>Gets the serializer that drives the writer.</summary>
        public C1Serializer Serializer { get; }

        /// <summary>Opens an element.</summary>
        protected abstract void BeginElement(string name);
        /// <summary>Writes an attribute of the open element.</summary>
        protected abstract void WriteAttribute(string name, string value);
        /// <summary>Writes the text of the open element.</summary>
        protected abstract void WriteText(string text);
        /// <summary>Closes the open element.</summary>
        protected abstract void EndElement();

        /// <summary>Writes an element holding a text.</summary>
        public void WriteElementString(string name, string value)
        {
            BeginElement(name);
            WriteText(value ?? string.Empty);
            EndElement();
        }

        public void WriteString(string name, string value)
        {
            WriteElementString(name, value);
        }

        public void WriteIfNotNullOrEmpty(string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                WriteElementString(name, value);
            }
        }

        public void WriteBool(string name, bool value, bool defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, value ? "True" : "False");
            }
        }

        public void WriteBool(string name, bool value)
        {
            WriteElementString(name, value ? "True" : "False");
        }

        public void WriteEnum<T>(string name, T value) where T : struct
        {
            WriteElementString(name, value.ToString());
        }

        public void WriteEnum<T>(string name, T value, T defValue) where T : struct
        {
            if (!value.Equals(defValue))
            {
                WriteElementString(name, value.ToString());
            }
        }

        /// <summary>Writes an optional enumeration value; nothing when it has no value.</summary>
        public void WriteNullableEnum<T>(string name, T? value) where T : struct
        {
            if (value.HasValue)
            {
                WriteElementString(name, value.Value.ToString());
            }
        }

        public void WriteInt(string name, int value, int defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Writes a culture by name unless it is the default one.</summary>
        public void WriteCulture(string name, CultureInfo value, CultureInfo defValue)
        {
            if (value != null && !value.Equals(defValue))
            {
                WriteElementString(name, value.Name);
            }
        }

        public void WriteFloat(string name, float value)
        {
            WriteElementString(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteFloat(string name, float value, float defValue)
        {
            if (value != defValue)
            {
                WriteFloat(name, value);
            }
        }

        public void WriteDouble(string name, double value)
        {
            WriteElementString(name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        public void WriteDouble(string name, double value, double defValue)
        {
            if (!value.Equals(defValue))
            {
                WriteDouble(name, value);
            }
        }

        public void WriteByte(string name, byte value, byte defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, value.ToString(CultureInfo.InvariantCulture));
            }
        }

        public void WriteChar(string name, char value, char defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, ((int)value).ToString(CultureInfo.InvariantCulture));
            }
        }

        public void WriteBytes(string name, byte[] value)
        {
            if (value != null)
            {
                WriteElementString(name, Convert.ToBase64String(value));
            }
        }

        public void WriteColor(string name, Color value, Color defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, C1.WPF.Document.C1Colors.ToString(value));
            }
        }

        public void WriteThickness(string name, Thickness value, Thickness defValue)
        {
            if (value != defValue)
            {
                WriteElementString(name, string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", value.Left, value.Top, value.Right, value.Bottom));
            }
        }

        /// <summary>
        /// Writes a brush unless it is a solid brush of the default colour.
        /// </summary>
        public void WriteBrush(string name, C1Brush brush, Color defValue)
        {
            C1SolidBrush solid = brush as C1SolidBrush;
            if (brush == null || (solid != null && solid.Color == defValue))
            {
                return;
            }
            WriteObject(name, brush);
        }

        public void WriteImage(string name, C1ImageHelper image)
        {
            if (image != null && image.Data != null)
            {
                WriteBytes(name, image.Data);
            }
        }

        /// <summary>
        /// Writes an object: a serializable object as an element holding its properties and naming its type, any
        /// other value as its invariant text.
        /// </summary>
        public void WriteObject(string name, object value, bool isCollectionElement = false, bool writeExpressionCode = false, bool checkElementTag = false)
        {
            if (value == null)
            {
                return;
            }
            BeginElement(name);
            Type type = value.GetType();
            string alias = Serializer.Aliases.GetAlias(type);
            if (!isCollectionElement || alias == null || alias != name)
            {
                WriteAttribute(TypeAttribute, alias ?? type.FullName);
            }
            IC1Serializable serializable = value as IC1Serializable;
            if (serializable != null)
            {
                serializable.Serialize(this);
            }
            else
            {
                WriteText(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            EndElement();
        }

        /// <summary>
        /// Writes a collection as an element holding one element per item, named by the item's type.
        /// </summary>
        public void WriteCollection(string name, IEnumerable items, bool writeEmpty, bool writeExpressionCode, bool checkElementTag)
        {
            WriteCollection(name, items, writeEmpty, writeExpressionCode, checkElementTag, false);
        }

        public void WriteCollection(string name, IEnumerable items, bool writeEmpty, bool writeExpressionCode, bool checkElementTag, bool isCollectionElement)
        {
            if (items == null)
            {
                return;
            }
            BeginElement(name);
            foreach (object item in items)
            {
                if (item != null)
                {
                    string alias = Serializer.Aliases.GetAlias(item.GetType()) ?? item.GetType().Name;
                    WriteObject(alias, item, isCollectionElement, writeExpressionCode, checkElementTag);
                }
            }
            EndElement();
        }
    }

    /// <summary>
    /// Writes property values as XML elements.
    /// </summary>
    public class C1XmlWriter : C1WriterBase
    {
        private readonly XmlWriter _xml;

        public C1XmlWriter(C1Serializer serializer, XmlWriter xml) : base(serializer)
        {
            _xml = xml;
        }

        protected override void BeginElement(string name) { _xml.WriteStartElement(name); }
        protected override void WriteAttribute(string name, string value) { _xml.WriteAttributeString(name, value); }
        protected override void WriteText(string text) { _xml.WriteString(text); }
        protected override void EndElement() { _xml.WriteEndElement(); }
    }
}
