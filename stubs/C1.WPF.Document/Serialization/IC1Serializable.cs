// Stand-in for the document engine's serialization contracts (C1.WPF.Document.Serialization): an object that
// writes and reads its own properties, a property table, and a collection that accepts read items.
namespace C1.WPF.Document.Serialization
{
    /// <summary>
    /// An object that writes and reads its properties.
    /// </summary>
    public interface IC1Serializable
    {
        /// <summary>Writes the object's properties.</summary>
        void Serialize(C1WriterBase writer);
        /// <summary>Reads the object's properties.</summary>
        void Deserialize(C1ReaderBase reader);
        /// <summary>Reads a property that the object's property table does not know.</summary>
        void ReadProp(C1ReaderBase reader);
    }

    /// <summary>
    /// A table of the properties of one type, each with its writer and reader.
    /// </summary>
    public interface IC1PropsTable
    {
        /// <summary>Writes every property of <paramref name="obj"/>.</summary>
        void Serialize(C1WriterBase writer, object obj);
        /// <summary>Reads the properties of <paramref name="obj"/>.</summary>
        void Deserialize(C1ReaderBase reader, object obj);
    }

    /// <summary>
    /// A collection that the reader fills with the items it reads.
    /// </summary>
    public interface IC1SerializableCollection
    {
        /// <summary>Adds a read item.</summary>
        void Add(object item);
    }
}
