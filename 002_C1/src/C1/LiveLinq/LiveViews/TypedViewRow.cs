/*
 * Adds a typed Item over the untyped value that the base row stores, together with typed equality
 * and a way to turn a change record into a property-changed notification. The row parameter and
 * the Item expression are static, so they are built once per T and shared by every expression that
 * reads row.Item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using C1.LiveLinq.Utils;
using System.Linq.Expressions;
using System.Reflection;


namespace C1.LiveLinq.LiveViews
{
    [DebuggerDisplay("{" + nameof(Item) + "}", Type = nameof(ViewRow))]
    internal abstract class TypedViewRow<T> : ViewRow
    {
        internal ViewImpl<T> _view
        {
            get { return (ViewImpl<T>)Owner; }
        }

        public T Item
        {
            get { return (T)ValueInternal; }
            set { ValueInternal = value; }
        }

        internal bool Equals(T item)
        {
            // Uses the default comparer for T, so an IEquatable implementation or an Equals
            // override on the item decides.
            return EqualityComparer<T>.Default.Equals(Item, item);
        }

        internal TypedViewRow(T item, ViewImpl<T> view)
            : base(view, item)
        { }

        static string GetPropertyName(ChangeRecord<T> change)
        {
            var propertyDescriptor = change.Value as PropertyDescriptor;
            // A change whose value is not a property descriptor gives null, the property-changed
            // convention for "all properties changed".
            return propertyDescriptor == null ? null : propertyDescriptor.Name;
        }

        internal void OnPropertyChanged(ChangeRecord<T> change)
        {
            OnPropertyChanged(GetPropertyName(change));
        }
        

        /// <summary>
        /// Shared per T for building expressions that read row.Item.
        /// </summary>
        internal static PropertyInfo ItemPropertyInfo = typeof(TypedViewRow<T>).GetProperty(nameof(Item), typeof(T));
        internal static readonly ParameterExpression RowParameter = Expression.Parameter(typeof(TypedViewRow<T>), "row");
        internal static readonly Expression ItemExpression = Expression.Property(RowParameter, ItemPropertyInfo);
    }
}
