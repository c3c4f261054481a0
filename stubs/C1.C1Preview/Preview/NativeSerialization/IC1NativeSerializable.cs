// Stand-in for the preview engine's native serialization interface (outside code).

namespace C1.C1Preview.NativeSerialization
{
    /// <summary>
    /// An object that writes its properties to a SerializationWriter and reads them back from a
    /// SerializationReader, each under its own property id.
    /// </summary>
    public interface IC1NativeSerializable
    {
        void Serialize(SerializationWriter writer);

        void Deserialize(SerializationReader reader);
    }
}
