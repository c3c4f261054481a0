using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace C1.C1Preview.Serialization
{
    /// <summary>
    /// Attribute which specifies the type of serialization
    /// of a property or field.
    /// </summary>
    /// <remarks>
    /// <note type="caution">
    /// This attribute is not intended to be used by end-user.
    /// </note>
    /// </remarks>
    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class C1TypeSerializationAttribute : Attribute
    {
        /// <summary>
        /// Serialization kind reported by Type and by ToString.
        /// </summary>
        private C1TypeSerializationEnum _type;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1TypeSerializationAttribute"/> class.
        /// </summary>
        /// <param name="type">
        /// The type of serialization for the property to which this attribute is applied.
        /// </param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1TypeSerializationAttribute(C1TypeSerializationEnum type)
        {
            _type = type;
        }

        /// <summary>
        /// Returns string representation of <see cref="Type"/> property.
        /// </summary>
        /// <returns>String representation of <see cref="Type"/> property.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ToString()
        {
            return _type.ToString();
        }

        /// <summary>
        /// Gets the type of serialization for the property to which this attribute 
        /// is applied.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1TypeSerializationEnum Type
        {
            get { return _type; }
        }
    }
}
