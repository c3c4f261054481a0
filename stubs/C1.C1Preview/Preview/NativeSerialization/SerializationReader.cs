// Stand-in for the preview engine's native deserializer (outside code): reads what
// SerializationWriter writes, one property at a time.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using Tag = C1.C1Preview.NativeSerialization.SerializationWriter.Tag;

namespace C1.C1Preview.NativeSerialization
{
    /// <summary>
    /// Reads IC1NativeSerializable objects. Next moves to the next property of the object being read
    /// (false at its end mark), skipping a value that was not read; PropId is its id.
    /// </summary>
    public class SerializationReader
    {
        /// <summary>The object a nested object is being read for.</summary>
        public class Section
        {
            internal Section(object parent)
            {
                ComplexOwner = parent;
            }

            public object ComplexOwner { get; private set; }

            public object NS_Parent
            {
                get { return ComplexOwner; }
            }
        }

        private readonly BinaryReader _reader;
        private readonly Stack<Section> _sections = new Stack<Section>();
        private readonly Stack<object> _targets = new Stack<object>();
        private int _propId;
        private bool _pending;

        public SerializationReader(Stream stream)
        {
            _reader = new BinaryReader(stream, Encoding.UTF8);
        }

        /// <summary>Reads the properties of target, whose parent is owner.</summary>
        public void Deserialize(IC1NativeSerializable target, object owner)
        {
            ReadInto(target, owner);
        }

        private void ReadInto(IC1NativeSerializable target, object owner)
        {
            _sections.Push(new Section(owner));
            _targets.Push(target);
            _pending = false;
            target.Deserialize(this);
            // A reader that stopped before the end mark still leaves the stream after it.
            while (Next())
            {
            }
            _targets.Pop();
            _sections.Pop();
            _pending = false;
        }

        public Section Reader
        {
            get { return _sections.Peek(); }
        }

        public Section c1Section
        {
            get { return _sections.Peek(); }
        }

        public int PropId
        {
            get { return _propId; }
        }

        /// <summary>Moves to the next property; false at the end of the current object.</summary>
        public bool Next()
        {
            if (_pending)
                ReadValue(null);
            _propId = _reader.ReadInt32();
            _pending = _propId != SerializationWriter.EndMark;
            return _pending;
        }

        public bool Read()
        {
            return Next();
        }

        public int ReadInt32()
        {
            return Convert.ToInt32(ReadValue(null));
        }

        public long ReadInt64()
        {
            return Convert.ToInt64(ReadValue(null));
        }

        public long ReadInt()
        {
            return ReadInt64();
        }

        public string ReadStr()
        {
            return (string)ReadValue(null);
        }

        /// <summary>Reads a struct written by WriteStruct into value.</summary>
        public void ReadStruct<T>(ref T value) where T : struct
        {
            object boxed = value;
            value = (T)ReadValue(boxed);
        }

        /// <summary>Reads a referenced object, into current when it is of the stored type.</summary>
        public T ReadReference<T>(T current) where T : class
        {
            return (T)ReadValue(current);
        }

        /// <summary>Reads a value; a stored object is read into target when target has its type.</summary>
        public object ReadObj(object target, object arg1, object arg2)
        {
            return ReadValue(target);
        }

        private object ReadValue(object target)
        {
            _pending = false;
            Tag tag = (Tag)_reader.ReadByte();
            switch (tag)
            {
                case Tag.Null:
                    return null;
                case Tag.Int32:
                    return _reader.ReadInt32();
                case Tag.Int64:
                    return _reader.ReadInt64();
                case Tag.Double:
                    return _reader.ReadDouble();
                case Tag.Boolean:
                    return _reader.ReadBoolean();
                case Tag.String:
                    return _reader.ReadString();
                case Tag.Bytes:
                    return ReadBytes();
                case Tag.Image:
                    return Image.FromStream(new MemoryStream(ReadBytes()));
                case Tag.Icon:
                    return new Icon(new MemoryStream(ReadBytes()));
                case Tag.List:
                    {
                        int count = _reader.ReadInt32();
                        System.Collections.IList list = target as System.Collections.IList;
                        if (list != null)
                            list.Clear();
                        for (int i = 0; i < count; i++)
                        {
                            object item = ReadValue(null);
                            if (list != null)
                                list.Add(item);
                        }
                        return target;
                    }
                case Tag.Object:
                    Type type = Type.GetType(_reader.ReadString(), true);
                    object obj = target != null && target.GetType() == type
                        ? target
                        : Activator.CreateInstance(type, true);
                    ReadInto((IC1NativeSerializable)obj, _targets.Count > 0 ? _targets.Peek() : null);
                    return obj;
                default:
                    throw new InvalidDataException("Unknown value in the serialized data.");
            }
        }

        private byte[] ReadBytes()
        {
            int length = _reader.ReadInt32();
            return _reader.ReadBytes(length);
        }
    }
}
