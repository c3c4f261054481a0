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
    internal abstract class TypedViewRow<t> : ViewRow
    {
        internal ViewImpl<t> _view
        {
            get { return (ViewImpl<t>)Owner; }
        }

        public t Item
        {
            get { return (t)ValueInternal; }
            set { ValueInternal = value; }
        }

        internal bool Equals(t item)
        {
            return EqualityComparer<t>.Default.Equals(Item, item);
        }

        internal TypedViewRow(t item, ViewImpl<t> view)
            : base(view, item)
        { }

        /// <summary>
        /// If the change does not carry a PropertyDescriptor, the name is null, which reports every
        /// property as changed.
        /// </summary>
        static string GetPropertyName(ChangeRecord<t> change)
        {
            var propertyDescriptor = change.Value as PropertyDescriptor;
            return propertyDescriptor == null ? null : propertyDescriptor.Name;
        }

        internal void OnPropertyChanged(ChangeRecord<t> change)
        {
            OnPropertyChanged(GetPropertyName(change));
        }
        

        /// <summary>
        /// Shared per t for building expressions that read row.Item.
        /// </summary>
        internal static PropertyInfo ItemPropertyInfo = typeof(TypedViewRow<t>).GetProperty(nameof(Item), typeof(t));
        internal static readonly ParameterExpression RowParameter = Expression.Parameter(typeof(TypedViewRow<t>), "row");
        internal static readonly Expression ItemExpression = Expression.Property(RowParameter, ItemPropertyInfo);
    }
}
