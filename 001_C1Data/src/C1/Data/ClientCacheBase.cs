using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq.Utils;

namespace C1.Data
{
    /// <summary>
    /// Client-side cache of one context object. It keeps the state of the context's entity sets and
    /// of the entities it tracks as last loaded or saved, so changes can be rejected (restored) or
    /// saved (handed to the context, which then becomes the new saved state).
    /// </summary>
    public abstract class ClientCacheBase
    {
        private readonly List<ClientScope> _scopes = new List<ClientScope>();
        private readonly Dictionary<ClientEntityType, object[]> _setStates = new Dictionary<ClientEntityType, object[]>();
        private readonly Dictionary<object, object[]> _valueStates = new Dictionary<object, object[]>();

        protected ClientCacheBase(object context)
        {
            Argument.NotNull(context, "context");
            Context = context;
            Database = new ClientDatabase(context.GetType());
            TakeSnapshot();
        }

        internal object Context { get; private set; }

        internal ClientDatabase Database { get; private set; }

        internal ClientScope CreateScope()
        {
            var scope = new ClientScope(this);
            _scopes.Add(scope);
            return scope;
        }

        internal void RemoveScope(ClientScope scope)
        {
            _scopes.Remove(scope);
        }

        /// <summary>
        /// The items of the entity set holding T, as the context has them now.
        /// </summary>
        internal IEnumerable<T> GetItems<T>()
        {
            var entityType = Database.GetEntityType(typeof(T));
            if (entityType == null)
                throw new InvalidOperationException(StringExtensions.InvariantFormat(EMData.EF_EntitySetNotFoundByType, typeof(T)));
            return entityType.GetItems(Context).OfType<T>();
        }

        /// <summary>
        /// Starts tracking an entity that is not in an entity set yet; its values as they are now
        /// are what RejectChanges restores.
        /// </summary>
        internal void Track(object entity)
        {
            if (entity != null && !_valueStates.ContainsKey(entity))
                _valueStates.Add(entity, ReadValues(entity));
        }

        /// <summary>
        /// Restores every entity set and every tracked entity to its last saved state, then asks
        /// the scopes to refresh their views.
        /// </summary>
        internal void RejectChanges()
        {
            foreach (var set in _setStates)
            {
                var items = set.Key.GetItems(Context);
                if (!items.Cast<object>().SequenceEqual(set.Value))
                {
                    items.Clear();
                    foreach (var item in set.Value)
                        items.Add(item);
                }
            }
            foreach (var entity in _valueStates)
            {
                var properties = WritableProperties(entity.Key);
                for (int i = 0; i < properties.Length; i++)
                {
                    if (!Equals(properties[i].GetValue(entity.Key), entity.Value[i]))
                        properties[i].SetValue(entity.Key, entity.Value[i]);
                }
            }
            foreach (var scope in _scopes.ToArray())
                scope.OnRefreshNeeded();
        }

        /// <summary>
        /// Saves through the context and makes the saved state the one RejectChanges restores.
        /// An error thrown by the context propagates to the caller, which reports it through
        /// <paramref name="done"/>.
        /// </summary>
        internal IDisposable SaveChangesCore(Action<Exception> done)
        {
            SaveContextChanges();
            TakeSnapshot();
            done(null);
            return Disposable.Empty;
        }

        /// <summary>
        /// Writes the pending changes of the context to its store.
        /// </summary>
        protected abstract void SaveContextChanges();

        private void TakeSnapshot()
        {
            var tracked = _valueStates.Keys.ToList();
            _setStates.Clear();
            _valueStates.Clear();
            foreach (var entityType in Database.EntityTypes)
            {
                var items = entityType.GetItems(Context).Cast<object>().ToArray();
                _setStates.Add(entityType, items);
                foreach (var item in items)
                    Track(item);
            }
            foreach (var entity in tracked)
                Track(entity);
        }

        private static PropertyDescriptor[] WritableProperties(object entity)
        {
            return TypeDescriptor.GetProperties(entity).Cast<PropertyDescriptor>().Where(p => !p.IsReadOnly).ToArray();
        }

        private static object[] ReadValues(object entity)
        {
            return WritableProperties(entity).Select(p => p.GetValue(entity)).ToArray();
        }
    }

    /// <summary>
    /// The entity sets of a context type: its public list properties of entity items.
    /// </summary>
    internal class ClientDatabase
    {
        private readonly List<ClientEntityType> _entityTypes = new List<ClientEntityType>();

        internal ClientDatabase(Type contextType)
        {
            foreach (var property in contextType.GetProperties())
            {
                var itemType = property.PropertyType.GetSequenceElementType();
                if (typeof(IList).IsAssignableFrom(property.PropertyType) && itemType != null && itemType.IsClass && itemType != typeof(string))
                    _entityTypes.Add(new ClientEntityType(itemType, property));
            }
        }

        internal IEnumerable<ClientEntityType> EntityTypes
        {
            get { return _entityTypes; }
        }

        /// <summary>
        /// The entity type whose set holds items of the given type (the exact type first, then a
        /// base type), or null.
        /// </summary>
        internal ClientEntityType GetEntityType(Type type)
        {
            if (type == null)
                return null;
            return _entityTypes.FirstOrDefault(e => e.ClrType == type)
                ?? _entityTypes.FirstOrDefault(e => e.ClrType.IsAssignableFrom(type));
        }

        internal ClientEntityType GetEntityType(string entitySetName)
        {
            return _entityTypes.FirstOrDefault(e => e.Name == entitySetName);
        }
    }

    internal class ClientEntityType
    {
        private readonly System.Reflection.PropertyInfo _set;

        internal ClientEntityType(Type clrType, System.Reflection.PropertyInfo set)
        {
            ClrType = clrType;
            _set = set;
            Properties = TypeDescriptor.GetProperties(clrType);
        }

        internal Type ClrType { get; private set; }

        /// <summary>
        /// The name of the entity set (the context's property).
        /// </summary>
        internal string Name
        {
            get { return _set.Name; }
        }

        internal PropertyDescriptorCollection Properties { get; private set; }

        internal IList GetItems(object context)
        {
            return (IList)_set.GetValue(context, null);
        }
    }
}
