/*
 * Base for indexes and subindexes. It holds the key selector expression, the uniqueness flag and
 * the locale, keeps a Version counter that goes up on every change, lazily creates the subindex
 * collection and raises a Changed event. AddSubindex and RemoveSubindex keep each subindex's
 * __siNum equal to its position in the inner list. They also attach or detach
 * HandleSubindexChanged, so that a change in a child raises this definition's Version, and they
 * raise OnChanged. Root climbs Parent links through Subindex<T> instances until it reaches a
 * definition that is not a subindex.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading;
using Re = C1.LiveLinq.Indexing.EMIndexing;
using System.Globalization;
using C1.LiveLinq.Expressions;

namespace C1.LiveLinq.Indexing {
    [DebuggerDisplay("\\{ Key = {KeySelector} \\}")]
    public abstract class IndexDefinition<T> : IValidatable {
        /// <summary>
        /// The culture is captured when the definition is constructed, so a later change to
        /// CurrentCulture does not affect this definition.
        /// </summary>
        internal IndexDefinition(LambdaExpression keySelector, bool keyIsUnique, CultureInfo locale) {
            Argument.NotNull(keySelector, "keySelector");

            this.KeySelector = keySelector;
            this.Locale = locale ?? CultureInfo.CurrentCulture;
            this.KeyIsUnique = keyIsUnique;
        }

        public LambdaExpression KeySelector { get; private set; }

        public bool KeyIsUnique { get; private set; }

        public CultureInfo Locale { get; private set; }

        #region Version tracking

        int _version;
        /// <summary>
        /// This counter is raised by OnChanged, AddSubindex, RemoveSubindex and
        /// HandleSubindexChanged, so its value changes whenever this definition or a child subindex
        /// changes.
        /// </summary>
        internal int Version { get => this._version; set => this._version = value; }
        /// <summary>
        /// Key and Resolve below are aliases for KeyValue and GetKeyFunction.
        /// </summary>
        internal abstract object KeyValue { get; }

        /// <summary>
        /// The key function, under the names that the scanners use.
        /// </summary>
        internal object Key { get { return KeyValue; } }

        internal Function<T, TKey1> Resolve<TKey1>() { return GetKeyFunction<TKey1>(); }

        #endregion Version tracking

        #region Index properties and methods
        /// <summary>
        /// Generic classes are invariant, so TKey1 must be exactly the key type of the index or
        /// subindex. For example, an index keyed by int that is asked for long matches neither
        /// cast. It then throws an ArgumentException that names KeyType, with "TKey" as the
        /// parameter name.
        /// </summary>
        internal Function<T, TKey1> GetKeyFunction<TKey1>() {
            Index<T, TKey1> ind = this as Index<T, TKey1>;
            if (ind != null) {
                return ind.KeySelectorFunc;
            }
            else {
                Subindex<T, TKey1> subind = this as Subindex<T, TKey1>;
                if (subind != null) {
                    return subind.KeySelectorFunc;
                }
                else {
                    throw new ArgumentException(Re.IndexDefInvalidKeyType.InvariantFormat(this.KeyType), "TKey");
                }
            }
        }

        public abstract IndexingAlgorithm Algorithm { get; }

        /// <summary>
        /// The type comes from the body of the lambda. For x =&gt; x.Id with an int Id the result
        /// is int, but a body that converts to object gives object.
        /// </summary>
        public Type KeyType { get { return this.KeySelector.Body.Type; } }

        /// <summary>
        /// A null result happens only if a subindex in the chain has a null Parent.
        /// </summary>
        public IndexDefinition<T> Root {
            get {
                IndexDefinition<T> idef = this;
                while (idef != null) {
                    Subindex<T> subindex = idef as Subindex<T>;
                    if (subindex != null)
                        idef = subindex.Parent;
                    else
                        return idef;
                }
                return null;
            }
        }

        /// <summary>
        /// The attribute removes calls to this method outside DEBUG builds, and the explicit
        /// IValidatable.Validate below does not call it.
        /// </summary>
        [Conditional("DEBUG")]
        internal virtual void Validate() {
        }

        void IValidatable.Validate() {
        }
        #endregion Index properties and methods

        #region Subindex members

        /// <summary>
        /// The collection is created on first access, so HasSubindexes reads the field rather than
        /// the property, to avoid creating an empty collection.
        /// </summary>
        SubindexCollection<T> _subindexes;
        public SubindexCollection<T> Subindexes {
            get {
                if (_subindexes == null)
                    _subindexes = new SubindexCollection<T>(this);
                return _subindexes;
            }
        }

        internal bool HasSubindexes { get { return _subindexes != null && _subindexes.Count > 0; } }

        /// <summary>
        /// The default throws the result of EnumValidator.NotSupported; a definition must override
        /// this method before AddSubindex can create anything.
        /// </summary>
        internal virtual Subindex<T, TKey0> CreateSubindex<TKey0>(IndexDefinition<T> parent, Function<T, TKey0> keySelectorFunc, IndexingAlgorithm algo, bool unique, CultureInfo locale) {
            throw EnumValidator.NotSupported(Algorithm.SubindexErrors);
        }
        /// <summary>
        /// An existing subindex with the same key expression is either rejected or returned with
        /// bCreated left false. Otherwise a new subindex is created by this definition and appended
        /// to parent's list. It gets __siNum equal to the count before the append, so the third
        /// subindex receives 2. This definition then listens to the new subindex, its Version goes
        /// up, and parent raises a Clean change naming the new subindex.
        /// </summary>
        internal virtual Subindex<T, TKey0> AddSubindex<TKey0>(IndexDefinition<T> parent, Function<T, TKey0> keySelectorFunc, bool bThrowIfDuplicate, IndexingAlgorithm algo, bool unique, CultureInfo locale, out bool bCreated) {
            bCreated = false;
            var result = parent.Subindexes.Find<TKey0>(keySelectorFunc.Expression);
            if (result != null) {
                if (bThrowIfDuplicate) {
                    throw ErrorFactory.DuplicateSubindex(keySelectorFunc.Expression);
                }
                return result;
            }
            else {
                result = this.CreateSubindex(parent, keySelectorFunc, algo, unique, locale);
                bCreated = true;
                result.__siNum = parent.Subindexes.Count;
                parent.Subindexes.__InnerList.Add(result);
                result.Changed += this.HandleSubindexChanged;
                ++Version;
                parent.OnChanged(new IndexChangeEventArgs<T>(IndexState.Clean, result));
                return result;
            }
        }

        void HandleSubindexChanged(object sender, IndexChangeEventArgs<T> e) {
            ++Version;
        }

        /// <summary>
        /// __siNum is used directly as the list position. After the removal, every later subindex
        /// moves down by one: removing position 1 from four entries turns positions 2 and 3 into 1
        /// and 2. Without that shift, the next removal would take the wrong entry.
        /// </summary>
        internal virtual bool RemoveSubindex(Subindex<T> subindex) {
            if (!this.CanRemoveSubindex(subindex))
                return false;
            var subindexes = this.Subindexes.__InnerList;
            subindexes.RemoveAt(subindex.__siNum);
            for (int i = subindex.__siNum; i < subindexes.Count; i++)
                subindexes[i].__siNum--;
            subindex.Changed -= this.HandleSubindexChanged;
            ++Version;
            this.OnChanged(new IndexChangeEventArgs<T>(IndexState.Dirty, subindex));
            return true;
        }

        /// <summary>
        /// The default throws, so RemoveSubindex works only where an override permits removal.
        /// </summary>
        internal virtual bool CanRemoveSubindex(Subindex<T> subindex) {
            throw EnumValidator.NotSupported(Algorithm.SubindexErrors);
        }

        /// <summary>
        /// Root is recomputed on every call, walking the whole parent chain each time.
        /// </summary>
        internal bool IsRoot { get { return this.Root == this; } }

        #endregion Subindex members

        #region IListenerAttachableCollection members

        EventHandler<IndexChangeEventArgs<T>> _changed; 
        internal event EventHandler<IndexChangeEventArgs<T>> Changed {
            // The handler is combined into a new delegate, and the field is swapped only if it
            // still holds the delegate that was read. If another thread changed the field in
            // between, the loop retries with the newer value.
            add {
                // We want to be thread safe (since inserting is not), so we do this stuff here
                var oldHandler = this._changed;
                EventHandler<IndexChangeEventArgs<T>> assumedHandler, newHandler;
                do {
                    assumedHandler = oldHandler;
                    newHandler = (EventHandler<IndexChangeEventArgs<T>>)Delegate.Combine(assumedHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref this._changed, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler); 
            }

            // This accessor uses the same compare-and-retry loop, with Delegate.Remove in place of
            // Combine.
            remove {
                var oldHandler = this._changed;
                EventHandler<IndexChangeEventArgs<T>> assumedHandler, newHandler;
                do {
                    assumedHandler = oldHandler;
                    newHandler = (EventHandler<IndexChangeEventArgs<T>>)Delegate.Remove(assumedHandler, value);
                    oldHandler = Interlocked.CompareExchange(ref this._changed, newHandler, assumedHandler);
                } while (oldHandler != assumedHandler);
            }
        }

        /// <summary>
        /// Version goes up before handlers run, so they see the new value. Reading the field into a
        /// local first means a handler removed between the null check and the call cannot turn the
        /// call into a null invocation.
        /// </summary>
        internal virtual void OnChanged(IndexChangeEventArgs<T> actionCompleted) {
            ++Version;
            EventHandler<IndexChangeEventArgs<T>> h = this._changed;
            if (h != null) {
                h(this, actionCompleted);
            }
        }

        /// <summary>
        /// This counts all descendants recursively, not just direct children. With child A having
        /// no subindexes and child B having three, the total is (1+0)+(1+3) = 5.
        /// </summary>
        internal int CountSubindexes() {
            if (!this.HasSubindexes)
                return 0;
            int result = 0;
            foreach (Subindex<T> item in this._subindexes)
                result += (1 + item.CountSubindexes());
            return result;
        }
        #endregion IListenerAttachableCollection members
    }
}
