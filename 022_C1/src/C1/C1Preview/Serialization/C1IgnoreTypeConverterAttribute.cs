using System;
using System.Windows.Controls;
using System.ComponentModel;

namespace C1.C1Preview.Serialization
{
    /// <summary>
    /// Attribute to disable customized serialization.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class C1IgnoreTypeConverterAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1IgnoreTypeConverterAttribute"/> class.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public C1IgnoreTypeConverterAttribute()
        { }
    }
}
