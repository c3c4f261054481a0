// Stand-in for the document engine's document parameters (C1.WPF.Document): a named, typed value that a document
// source asks for before it generates, kept in the source's parameter collection.
using System;
using System.Collections.ObjectModel;
using C1.WPF.Document.Serialization;

namespace C1.WPF.Document
{
    /// <summary>The types of parameter values.</summary>
    public enum ParameterType { String, Integer, Float, Boolean, DateTime }

    /// <summary>
    /// A parameter of a document source.
    /// </summary>
    public abstract class Parameter : NamedObject
    {
        /// <summary>Gets or sets the type of the parameter's value.</summary>
        public ParameterType DataType { get; set; }
        /// <summary>Gets or sets the value.</summary>
        public object Value { get; set; }
        /// <summary>Gets or sets whether an empty string is a valid value.</summary>
        public bool AllowBlank { get; set; }
        /// <summary>Gets or sets whether the value may be null.</summary>
        public bool Nullable { get; set; }
        /// <summary>Gets or sets whether the value is a list of values.</summary>
        public bool MultiValue { get; set; }

        /// <summary>Gets the document source whose parameter collection holds the parameter.</summary>
        public C1DocumentSource DocumentSource
        {
            get
            {
                ParameterCollection collection = Owner as ParameterCollection;
                return collection == null ? null : collection.Owner as C1DocumentSource;
            }
        }

        /// <summary>Called when a property of the parameter changes.</summary>
        protected virtual void OnPropertyChanged()
        {
        }

        /// <summary>Gets the table of the parameter's properties.</summary>
        protected abstract IC1PropsTable GetPropsTable();

        public override void AssignFrom(object source)
        {
            Parameter p = (Parameter)source;
            Name = p.Name;
            DataType = p.DataType;
            Value = p.Value;
            AllowBlank = p.AllowBlank;
            Nullable = p.Nullable;
            MultiValue = p.MultiValue;
        }

        /// <summary>
        /// Property table of the parameters: name, value and flags, then the keys a derived table adds.
        /// </summary>
        public class PropsTable<T> : C1PropsTable<T> where T : Parameter
        {
            private const string NameKey = "Name";
            private const string DataTypeKey = "DataType";
            private const string ValueKey = "Value";
            private const string AllowBlankKey = "AllowBlank";
            private const string NullableKey = "Nullable";
            private const string MultiValueKey = "MultiValue";

            public PropsTable()
            {
                RegisterProp(NameKey, (w, p) => w.WriteIfNotNullOrEmpty(NameKey, p.Name), (r, p) => p.Name = r.ReadString());
                RegisterProp(DataTypeKey, (w, p) => w.WriteEnum(DataTypeKey, p.DataType, ParameterType.String), (r, p) => p.DataType = r.ReadEnum<ParameterType>());
                RegisterProp(ValueKey, (w, p) => w.WriteObject(ValueKey, p.Value), (r, p) => p.Value = r.ReadObject(null, null));
                RegisterProp(AllowBlankKey, (w, p) => w.WriteBool(AllowBlankKey, p.AllowBlank, false), (r, p) => p.AllowBlank = r.ReadBool());
                RegisterProp(NullableKey, (w, p) => w.WriteBool(NullableKey, p.Nullable, false), (r, p) => p.Nullable = r.ReadBool());
                RegisterProp(MultiValueKey, (w, p) => w.WriteBool(MultiValueKey, p.MultiValue, false), (r, p) => p.MultiValue = r.ReadBool());
            }
        }
    }

    /// <summary>
    /// The parameters of a document source, found by name ignoring case.
    /// </summary>
    public class ParameterCollection : Collection<Parameter>, IC1SerializableCollection
    {
        /// <summary>Gets or sets the document source that holds the collection.</summary>
        public object Owner { get; set; }

        /// <summary>Gets the parameter with a name, or null.</summary>
        public Parameter this[string name]
        {
            get
            {
                foreach (Parameter p in this)
                {
                    if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return p;
                    }
                }
                return null;
            }
        }

        protected override void InsertItem(int index, Parameter item)
        {
            item.Owner = this;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, Parameter item)
        {
            item.Owner = this;
            base.SetItem(index, item);
        }

        void IC1SerializableCollection.Add(object item)
        {
            Add((Parameter)item);
        }
    }
}
