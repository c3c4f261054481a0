// Stand-in for the preview engine's serialization attributes (outside code): markers the engine's
// serializer reads from the classes it saves; they hold only the values they are given.
using System;

namespace C1.C1Preview.Serialization
{
    /// <summary>How a property or field is serialized (C1TypeSerializationAttribute).</summary>
    public enum C1TypeSerializationEnum
    {
        None,
        Content,
        Reference
    }

    /// <summary>Marks a class whose fields the serializer saves.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false)]
    public sealed class C1ClassSerializationAttribute : Attribute
    {
        public C1ClassSerializationAttribute(bool serializeFields)
        {
            SerializeFields = serializeFields;
        }

        public bool SerializeFields { get; private set; }
    }

    /// <summary>Marks the field that holds the parent, restored on load rather than saved.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class C1ParentReferenceAttribute : Attribute
    {
    }

    /// <summary>Marks a field that other objects refer to by reference.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class C1ReferenceDestAttribute : Attribute
    {
    }

    /// <summary>Marks a member saved only in the native (.c1d) format.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class C1C1dOnlySerializableAttribute : Attribute
    {
    }

    /// <summary>Marks a member saved only in the Open XML (.c1dx) format.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class C1OpenXmlOnlySerializableAttribute : Attribute
    {
    }

    /// <summary>How a member is stored in the Open XML format: as a part of its own, under a path.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class C1OpenXmlSerializationAttribute : Attribute
    {
        public C1OpenXmlSerializationAttribute(bool separatePart, string partPath)
        {
            SeparatePart = separatePart;
            PartPath = partPath;
        }

        public bool SeparatePart { get; private set; }

        public string PartPath { get; private set; }
    }

    /// <summary>How a collection is saved: whether its items and its own properties are written.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Class, AllowMultiple = false)]
    public sealed class C1CollectionSerializationAttribute : Attribute
    {
        public C1CollectionSerializationAttribute(bool serializeItems, bool serializeProperties)
        {
            SerializeItems = serializeItems;
            SerializeProperties = serializeProperties;
        }

        public bool SerializeItems { get; private set; }

        public bool SerializeProperties { get; private set; }
    }
}
