/*
 * Keeps one shared client cache per context type, guarded by a lock on the closed generic type.
 * GetGlobalContext creates the context with the type's parameterless constructor on first request
 * and keeps its cache; RegisterGlobalContext installs a caller's context instead, failing if the
 * type already has an entry, and returns a handle that removes it. Subclasses decide how a context
 * is wrapped in a cache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using C1.Data.Util;
using C1.LiveLinq;
using C1.LiveLinq.Utils;

namespace C1.Data
{
    [Obfuscation(Feature = "default", Exclude = true)]
    [SuppressMessage("Microsoft.Naming", "CA1715:IdentifiersShouldHaveCorrectPrefix", MessageId = "T")]
    internal abstract class GlobalContexts<T>
    {
        private Dictionary<Type, ClientCacheBase> _ctxts = new Dictionary<Type, ClientCacheBase>();

        /// <summary>
        /// Gets global context of specified type. If global context is not found, it is created.
        /// </summary>
        /// <param name="ctxtType">Type of global context.</param>
        /// <returns>Established global context.</returns>
        internal ClientCacheBase GetGlobalContext(Type ctxtType)
        {
            // The lock object is shared by every instance with the same T.
            lock (typeof(GlobalContexts<T>))
            {
                ClientCacheBase ctxt;
                if (!_ctxts.TryGetValue(ctxtType, out ctxt))
                {
                    // Activator needs a public parameterless constructor; the result must be
                    // castable to T.
                    var objCtxt = (T)Activator.CreateInstance(ctxtType);
                    ctxt = CreateClientCache(objCtxt);
                    _ctxts[ctxtType] = ctxt;
                }
                return ctxt;
            }
        }

        [Obfuscation(Feature = "default", Exclude = true)]
        protected abstract ClientCacheBase CreateClientCache(T ctxt);

        internal IDisposable RegisterGlobalContext(T ctxt, Type ctxtType)
        {
            lock (typeof(GlobalContexts<T>))
            {
                if (_ctxts.ContainsKey(ctxtType))
                {
                    throw new InvalidOperationException(StringExtensions.InvariantFormat(
                        EMData.ClientCache_ContextTypeAlreadyRegistered, ctxtType));
                }

                var cache = CreateClientCache(ctxt);
                _ctxts.Add(ctxtType, cache);

                return Disposable.Create(delegate
                {
                    lock (typeof(GlobalContexts<T>))
                    {
                        ClientCacheBase c;
                        // Removes the entry only if it is still this registration's cache, so a
                        // late or repeated dispose leaves a newer entry alone.
                        if (_ctxts.TryGetValue(ctxtType, out c) && ReferenceEquals(c, cache))
                            _ctxts.Remove(ctxtType);
                    }
                });
            }
        }
    }
}
