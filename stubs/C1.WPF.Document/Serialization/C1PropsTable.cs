// Stand-in for the document engine's property tables (C1.WPF.Document.Serialization): named properties of one
// type, written in registration order and read back by name.
using System;
using System.Collections.Generic;

namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// The properties of <typeparamref name="T"/>, each with its writer and reader.
    /// </summary>
    public class C1PropsTable<T> : IC1PropsTable
    {
        private readonly List<string> _order = new List<string>();
        private readonly Dictionary<string, KeyValuePair<Action<C1WriterBase, T>, Action<C1ReaderBase, T>>> _props =
            new Dictionary<string, KeyValuePair<Action<C1WriterBase, T>, Action<C1ReaderBase, T>>>();

        /// <summary>
        /// Registers a property; registering a name again replaces its writer and reader.
        /// </summary>
        public void RegisterProp(string name, Action<C1WriterBase, T> write, Action<C1ReaderBase, T> read)
        {
            if (!_props.ContainsKey(name))
            {
                _order.Add(name);
            }
            _props[name] = new KeyValuePair<Action<C1WriterBase, T>, Action<C1ReaderBase, T>>(write, read);
        }

        /// <summary>
        /// Writes every registered property of <paramref name="obj"/> in registration order.
        /// </summary>
        public void Serialize(C1WriterBase writer, object obj)
        {
            foreach (string name in _order)
            {
                Action<C1WriterBase, T> write = _props[name].Key;
                if (write != null)
                {
                    write(writer, (T)obj);
                }
            }
        }

        /// <summary>
        /// Reads the properties of <paramref name="obj"/>; a name the table does not hold goes to the object's
        /// own <see cref="IC1Serializable.ReadProp"/>.
        /// </summary>
        public void Deserialize(C1ReaderBase reader, object obj)
        {
            while (reader.ReadProp())
            {
                KeyValuePair<Action<C1WriterBase, T>, Action<C1ReaderBase, T>> prop;
                if (_props.TryGetValue(reader.PropName, out prop) && prop.Value != null)
                {
                    prop.Value(reader, (T)obj);
                }
                else
                {
                    IC1Serializable serializable = obj as IC1Serializable;
                    if (serializable != null)
                    {
                        serializable.ReadProp(reader);
                    }
                }
            }
        }
    }
}
