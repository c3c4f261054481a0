// Stand-in for the document engine's serializer (C1.WPF.Document.Serialization): writes an object graph as XML
// through C1XmlWriter and reads it back through C1XmlNodeReader, naming types by their registered aliases.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Xml;

namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// Names and numeric ids of the types a serializer writes.
    /// </summary>
    public class TypeAliases
    {
        private readonly Dictionary<Type, string> _names = new Dictionary<Type, string>();
        private readonly Dictionary<string, Type> _types = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, Type> _ids = new Dictionary<int, Type>();

        /// <summary>
        /// Registers a type under one or more comma-separated names (the first is written) and an id.
        /// </summary>
        public void RegisterTypeAlias(Type type, string names, int id)
        {
            string[] parts = names.Split(',');
            _names[type] = parts[0].Trim();
            foreach (string part in parts)
            {
                _types[part.Trim()] = type;
            }
            _ids[id] = type;
        }

        /// <summary>Gets the name written for a type, or null.</summary>
        public string GetAlias(Type type)
        {
            string name;
            return _names.TryGetValue(type, out name) ? name : null;
        }

        /// <summary>Gets the type registered under a name, or null.</summary>
        public Type GetType(string alias)
        {
            Type type;
            return alias != null && _types.TryGetValue(alias, out type) ? type : null;
        }

        /// <summary>Gets the type registered under an id, or null.</summary>
        public Type GetType(int id)
        {
            Type type;
            return _ids.TryGetValue(id, out type) ? type : null;
        }
    }

    /// <summary>
    /// Writes and reads object graphs as XML.
    /// </summary>
    public class C1Serializer
    {
        /// <summary>Gets or sets the type names.</summary>
        public TypeAliases Aliases { get; set; } = new TypeAliases();
        /// <summary>Gets or sets the object being written or read.</summary>
        public object RootObject { get; set; }
        /// <summary>Gets or sets the folder that relative file names are resolved against.</summary>
        public string BasePath { get; set; }
        /// <summary>Gets or sets the format version of the data read.</summary>
        public C1FormatVersion FormatVersion { get; set; }

        /// <summary>Called before an object graph is written.</summary>
        protected virtual void InitSerialize()
        {
        }

        /// <summary>Called before an object graph is read.</summary>
        protected virtual void InitDeserialize()
        {
        }

        /// <summary>Loads the assembly that holds a type named in the data.</summary>
        protected virtual Assembly LoadAssembly(string assemblyName)
        {
            return Assembly.Load(assemblyName);
        }

        /// <summary>
        /// Finds the type of a written element: its alias, else its full type name.
        /// </summary>
        public Type ResolveType(string alias)
        {
            Type type = Aliases.GetType(alias);
            if (type == null && alias != null)
            {
                type = Type.GetType(alias, false);
            }
            return type;
        }

        /// <summary>
        /// Writes <paramref name="obj"/> as the element <paramref name="name"/>.
        /// </summary>
        public void Serialize(XmlWriter xml, string name, object obj)
        {
            InitSerialize();
            RootObject = obj;
            new C1XmlWriter(this, xml).WriteObject(name, obj);
        }

        /// <summary>
        /// Writes <paramref name="obj"/> as an XML document to a stream.
        /// </summary>
        public void Serialize(Stream stream, string name, object obj)
        {
            using (XmlWriter xml = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true }))
            {
                Serialize(xml, name, obj);
            }
        }

        /// <summary>
        /// Reads the properties of <paramref name="obj"/> from an element.
        /// </summary>
        public void Deserialize(XmlNodeWrapperBase node, IC1Serializable obj)
        {
            InitDeserialize();
            RootObject = obj;
            obj.Deserialize(new C1XmlNodeReader(this, node));
        }
    }

    /// <summary>
    /// Version of a serialization format.
    /// </summary>
    public class C1FormatVersion
    {
        public C1FormatVersion(string formatVersion, string assemblyVersion)
        {
            FormatVersion = formatVersion;
            AssemblyVersion = assemblyVersion;
        }

        /// <summary>Gets the format version.</summary>
        public string FormatVersion { get; }
        /// <summary>Gets the version of the assembly that wrote the data.</summary>
        public string AssemblyVersion { get; }
    }
}
