// Stand-in for the barcode engine's options base class (C1.BarCode): a cloneable set of options that tells its
// owner when a value changes. Only the called members.
using System;

namespace C1.BarCode
{
    /// <summary>
    /// Base of the barcode option sets.
    /// </summary>
    public abstract class BarCodeOptionsBase : ICloneable
    {
        /// <summary>
        /// Occurs when an option value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Tells the owner that an option value changed.
        /// </summary>
        protected void NotifyChangeValue()
        {
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Creates a copy of the options.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Copies the option values of another set.
        /// </summary>
        public abstract void AssignFrom(BarCodeOptionsBase source);
    }
}
