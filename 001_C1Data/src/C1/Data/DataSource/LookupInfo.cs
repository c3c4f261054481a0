using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.Data.ClientViews;

namespace C1.Data.DataSource
{
    /// <summary>
    /// What a lookup (combo) column needs for a navigation property: the entities it can hold,
    /// the property shown for each, and the path a grid sorts the column by.
    /// </summary>
    public class LookupInfo
    {
        private LookupInfo(IClientView itemsSource, string displayPath, string sortPath)
        {
            ItemsSource = itemsSource;
            DisplayPath = displayPath;
            SortPath = sortPath;
        }

        /// <summary>
        /// The view of all entities of the lookup's type.
        /// </summary>
        internal IClientView ItemsSource { get; private set; }

        internal ICollectionView ItemsSourceView
        {
            get { return (ICollectionView)ItemsSource; }
        }

        /// <summary>
        /// The entity property shown in the combo: the first string property, or null to show the
        /// entity itself.
        /// </summary>
        public string DisplayPath { get; private set; }

        public string SortPath { get; private set; }

        /// <summary>
        /// Maps each loaded entity to the text shown for it.
        /// </summary>
        internal IDictionary FillDataMap()
        {
            var map = new Dictionary<object, object>();
            foreach (var item in ItemsSourceView)
            {
                var display = DisplayPath == null ? null : TypeDescriptor.GetProperties(item)[DisplayPath];
                map[item] = display == null ? item : display.GetValue(item);
            }
            return map;
        }

        /// <summary>
        /// The lookup for property <paramref name="propertyName"/> of <paramref name="ownerType"/>,
        /// or null when the property does not hold an entity.
        /// </summary>
        internal static LookupInfo GetFrom(ClientScope scope, Type ownerType, string propertyName)
        {
            var property = TypeDescriptor.GetProperties(ownerType)[propertyName];
            return property == null ? null : Create(scope, property.PropertyType, propertyName);
        }

        /// <summary>
        /// The lookup over the entities of <paramref name="propertyType"/>, or null when it is no
        /// entity type.
        /// </summary>
        internal static LookupInfo GetFrom(ClientScope scope, Type propertyType)
        {
            return Create(scope, propertyType, null);
        }

        private static LookupInfo Create(ClientScope scope, Type lookupType, string propertyName)
        {
            if (scope == null)
                return null;
            var entityType = scope.ClientCache.Database.GetEntityType(lookupType);
            if (entityType == null || !lookupType.IsAssignableFrom(entityType.ClrType))
                return null;

            var display = entityType.Properties.Cast<PropertyDescriptor>().FirstOrDefault(p => p.PropertyType == typeof(string));
            var displayPath = display == null ? null : display.Name;
            var sortPath = propertyName == null ? displayPath
                : displayPath == null ? propertyName : propertyName + "." + displayPath;
            var itemsSource = ClientViewSource.CreateView(entityType.ClrType, scope, 0, 0, VirtualModeKind.None);
            return new LookupInfo(itemsSource, displayPath, sortPath);
        }
    }
}
