using System;
using System.Collections.Generic;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq
{
    /// <summary>
    /// Provides data for the <see cref="IObservableSource{T}.Changed"/> event.
    /// </summary>
    /// <typeparam name="T">Item type.</typeparam>
    public class SourceChangeEventArgs<T> : EventArgs, IEquatable<SourceChangeEventArgs<T>>
    {
        /// <summary>
        /// A <see cref="SourceChangeEventArgs{T}"/> object that represents a Reset event.
        /// </summary>
        internal static readonly SourceChangeEventArgs<T> Reset = new SourceChangeEventArgs<T>(default(T), SourceChangeType.Reset, -1);

        /// <summary>
        /// Extra payload carried with the event. It takes no part in equality, hashing or ToString.
        /// </summary>
        internal virtual object Details { get; set; }

        /// <summary>
        /// Gets the item in the collection that was changed.
        /// </summary>
        public T Item { get; private set; }

        /// <summary>
        /// Gets the type of change that has occurred.
        /// </summary>
        public SourceChangeType ChangeType { get; private set; }

        /// <summary>
        /// Gets the ordinal of the item.
        /// </summary>
        /// <remarks>
        /// For many collections the ordinal of the item is not available. This property will return -1 when the ordinal is not available.
        /// <see cref="IObservableSource{T}.SupportsItemOrdinals"/> can be used to determine if the ordinal is supported by the collection.
        /// If supported, then you may need to call <see cref="IObservableSource{T}.EnableItemOrdinals"/> on the collection to make the
        /// ordinal available.
        /// </remarks>
        public int Ordinal { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceChangeEventArgs{T}"/> class.
        /// </summary>
        /// <param name="item">The item that was changed.</param>
        /// <param name="changeType">The type of change.</param>
        /// <param name="ordinal">The ordinal of the item, or -1 when not available.</param>
        public SourceChangeEventArgs(T item, SourceChangeType changeType, int ordinal)
        {
            // A Reset uses default(T) as its item and -1 as its ordinal.
            Item = item;
            ChangeType = changeType;
            Ordinal = ordinal;
        }

        /// <summary>
        /// Returns a value indicating whether this <see cref="SourceChangeEventArgs{T}"/> instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">Another object to compare to.</param>
        /// <returns><see langword="true"/> if <paramref name="obj"/> and this instance are the same type and represent the same value;
        /// otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            var args = obj as SourceChangeEventArgs<T>;

            if (args == null)
                return false;

            return Equals(args);
        }

        /// <summary>
        /// Returns the hash code for this <see cref="SourceChangeEventArgs{T}"/> instance.
        /// </summary>
        /// <returns>A 32-bit signed integer hash code.</returns>
        public override int GetHashCode()
        {
            // Every Reset hashes to 0, to match Equals, which treats any two Resets as equal
            // whatever their items.
            if (ChangeType == SourceChangeType.Reset)
                return 0;

            // Ordinal is left out of the hash because Equals ignores it as well.
            int hash = ChangeType.GetHashCode();
            if (Item != null)
                hash ^= Item.GetHashCode();

            return hash;
        }

        /// <summary>
        /// Returns a value indicating whether this <see cref="SourceChangeEventArgs{T}"/> instance and a specified <see cref="SourceChangeEventArgs{T}"/> object represent the same value.
        /// </summary>
        /// <param name="args">A <see cref="SourceChangeEventArgs{T}"/> object to compare to this instance.</param>
        /// <returns><see langword="true"/> if this instance and <paramref name="args"/> have the same value; otherwise, <see langword="false"/>.</returns>
        public bool Equals(SourceChangeEventArgs<T> args)
        {
            if (args == null)
                return false;

            // Any two Reset events are equal, ignoring item and ordinal.
            if (args.ChangeType == SourceChangeType.Reset && ChangeType == SourceChangeType.Reset)
            {
                return true;
            }

            // Otherwise events are equal when their change type and item match. Ordinal is not
            // compared, so the same change at two positions counts as equal.
            return (args.ChangeType == ChangeType) && EqualityComparer<T>.Default.Equals(args.Item, Item);
        }

        /// <summary>
        /// Returns a string that represents the current event.
        /// </summary>
        /// <returns>A string that represents the current event.</returns>
        public override string ToString()
        {
            // The braces are passed in as char arguments because literal braces would be read as
            // format placeholders.
            return string.Format("{0} Item = {1}, ChangeType = {2}, Ordinal = {3} {4}", '{', Item, ChangeType, Ordinal, '}');
        }
    }
}
