// Stand-in for the preview engine's native serializer (outside code): writes each property as its
// id, a type tag and the value, and nested objects as a section ended by an end mark, the layout
// SerializationReader reads back.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace C1.C1Preview.NativeSerialization
{
    /// <summary>
    /// Writes IC1NativeSerializable objects. The Write members skip a value equal to its default, so
    /// the reader leaves the field as it is.
    /// </summary>
    public class SerializationWriter
    {
        internal const int EndMark = -1;

        internal enum Tag : byte
        {
            Null,
            Int32,
            Int64,
            Double,
            Boolean,
            String,
            Bytes,
            Image,
            Icon,
            Object,
            List
        }

        private readonly BinaryWriter _writer;

        public SerializationWriter(Stream stream)
        {
            _writer = new BinaryWriter(stream, Encoding.UTF8);
        }

        /// <summary>Writes the object's properties and the end mark.</summary>
        public void Serialize(IC1NativeSerializable obj)
        {
            obj.Serialize(this);
            _writer.Write(EndMark);
            _writer.Flush();
        }

        private void Begin(int propId, Tag tag)
        {
            _writer.Write(propId);
            _writer.Write((byte)tag);
        }

        public void WriteInt32(int propId, int value, int defaultValue)
        {
            if (value == defaultValue)
                return;
            Begin(propId, Tag.Int32);
            _writer.Write(value);
        }

        public void WriteInt64(int propId, long value, long defaultValue)
        {
            if (value == defaultValue)
                return;
            WriteInt(propId, value);
        }

        public void WriteInt(int propId, long value)
        {
            Begin(propId, Tag.Int64);
            _writer.Write(value);
        }

        public void WriteStr(int propId, string value)
        {
            if (value == null)
                return;
            Begin(propId, Tag.String);
            _writer.Write(value);
        }

        /// <summary>Writes a struct that serializes itself, unless it equals the default.</summary>
        public void WriteStruct<T>(int propId, T value, T defaultValue) where T : struct
        {
            if (value.Equals(defaultValue))
                return;
            WriteObj(propId, value, false, false);
        }

        /// <summary>Writes a referenced object inline; null is not written.</summary>
        public void WriteReference(int propId, object value)
        {
            if (value == null)
                return;
            WriteObj(propId, value, false, false);
        }

        /// <summary>
        /// Writes a value of any kind the reader knows: numbers, strings, bytes, images, icons and
        /// IC1NativeSerializable objects (with their type name).
        /// </summary>
        public void WriteObj(int propId, object value, bool asReference, bool compress)
        {
            _writer.Write(propId);
            WriteValue(value);
        }

        private void WriteValue(object value)
        {
            if (value == null)
            {
                _writer.Write((byte)Tag.Null);
            }
            else if (value is int)
            {
                _writer.Write((byte)Tag.Int32);
                _writer.Write((int)value);
            }
            else if (value is long || value is Enum)
            {
                _writer.Write((byte)Tag.Int64);
                _writer.Write(Convert.ToInt64(value));
            }
            else if (value is double || value is float)
            {
                _writer.Write((byte)Tag.Double);
                _writer.Write(Convert.ToDouble(value));
            }
            else if (value is bool)
            {
                _writer.Write((byte)Tag.Boolean);
                _writer.Write((bool)value);
            }
            else if (value is string)
            {
                _writer.Write((byte)Tag.String);
                _writer.Write((string)value);
            }
            else if (value is byte[])
            {
                _writer.Write((byte)Tag.Bytes);
                WriteBytes((byte[])value);
            }
            else if (value is Image)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ((Image)value).Save(ms, ImageFormat.Png);
                    _writer.Write((byte)Tag.Image);
                    WriteBytes(ms.ToArray());
                }
            }
            else if (value is Icon)
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    ((Icon)value).Save(ms);
                    _writer.Write((byte)Tag.Icon);
                    WriteBytes(ms.ToArray());
                }
            }
            else if (value is IC1NativeSerializable)
            {
                _writer.Write((byte)Tag.Object);
                _writer.Write(value.GetType().AssemblyQualifiedName);
                ((IC1NativeSerializable)value).Serialize(this);
                _writer.Write(EndMark);
            }
            else
            {
                throw new NotSupportedException(string.Format("Cannot serialize a value of type {0}.", value.GetType()));
            }
        }

        private void WriteBytes(byte[] data)
        {
            _writer.Write(data.Length);
            _writer.Write(data);
        }

        /// <summary>Writes the items of a collection (serializer names the collection serializer).</summary>
        internal void WriteCollection(int propId, System.Collections.IEnumerable items, object serializer, bool asReference)
        {
            System.Collections.Generic.List<object> list = new System.Collections.Generic.List<object>();
            foreach (object item in items)
                list.Add(item);
            Begin(propId, Tag.List);
            _writer.Write(list.Count);
            foreach (object item in list)
                WriteValue(item);
        }
    }
}
