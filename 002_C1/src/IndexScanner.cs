/*
 * Abstract base for a scanner over one subindex. Its public search, join and group-join entry
 * points check their arguments and wrap the call in a delegate that repeats it on any
 * IIndexScanner<T, TKey>, then pass that delegate to the abstract Find, Join or GroupJoin
 * overloads that subclasses implement. The untyped IIndexScanner<T> members convert object keys to
 * TKey and forward to the typed members. The nested sequence and query classes hold the owning
 * scanner and lazily derive their sort order from the parent query's order through
 * OrderExpression. The stored delegate lets Clone rebuild a query on another scanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing;
using C1.LiveLinq.Indexing.Search;

/// <summary>
/// Scanner indice
/// </summary>
/// <typeparam name="T">Type des éléments indexés</typeparam>
/// <typeparam name="TKey">Type de la clé des éléments indexés</typeparam>
internal abstract class IndexScanner<T, TKey> : IJoinableIndex<T, TKey>, IIndexScanner<T, TKey>, IIndexScanner<T>
{
    // Propriétés
    private IndexDefinition<T> _definition;
    /// <summary>
    /// Parent query. OrderExpression reads its Order, ParentScanner exposes its Scanner, and
    /// IndexQueryBase.GetParent returns it as is.
    /// </summary>
    readonly IndexQuery<T> _parent;

    public abstract int KeyCount { get; }

    // Différentes méthodes de recherche (implémentations spécifiques)
    public abstract IEnumerable<TKey> Keys(Order ordre);
    /// <summary>
    /// Typed key test. The untyped ContainsKey converts its object key with ConvertTo&lt;TKey&gt;
    /// and lands here.
    /// </summary>
    public abstract bool ContainsKey(TKey key);
    /// <summary>
    /// Gets a factory that repeats the requested search on whichever scanner it receives, plus the
    /// requested order. Every typed search in this class funnels through here, so subclasses decide
    /// how a query object is built around that factory.
    /// </summary>
    protected abstract IndexQuery<T, TKey> Find(Func<IIndexScanner<T, TKey>, IndexQuery<T, TKey>> createQuery, Order ordre);
    /// <summary>
    /// The JoinSpec is passed along with the factory because OrderedSequence reads its operator,
    /// order and result selector to derive the result order.
    /// </summary>
    protected abstract IOrderedSequence<TResult> Join<T2, TResult>(Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> createQuery, JoinSpec<T, T2, TResult> joinResultSelector);
    /// <summary>
    /// Unlike Join, it gets no JoinSpec, so it has no order or operator information from this
    /// class.
    /// </summary>
    protected abstract IOrderedSequence<TResult> GroupJoin<TResult>(Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> createQuery);

    /// <summary>
    /// Set only by the constructor, from the subindex passed in.
    /// </summary>
    public IndexDefinition<T> Definition
    {
        get { return _definition; }
        private set { _definition = value; }
    }

    protected IndexScanner(Subindex<T> idx, IndexQuery<T> parent)
    {
        // Debug.Assert runs only in DEBUG builds. Later members such as the join and prefix checks
        // read Definition.Algorithm directly and rely on it being set.
        Debug.Assert(idx.Algorithm != null);
        Definition = idx;
        _parent = parent;
    }

    IIndexScanner<T> IIndexScanner<T>.ParentScanner
    {
        get { return _parent.Scanner; }
    }

    /// <summary>
    /// Lecture indexée de l'intégralité des éléments
    /// </summary>
    /// <param name="ordre">Indique s'il faut énumérer les éléments dans l'ordre ou inversement</param>
    /// <returns>Requête dédiée permettant de dénombrer les éléments</returns>
    public IndexQuery<T, TKey> All(Order ordre)
    {
        // The lambda repeats All with the same order on whatever scanner it is given, so the
        // resulting query can be recreated through IndexQueryBase.Clone.
        return Find(x => x.All(ordre), ordre);
    }

    /// <summary>
    /// Extension de la lecture indexée de l'intégralité des éléments
    /// </summary>
    /// <param name="ordre">Indique s'il faut énumérer les éléments dans l'ordre ou inversement</param>
    /// <returns>Requête dédiée permettant de dénombrer les éléments</returns>
    IndexQuery<T> IIndexScanner<T>.All(Order ordre)
    {
        // Explicit implementation for the untyped interface; it forwards to the typed All, whose
        // IndexQuery<T, TKey> result is returned as IndexQuery<T>.
        return All(ordre);
    }

    /// <summary>
    /// Renvoi l'ordre requis pour chaque élément en fonction du résultat de l'index
    /// </summary>
    private OrderSpec<T> OrderExpression(Order wanted)
    {
        // Four outcomes. A parent with no order gives null. A parent order not linked to the
        // parent is returned unchanged, whatever is wanted. Order.None removes the parent order.
        // Otherwise the index key is applied, where true means Ascending, so Descending passes
        // false.
        if (_parent.Order != null)
        {
            if (!_parent.Order.IsLinkedToParent)
                return _parent.Order; // Aucune influence du parent sur l'ordre

            if (wanted == Order.None)
                return _parent.Order.RemoveOrder(false); // L'ordre n'est plus nécessaire on annule l'ordre du parent

            // The `as` cast yields null when Definition.Key is not a Function<T, TKey>, and that
            // null is what ApplyOrder receives.
            return _parent.Order.ApplyOrder(Definition.Key as Function<T, TKey>, wanted == Order.Ascending); // L'ordre résultant dépend de l'ordre du parent et de l'ordre demandé 
        }
        return null;
    }

    /// <summary>
    /// Join variant: it returns null when the selector has no target result selector or when the
    /// element-level order is null. Otherwise it maps the element order onto TResult through that
    /// selector.
    /// </summary>
    private OrderSpec<TResult> OrderExpression<T2, TResult>(Order wanted, BinaryFunction<T, T2, TResult> selecter)
    {
        var targetResultSelector = selecter.GetTargetResultSelecter();

        if (targetResultSelector == null)
            return null;

        var resultOrder = OrderExpression(wanted);
        if (resultOrder == null)
            return null;

        return resultOrder.ApplyOrder(targetResultSelector);
    }

    /// <summary>
    /// Recherche indexée par liste de valeurs
    /// </summary>
    /// <param name="keys">Liste de valeurs recherchées</param>
    /// <param name="order">Ordre de tri des éléments choisi par l'utilisateur</param>
    /// <returns>Requête dédiée permettant de que l'éléments sont contenues dans la liste keys</returns>
    public IndexQuery<T, TKey> FindKeys(IEnumerable<TKey> keys, Order order)
    {
        // Checked here because the lambda only captures keys, and a null would otherwise surface
        // only when the factory runs.
        Argument.NotNull(keys, "keys");
        return Find(x => x.FindKeys(keys, order), order);
    }

    /// <summary>
    /// Recherche indexée uniqueé par valeur
    /// </summary>
    /// <param name="key">Valeur recherchée</param>
    /// <returns>Requête dédiée permettant de savoir si de si l'élément est contenus dans l'index</returns>
    public IndexQuery<T, TKey> Find(TKey key)
    {
        // A single-key search always asks for Order.Ascending; callers cannot choose the order.
        return Find(x => x.Find(key), Order.Ascending);
    }

    /// <summary>
    /// The predicate may be null; the untyped FindGreater, FindLess and FindBetween always pass
    /// null.
    /// </summary>
    public IndexQuery<T, TKey> FindGreater(TKey lowerValue, bool strict, Func<TKey, bool> predicate, Order order)
    {
        return Find(x => x.FindGreater(lowerValue, strict, predicate, order), order);
    }

    public IndexQuery<T, TKey> FindLess(TKey greaterValue, bool strict, Func<TKey, bool> predicate, Order order)
    {
        return Find(x => x.FindLess(greaterValue, strict, predicate, order), order);
    }

    public IndexQuery<T, TKey> FindBetween(TKey lowerValue, bool lowerStrict, TKey greaterValue, bool greaterStrict, Func<TKey, bool> predicate, Order order)
    {
        return Find(x => x.FindBetween(lowerValue, lowerStrict, greaterValue, greaterStrict, predicate, order), order);
    }

    /// <summary>
    /// Correspondant indexé de Enumerable.Join
    /// </summary>
    /// <typeparam name="T2">Type des éléments indexée</typeparam>
    /// <param name="source">Ensemble des éléments indexé</param>
    /// <param name="resultSelector">Projection des éléments dans le resultat</param>
    /// <param name="joinType">Type de jointure</param>
    /// <returns>Tous les éléments qui correspondent</returns>
    public IEnumerable<TResult> Join<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator joinType)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        // The JoinSpec bundles the result selector with the join operator. Lambda.ToFunc turns the
        // delegate key selector into a Function<T2, TKey> so that the ordered overload below is
        // chosen.
        JoinSpec<T, T2, TResult> joinResultSelector = new JoinSpec<T, T2, TResult>(resultSelector, joinType);
        return Join(source, Lambda.ToFunc(keySelector), joinResultSelector);
    }

    /// <summary>
    /// Version ordonnée de Enumerable.Join
    /// </summary>
    /// <typeparam name="T2">Type des élément indexés (mais par forcément )</typeparam>
    /// <param name="source">Ensemble des éléments indexés</param>
    /// <returns>Tous les éléments qui correspondent</returns>
    public IOrderedSequence<TResult> Join<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<T, T2, TResult> joinResultSelector)
    {
        // The factory captures source, keySelector and joinResultSelector, so each call on a
        // scanner repeats the same join against the same outer sequence.
        var createQuery = new Func<IIndexScanner<T, TKey>, IEnumerable<TResult>>(x => ScannerExtensions.JoinEnumerable<T, T2, TKey, TResult>(x, source, keySelector, joinResultSelector));
        return Join(createQuery, joinResultSelector);
    }

    public IEnumerable<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, T2, TResult> resultSelector, JoinOperator joinType)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(resultSelector, "resultSelector");
        JoinSpec<T, T2, TResult> joinResultSelector = new JoinSpec<T, T2, TResult>(resultSelector, joinType);
        return Join(source, joinResultSelector);
    }

    public IOrderedSequence<TResult> Join<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, T2, TResult> joinResultSelector)
    {
        var createQuery = new Func<IIndexScanner<T, TKey>, IEnumerable<TResult>>(x => ScannerExtensions.JoinScanners<T, T2, TKey, TResult>(x, source, joinResultSelector));

        // An ordered join against another index is rejected when the algorithm does not support
        // other indexes. An unordered join (Order.None) continues in either case, and nothing has
        // run yet when the exception is thrown.
        if (!Definition.Algorithm.SupportsOtherIndex && (joinResultSelector.Order != Order.None))
            throw new NotSupportedException();

        return Join(createQuery, joinResultSelector);
    }

    public IEnumerable<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, Func<T, IEnumerable<T2>, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(resultSelector, "resultSelector");
        // Built without a join operator, unlike the Join overloads.
        var transformation = new JoinSpec<T, IEnumerable<T2>, TResult>(resultSelector);
        return GroupJoin(source, transformation);
    }

    public IOrderedSequence<TResult> GroupJoin<T2, TResult>(IIndexScanner<T2, TKey> source, JoinSpec<T, IEnumerable<T2>, TResult> transformation)
    {
        // This path uses GroupJoinScannersWithMap, while the enumerable overloads below use
        // GroupJoinEnumerableWithMap or GroupJoinEnumerableWithMapping depending on the group
        // shape.
        var createQuery = new Func<IIndexScanner<T, TKey>, IEnumerable<TResult>>(x => ScannerExtensions.GroupJoinScannersWithMap<T, T2, TKey, TResult>(x, source, transformation));
        return GroupJoin<TResult>(createQuery);
    }

    /// <summary>
    /// Groups shape: for each T2 item, the result selector gets the IEnumerable&lt;T&gt; of
    /// matching indexed elements, the reverse of the overload at 215.
    /// </summary>
    public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        JoinSpec<IEnumerable<T>, T2, TResult> selector = new JoinSpec<IEnumerable<T>, T2, TResult>(resultSelector);
        return GroupJoin(source, Lambda.ToFunc(keySelector), selector);
    }

    public IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<IEnumerable<T>, T2, TResult> selector)
    {
        // Overload resolution between this method and the one at 224 depends only on the JoinSpec
        // type arguments: IEnumerable<T> first here, IEnumerable<T2> second there.
        var createQuery = new Func<IIndexScanner<T, TKey>, IEnumerable<TResult>>(x => ScannerExtensions.GroupJoinEnumerableWithMap<T, T2, TKey, TResult>(x, source, keySelector, selector));
        return GroupJoin<TResult>(createQuery);
    }

    /// <summary>
    /// Groups shape: for each indexed T, the result selector gets the IEnumerable&lt;T2&gt; of
    /// matching source items.
    /// </summary>
    public IEnumerable<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, TKey> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        JoinSpec<T, IEnumerable<T2>, TResult> selector = new JoinSpec<T, IEnumerable<T2>, TResult>(resultSelector);
        return GroupJoin(source, Lambda.ToFunc(keySelector), selector);
    }

    public IOrderedSequence<TResult> GroupJoin<T2, TResult>(IEnumerable<T2> source, Function<T2, TKey> keySelector, JoinSpec<T, IEnumerable<T2>, TResult> selector)
    {
        var createQuery = new Func<IIndexScanner<T, TKey>, IEnumerable<TResult>>(x => ScannerExtensions.GroupJoinEnumerableWithMapping<T, T2, TKey, TResult>(x, source, keySelector, selector));
        return GroupJoin<TResult>(createQuery);
    }

    /// <summary>
    /// Recherche indexée par préfixe (ex: abc. Avec comme valeur "abc")
    /// </summary>
    /// <param name="value">Préfixe à chercher</param>
    /// <param name="order">Ordre de tri des éléments choisi par l'utilisateur</param>
    /// <param name="predicate">une fonction de prédicat</param>
    /// <returns>Requête dédiée permettant de dénombrer </returns>
    public IndexQuery<T, string> FindStartingWith(string value, Func<string, bool> predicate, Order order)
    {
        // Checks run in this order: null prefix, algorithm support (NotSupportedException), then a
        // string key type (InvalidOperationException).
        Argument.NotNull(value, "value");
        if (!Definition.Algorithm.SupportsStartingWith)
            throw new NotSupportedException();
        if (typeof(TKey) != typeof(string))
            throw new InvalidOperationException(EMIndexing.StringKeyExpected);
        // With TKey equal to string, both `as` casts change only the static type: the inner one
        // lets Find accept the lambda, and the outer one restores IndexQuery<T, string>.
        return Find(x => x.FindStartingWith(value, predicate, order) as IndexQuery<T, TKey>, order) as IndexQuery<T, string>;
    }

    IndexQuery<T> IIndexScanner<T>.Find(Object key)
    {
        // ConvertTo<TKey> adapts the object key before the typed Find, which searches in ascending
        // order.
        return Find(IndexedQueryExtensions.ConvertTo<TKey>(key));
    }

    IndexQuery<T> IIndexScanner<T>.FindKeys(IEnumerable keys, Order ordre)
    {
        Argument.NotNull(keys, "keys");
        // Null is rejected before AsTypedSequence wraps the untyped sequence as IEnumerable<TKey>.
        return FindKeys(IndexedQueryExtensions.AsTypedSequence<TKey>(keys), ordre);
    }

    IndexQuery<T> IIndexScanner<T>.FindGreater(Object lowerValue, bool strict, Order order)
    {
        // The untyped range searches expose no predicate, so they pass null.
        return FindGreater(IndexedQueryExtensions.ConvertTo<TKey>(lowerValue), strict, null, order);
    }

    IndexQuery<T> IIndexScanner<T>.FindLess(Object greaterValue, bool strict, Order order)
    {
        return FindLess(IndexedQueryExtensions.ConvertTo<TKey>(greaterValue), strict, null, order);
    }

    IndexQuery<T> IIndexScanner<T>.FindBetween(Object lowerValue, bool lowerStrict, Object greaterValue, bool greaterStrict, Order order)
    {
        return FindBetween(IndexedQueryExtensions.ConvertTo<TKey>(lowerValue), lowerStrict, IndexedQueryExtensions.ConvertTo<TKey>(greaterValue), greaterStrict, null, order);
    }

    IEnumerable<TResult> IIndexScanner<T>.Join<T2, TResult>(IIndexScanner<T2> source, Func<T, T2, TResult> resultSelector, JoinOperator joinType)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(resultSelector, "resultSelector");
        // An explicit cast, not a conversion: a source whose key type differs from TKey throws
        // InvalidCastException here.
        IIndexScanner<T2, TKey> intKeySource = (IIndexScanner<T2, TKey>)source;
        return Join(intKeySource, resultSelector, joinType);
    }

    private static Func<TCasted, TKey> ConvertDelegate<TCasted>(Func<TCasted, Object> keySelector)
    {
        // A plain cast applied to each key as it is selected, not ConvertTo. A boxed value of
        // another type throws InvalidCastException, and null throws when TKey is a value type.
        return x => (TKey)(keySelector(x));
    }

    IEnumerable<TResult> IIndexScanner<T>.Join<T2, TResult>(IEnumerable<T2> source, Func<T2, Object> keySelector, Func<T, T2, TResult> resultSelector, JoinOperator joinType)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        // Type inference gives TCasted = T2, so the converted Func<T2, TKey> reaches the typed
        // delegate-based Join.
        return Join(source, ConvertDelegate(keySelector), resultSelector, joinType);
    }

    IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(IIndexScanner<T2> source, Func<T, IEnumerable<T2>, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(resultSelector, "resultSelector");
        // Same cast as the untyped Join: the source must share TKey.
        var intKeySource = (IIndexScanner<T2, TKey>)source;
        return GroupJoin(intKeySource, resultSelector);
    }

    /// <summary>
    /// Routes to the overload whose result selector takes the IEnumerable&lt;T&gt; group first.
    /// </summary>
    IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, Object> keySelector, Func<IEnumerable<T>, T2, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        return GroupJoin(source, ConvertDelegate(keySelector), resultSelector);
    }

    /// <summary>
    /// Routes to the overload whose result selector takes the IEnumerable&lt;T2&gt; group second.
    /// </summary>
    IEnumerable<TResult> IIndexScanner<T>.GroupJoin<T2, TResult>(IEnumerable<T2> source, Func<T2, Object> keySelector, Func<T, IEnumerable<T2>, TResult> resultSelector)
    {
        Argument.NotNull(source, "source");
        Argument.NotNull(keySelector, "keySelector");
        Argument.NotNull(resultSelector, "resultSelector");
        return GroupJoin(source, ConvertDelegate(keySelector), resultSelector);
    }

    Boolean IIndexScanner<T>.ContainsKey(Object key)
    {
        return ContainsKey(IndexedQueryExtensions.ConvertTo<TKey>(key));
    }

    /// <summary>
    /// Séquence dont l'ordre n'est pas connu
    /// </summary>
    /// <typeparam name="TResult">Type des éléments énumérés</typeparam>
    protected abstract class UnorderedSequence<TResult> : ScanSequence<TResult>
    {
        /// <summary>
        /// Factory that produces the results from a scanner, kept for subclasses to enumerate.
        /// </summary>
        protected readonly Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> sequenceSource;

        protected UnorderedSequence(IndexScanner<T, TKey> owner, Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> sequenceSource)
            : base(owner)
        {
            this.sequenceSource = sequenceSource;
        }

        /// <summary>
        /// Always null: consumers must not assume any ordering of these results.
        /// </summary>
        public override OrderSpec<TResult> Order
        {
            get { return null; }
        }
    }

    protected abstract class OrderedSequence<T2, TResult> : ScanSequence<TResult>
    {
        protected readonly Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> sequenceSource;

        /// <summary>
        /// Gives the operator, requested order and result selector used to derive Order.
        /// </summary>
        private readonly JoinSpec<T, T2, TResult> _joinResultSelector;
        private OrderSpec<TResult> _target;
        /// <summary>
        /// A separate flag because null is a valid computed order. Null in _target alone could not
        /// mark the value as not yet computed.
        /// </summary>
        private bool _computed;

        protected OrderedSequence(IndexScanner<T, TKey> owner, Func<IIndexScanner<T, TKey>, IEnumerable<TResult>> sequenceSource, JoinSpec<T, T2, TResult> joinResultSelector)
            : base(owner)
        {
            _joinResultSelector = joinResultSelector;
            this.sequenceSource = sequenceSource;
        }

        public override OrderSpec<TResult> Order
        {
            get
            {
                if (!_computed)
                {
                    // Only inner joins get a derived order. Other operators leave _target null,
                    // and the value is cached after the first read.
                    if (_joinResultSelector.JoinOperator == JoinOperator.InnerJoin)
                    {
                        _target = owner.OrderExpression(_joinResultSelector.Order, _joinResultSelector.ResultSelector);
                    }
                    _computed = true;
                }
                return _target;
            }
        }
    }

    /// <summary>
    /// Classe de base d'Enumerable observable
    /// </summary>
    /// <typeparam name="TResult">Type des éléments énumérés</typeparam>
    public abstract class ScanSequence<TResult> : IOrderedSequence<TResult>, IEnumerable<TResult>, IEnumerable
    {
        /// <summary>
        /// The owning scanner. Derived sequences can reach it through the scanner property as well.
        /// </summary>
        protected readonly IndexScanner<T, TKey> owner;

        public abstract OrderSpec<TResult> Order { get; }

        public abstract IEnumerator<TResult> GetEnumerator();

        protected IndexScanner<T, TKey> scanner
        {
            get { return this.owner; }
        }

        protected ScanSequence(IndexScanner<T, TKey> owner)
        {
            this.owner = owner;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }

    /// <summary>
    /// Représente le résultat d'une des recherches possibles sur un index.
    /// </summary>
    protected abstract class IndexQueryBase : IndexQuery<T, TKey>
    {
        /// <summary>
        /// The scanner that created this query. ParentScanner returns it, and Order and GetParent
        /// read through it.
        /// </summary>
        protected readonly IndexScanner<T, TKey> scanner;
        /// <summary>
        /// Fonction permettant la construction d'une requête indexée identique pour chaque index
        /// </summary>
        protected Func<IIndexScanner<T, TKey>, IndexQuery<T, TKey>> queryFactory;

        /// <summary>
        /// The order requested at construction. Order derives its spec from it, and
        /// GroupingQueryBase derives the group key order from it.
        /// </summary>
        private readonly Order _setOrder;
        private OrderSpec<T> _target;
        private bool _computed;

        public abstract override GroupingQuery<TKey, T> GroupByKey();

        internal override IIndexScanner<T, TKey> ParentScanner
        {
            get { return scanner; }
        }

        internal override OrderSpec<T> Order
        {
            get
            {
                // Computed once through the scanner's OrderExpression, then cached. A null result
                // is kept too, thanks to _computed.
                if (!_computed)
                {
                    _target = scanner.OrderExpression(_setOrder);
                    _computed = true;
                }
                return _target;
            }
        }

        internal override IndexQuery<T> GetParent()
        {
            return scanner._parent;
        }

        internal override bool SupportsClone
        {
            // Always true: any query built here can be rebuilt through queryFactory.
            get { return true; }
        }

        /// <summary>
        /// Obtient l'équivalent de cette requête sur un autre scanner
        /// </summary>
        /// <param name="scanner"> Le nouveau scanner auquel doit être liée la requête Result</param>
        /// <returns>Autre requête qui fonctionne sur un autre parent</returns>
        internal override IndexQuery<T> Clone(IIndexScanner<T> scanner)
        {
            // The `as` cast yields null for a scanner with another key type, and that null is what
            // queryFactory receives.
            var newParent = scanner as IIndexScanner<T, TKey>;
            return queryFactory(newParent);
        }

        protected IndexQueryBase(IndexScanner<T, TKey> scanner, Func<IIndexScanner<T, TKey>, IndexQuery<T, TKey>> queryFactory, Order setOrder)
        {
            this.scanner = scanner;
            this._setOrder = setOrder;
            this.queryFactory = queryFactory;
        }

        protected abstract class GroupingQueryBase : GroupingQuery<TKey, T>, IEnumerable
        {
            protected readonly IndexQueryBase parent;

            /// <summary>
            /// Cached only once it is non-null. With Order.None the getter finds nothing to build
            /// and returns null on every read.
            /// </summary>
            private OrderSpec<IndexedGroup<TKey, T>> _order;

            internal override OrderSpec<IndexedGroup<TKey, T>> Order
            {
                get
                {
                    // Groups are sorted by their Key in the parent query's direction. For example,
                    // Ascending passes true and Descending passes false to OrderSpec.Create.
                    // C1.LiveLinq.Order is written in full because Order here names the property.
                    if (_order == null && parent._setOrder != C1.LiveLinq.Order.None)
                        _order = OrderSpec<IndexedGroup<TKey, T>>.Create<TKey>(x => x.Key, parent._setOrder == C1.LiveLinq.Order.Ascending);

                    return _order;
                }
            }

            /// <summary>
            /// Returns the query the groups came from.
            /// </summary>
            internal override IndexQuery<T, TKey> Query
            {
                get { return parent; }
            }

            protected GroupingQueryBase(IndexQueryBase parent)
            {
                this.parent = parent;
            }

            /// <summary>
            /// The non-generic enumerator delegates to the GetEnumerator that the GroupingQuery
            /// base provides.
            /// </summary>
            IEnumerator IEnumerable.GetEnumerator()
            {
                return this.GetEnumerator();
            }
        }
    }
}

/// <summary>
/// Declares no members.
/// </summary>
internal abstract class ScannerBase
{
}
