using System;
using System.Collections.Generic;

namespace C1.Data
{
    /// <summary>
    /// A data source's view of a client cache: it holds the entities its views use and is told
    /// when the cache changed under them.
    /// </summary>
    public class ClientScope : IDisposable
    {
        private readonly HashSet<object> _refs = new HashSet<object>();

        internal ClientScope(ClientCacheBase cache)
        {
            ClientCache = cache;
        }

        public ClientCacheBase ClientCache { get; private set; }

        /// <summary>
        /// Raised when the cache's data changed (for example rejected), so views must reload.
        /// </summary>
        internal event Action RefreshNeeded;

        internal void OnRefreshNeeded()
        {
            var refreshNeeded = RefreshNeeded;
            if (refreshNeeded != null)
                refreshNeeded();
        }

        /// <summary>
        /// Holds an entity in this scope and has the cache track it.
        /// </summary>
        public void AddRef(object entity)
        {
            Argument.NotNull(entity, "entity");
            if (_refs.Add(entity))
                ClientCache.Track(entity);
        }

        internal IEnumerable<T> GetItems<T>()
        {
            return ClientCache.GetItems<T>();
        }

        public void Dispose()
        {
            ClientCache.RemoveScope(this);
            _refs.Clear();
        }
    }
}
