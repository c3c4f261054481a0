/*
 * Filters a sequence by a predicate, either by scanning every element or through a plan built on
 * the source's indexes. Both constructors prepare the predicate and store the ordering and scan
 * flag. Enumeration, CreateIndexQuery and Order each call EnsurePlan first. That method builds the
 * plan lazily and rebuilds an index plan when the source's index version or the current culture
 * changes. Plan tries the comparison, AndAlso, OrElse, Contains and StartsWith planners in that
 * order, where each returns null when it does not apply. If none applies, Prepend wraps the
 * remaining condition as a plain filter. The IWhereNode members let an optimizer copy the node
 * with a new source, predicate or view order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using C1;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Indexing.Search;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// Helper class for the data source optimizer.
/// This is a query operation that performs selection.
/// </summary>
/// <typeparam name="T">Type of the sequence objects.</typeparam>
internal class FilterQuery<T> : QueryBase<T, T>, IWhereNode, ISingleSourceNode, IOperatorNode, IQueryNode
{
    /// <summary>
    /// The prepared predicate.
    /// See <see cref="PreparedPredicate"/> for more information.
    /// </summary>
    private Function<T, bool> preparedPredicate;
    /// <summary>
    /// When true, the predicate is applied by filtering the source directly, and no index plan is
    /// built.
    /// </summary>
    private bool isScan;
    private OrderSpec<T> ordering;
    /// <summary>
    /// The source's index version at the time the current plan was built. A differing version
    /// forces a rebuild.
    /// </summary>
    private int indexVersion;
    private LiveQueryBase<T> plan;
    /// <summary>
    /// The culture that was current when the plan was built. A plan is not reused under another
    /// culture.
    /// </summary>
    private CultureInfo planCulture;
    /// <summary>
    /// Cache for IWhereNode.Order. It is also left null when there is no ordering, so in that case
    /// it is worked out again on each read.
    /// </summary>
    private ViewOrderMode viewOrder;

    /// <summary>
    /// Gets the prepared predicate that performs the actual where.
    /// </summary>
    public Function<T, bool> PreparedPredicate
    {
        get { return this.preparedPredicate; }
        private set { this.preparedPredicate = value; }
    }

    /// <summary>
    /// Gets a lambda expression that performs the actual where.
    /// </summary>
    LambdaExpression IWhereNode.Predicate
    {
        get { return this.PreparedPredicate.Expression; }
    }

    /// <summary>
    /// Gets a value indicating whether the predicate is evaluated by scanning the source without indexes.
    /// </summary>
    public bool IsScan
    {
        get { return this.isScan; }
        private set { this.isScan = value; }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FilterQuery{T}"/> class.
    /// </summary>
    /// <param name="source">The source on which to perform the operation.</param>
    /// <param name="predicate">Predicate to select sequence objects.</param>
    /// <param name="isScan">
    /// Set true if the supplied <paramref name="predicate"/> is to be evaluated by scanning the source.
    /// </param>
    /// <param name="ordering">
    /// The order requested for the result, or null if no order is requested.
    /// </param>
    public FilterQuery(QuerySource<T> source, Function<T, bool> predicate, bool isScan,
        OrderSpec<T> ordering)
        : base(OperatorType.Selection, source)
    {
        // The predicate is prepared before it is stored, so planning always works on the prepared
        // form.
        this.Populate(ComparisonBuilder.PrepareFunction<T, bool>(predicate), ordering, isScan);
    }

    private void Populate(Function<T, bool> preparedPredicate, OrderSpec<T> ordering, bool isScan)
    {
        Argument.NotNull(preparedPredicate, "preparedPredicate");

        this.PreparedPredicate = preparedPredicate;
        this.Ordering = ordering;
        this.IsScan = isScan;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FilterQuery{T}"/> class.
    /// </summary>
    /// <param name="source">The source on which to perform the operation.</param>
    /// <param name="predicate">Predicate to select sequence objects.</param>
    /// <param name="isScan">
    /// Set true if the supplied <paramref name="predicate"/> is to be evaluated by scanning the source.
    /// </param>
    /// <param name="ordering">
    /// The order requested for the result, or null if no order is requested.
    /// </param>
    /// <remarks>
    /// The expression must accept a sequence object as its first parameter, and return a boolean value.
    /// </remarks>
    public FilterQuery(IEnumerable<T> source, Expression<Func<T, bool>> predicate,
        bool isScan, OrderSpec<T> ordering)
        : base(OperatorType.Selection, IndexedQueryExtensions.AsIndexedSequence<T>(source))
    {
        // The lambda is prepared and turned into a Function here, so both constructors store the
        // same kind of predicate.
        this.Populate(Lambda.ToFunc<T, bool>(ComparisonBuilder.PrepareLambda<T, bool>(predicate)),
            ordering, isScan);
    }

    /// <summary>
    /// Gets the enumerator that results from the query operation sequence.
    /// </summary>
    public override IEnumerator<T> GetEnumerator()
    {
        // The plan is refreshed first, so enumeration uses the current indexes and culture.
        this.EnsurePlan();
        return this.plan.GetEnumerator();
    }

    /// <summary>
    /// If the node can be implemented using an index, an index query is returned.
    /// </summary>
    /// <returns>The index query, or null.</returns>
    public override IndexQuery<T> CreateIndexQuery()
    {
        this.EnsurePlan();

        // Only a plan that is an IndexedQueryBase can give an index query; any other plan gives
        // null.
        IndexedQueryBase<T> indexed = this.plan as IndexedQueryBase<T>;
        if (indexed != null)
            return indexed.CreateIndexQuery();
        else
            return null;
    }

    /// <summary>
    /// Checks if expression refers to the parameter of the predicate.
    /// </summary>
    /// <param name="expression">The expression to check.</param>
    /// <returns>True if the expression contains the lambda parameter.</returns>
    private bool ContainsParameter(Expression expression)
    {
        // A sub-expression that uses the lambda parameter depends on the row, which makes it the
        // key side. One that does not use it is treated as a value.
        return ExpressionExtensions.Contains(expression, this.PreparedPredicate.Parameter);
    }

    private QueryOptimizationException GetException(Expression innerExpression)
    {
        // The whole predicate is passed along with the failing part, so the exception can show it
        // in context.
        return Hints.GetException(innerExpression, this.PreparedPredicate.Expression);
    }

    /// <summary>
    /// Turns a condition that no index can serve into a filter. If the source is already a
    /// FilteredSequence, the new condition is joined to its filter with AndAlso and applied to the
    /// inner source. For example, a filter x.A &gt; 1 followed by x.B == 2 gives one filter x.A
    /// &gt; 1 &amp;&amp; x.B == 2 rather than two nested ones. Both bodies use the prepared
    /// predicate's parameter, which is what makes that join valid.
    /// </summary>
    private FilteredSequence<T> Prepend(IEnumerable<T> source, Expression expressionToAppend)
    {
        // A condition that carries an error hint fails here, not during enumeration.
        if (Hints.HasError(expressionToAppend))
            throw GetException(expressionToAppend);

        FilteredSequence<T> filtered = source as FilteredSequence<T>;
        if (filtered == null)
            return new FilteredSequence<T>(source, new Function<T, bool>(expressionToAppend, this.PreparedPredicate.Parameter));

        BinaryExpression body = Expression.AndAlso(filtered.Filter.Body, expressionToAppend);
        return new FilteredSequence<T>(filtered.Source, new Function<T, bool>(body, this.PreparedPredicate.Parameter));
    }

    /// <summary>
    /// The key type is only known at run time from the binding, so the generic query type is closed
    /// over T and that key type and built by reflection. The arguments are passed in the order of
    /// the query's constructor.
    /// </summary>
    private static IndexedQueryBase<T> Create(IndexBinding<T> binding, Expression constantExpression)
    {
        return ReflectionExtensions.CreateInstance<IndexedQueryBase<T>>(
            typeof(EqualityQuery<,>).MakeGenericType(new Type[] { typeof(T), binding.KeyType }),
            new object[] { binding, constantExpression });
    }

    private static IndexedQueryBase<T> CreateIn(IndexBinding<T> binding, Expression enumerableExpression, MethodInfo methodInfo, C1.LiveLinq.Order order)
    {
        return ReflectionExtensions.CreateInstance<IndexedQueryBase<T>>(
            typeof(IndexedContainsQuery<,>).MakeGenericType(new Type[] { typeof(T), binding.KeyType }),
            new object[] { binding, enumerableExpression, methodInfo, order });
    }

    /// <summary>
    /// isLowerBound tells whether the value bounds the key from below (for &gt; and &gt;=) or from
    /// above (for &lt; and &lt;=). inclusive tells whether the bound itself matches.
    /// </summary>
    private static IndexedQueryBase<T> Create(IndexBinding<T> binding, Expression constantExpression, bool inclusive,
        bool isLowerBound, C1.LiveLinq.Order order)
    {
        return ReflectionExtensions.CreateInstance<IndexedQueryBase<T>>(
            typeof(BoundQuery<,>).MakeGenericType(new Type[] { typeof(T), binding.KeyType }),
            new object[] { binding, constantExpression, inclusive, isLowerBound, order });
    }

    /// <summary>
    /// Builds a query bounded on both sides. The year planner uses it for equality.
    /// </summary>
    private static IndexedQueryBase<T> Create(
        IndexBinding<T> binding,
        Expression lowerConstantExpression,
        bool lowerInclusive,
        Expression upperConstantExpression,
        bool upperInclusive,
        C1.LiveLinq.Order order)
    {
        return ReflectionExtensions.CreateInstance<IndexedQueryBase<T>>(
            typeof(RangeQuery<,>).MakeGenericType(new Type[] { typeof(T), binding.KeyType }),
            new object[] { binding, lowerConstantExpression, lowerInclusive, upperConstantExpression, upperInclusive, order });
    }

    /// <summary>
    /// The union is closed over the first query's key type. MergePlans makes sure both queries
    /// share the same index definition before calling this.
    /// </summary>
    private static LiveQueryBase<T> Create(IndexedQueryBase<T> first, IndexedQueryBase<T> second)
    {
        return ReflectionExtensions.CreateInstance<LiveQueryBase<T>>(
            typeof(OrSequence<,>).MakeGenericType(new Type[] { typeof(T), first.KeyType }),
            new object[] { first, second });
    }

    /// <summary>
    /// Gets the order requested for the result, or null if no order is requested.
    /// </summary>
    public OrderSpec<T> Ordering
    {
        get { return this.ordering; }
        private set { this.ordering = value; }
    }

    /// <summary>
    /// Maps a condition's position to the matching component of the requested ordering. For
    /// example, with components [A ascending, B descending], keyIndex 1 gives Descending. keyIndex
    /// 2, a negative index, or no ordering give Unordered.
    /// </summary>
    private C1.LiveLinq.Order GetOrder(int keyIndex)
    {
        if (this.Ordering != null && keyIndex >= 0 && keyIndex < this.Ordering.KeyComponents.Count)
        {
            if (!this.Ordering.KeyComponents[keyIndex].Ascending)
                return C1.LiveLinq.Order.Descending;
            return C1.LiveLinq.Order.Ascending;
        }
        return C1.LiveLinq.Order.Unordered;
    }

    /// <summary>
    /// Gets the order of the result.
    /// </summary>
    public override OrderSpec<T> Order
    {
        // The reported order is the order the plan actually produces, which can differ from the
        // requested Ordering.
        get
        {
            this.EnsurePlan();
            return this.plan.Order;
        }
    }

    private void EnsurePlan()
    {
        // A scan plan does not depend on indexes, so it is built once and kept.
        if (this.IsScan)
        {
            if (this.plan == null)
                this.plan = this.Prepend(this.Source, this.PreparedPredicate.Body);
            return;
        }

        // An index plan is rebuilt whenever indexes have changed since it was built, or when the
        // current culture has changed.
        if (this.plan == null || this.Source.Indexes.Version != this.indexVersion || this.planCulture != CultureInfo.CurrentCulture)
        {
            this.plan = this.BuildPlan();
            this.indexVersion = this.Source.Indexes.Version;
            this.planCulture = CultureInfo.CurrentCulture;
        }
    }

    private LiveQueryBase<T> BuildPlan()
    {
        // The whole predicate body is planned against an IndexedSequence over the source, starting
        // at the first ordering component.
        IndexedSequence<T> sequence = new IndexedSequence<T>(this.Source);
        return this.Plan(sequence, this.PreparedPredicate.Body, 0);
    }

    private LiveQueryBase<T> Plan(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        // The first planner to return a plan wins. Prepend either returns a filter or throws, so
        // this never returns null.
        return this.PlanComparison(source, condition, keyIndex)
            ?? this.PlanAnd(source, condition, keyIndex)
            ?? this.PlanOr(source, condition, keyIndex)
            ?? this.PlanContains(source, condition, keyIndex)
            ?? this.PlanStartsWith(source, condition, keyIndex)
            ?? this.Prepend(source, condition);
    }

    private LiveQueryBase<T> PlanComparison(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        // Only the five comparison kinds below can become index lookups. Other node types go to
        // the next planner.
        ExpressionType comparison = condition.NodeType;
        switch (comparison)
        {
            case ExpressionType.Equal:
            case ExpressionType.GreaterThan:
            case ExpressionType.GreaterThanOrEqual:
            case ExpressionType.LessThan:
            case ExpressionType.LessThanOrEqual:
                break;
            default:
                return null;
        }

        BinaryExpression binary = condition as BinaryExpression;
        Expression key, value;
        // Exactly one side may depend on the row. If both sides or neither side do, no index
        // applies and null is returned.
        if (this.ContainsParameter(binary.Left) && !this.ContainsParameter(binary.Right))
        {
            key = binary.Left;
            value = binary.Right;
        }
        else if (this.ContainsParameter(binary.Right) && !this.ContainsParameter(binary.Left))
        {
            key = binary.Right;
            value = binary.Left;
            // With the key on the right, the operator is flipped so it reads "key op value". For
            // example, 5 < x.Age becomes x.Age > 5, while Equal is left unchanged.
            switch (comparison)
            {
                case ExpressionType.GreaterThan:
                    comparison = ExpressionType.LessThan;
                    break;
                case ExpressionType.GreaterThanOrEqual:
                    comparison = ExpressionType.LessThanOrEqual;
                    break;
                case ExpressionType.LessThan:
                    comparison = ExpressionType.GreaterThan;
                    break;
                case ExpressionType.LessThanOrEqual:
                    comparison = ExpressionType.GreaterThanOrEqual;
                    break;
            }
        }
        else
        {
            return null;
        }

        // Conversions with no custom method are stripped from the key, and the value is retyped to
        // match, so an index on the underlying member can be used. For example, (long)x.Id == 5L
        // with an int Id becomes x.Id == 5 typed as int.
        while (key.NodeType == ExpressionType.Convert || key.NodeType == ExpressionType.ConvertChecked)
        {
            System.Linq.Expressions.UnaryExpression conversion = (System.Linq.Expressions.UnaryExpression)key;
            if (conversion.Method != null)
                break;
            // Retyping a fractional value to an integral key would truncate it.
            if (IsFractional(conversion.Type) && !IsFractional(conversion.Operand.Type))
                break;
            key = conversion.Operand;
            value = ExpressionExtensions.EnsureType(value, key.Type);
        }

        // Hints may be removed from the key here. A Failed result leaves this comparison to the
        // other planners.
        ConversionResult hint = Hints.ExtractHint(ref key);
        if (hint == ConversionResult.Failed)
            return null;

        IndexBinding<T> binding = source.PlanExpression(key, Hints.AllowsCreation(hint));
        // When no index covers the key, a comparison on a DateTime's Year may still be served by
        // an index on the date itself. A required hint with no plan fails.
        if (binding.IsUnavailable)
        {
            LiveQueryBase<T> yearPlan = this.PlanYearComparison(source, condition, key, comparison, value, keyIndex);
            if (yearPlan == null && Hints.IsRequired(hint))
                throw this.GetException(condition);
            return yearPlan;
        }

        // Range comparisons need an algorithm that supports ranges. Without one, the result is
        // null, or an exception when the index is required.
        if (comparison != ExpressionType.Equal && !binding.Definition.Algorithm.SupportsRange)
        {
            if (Hints.IsRequired(hint))
                throw new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.RangeNotSupported, key, binding.Definition.Algorithm));
            return null;
        }

        C1.LiveLinq.Order order = this.GetOrder(keyIndex);
        // If the algorithm cannot return keys in order, the requested order is dropped and the
        // result is unordered.
        if (order != C1.LiveLinq.Order.Unordered && !binding.Definition.Algorithm.SupportsOrder)
            order = C1.LiveLinq.Order.Unordered;

        // For example, x.Age >= 18 becomes a bound query on 18 that is inclusive and a lower
        // bound, while x.Age < 18 becomes an exclusive upper bound.
        switch (comparison)
        {
            case ExpressionType.Equal:
                return Create(binding, value);
            case ExpressionType.GreaterThan:
                return Create(binding, value, false, true, order);
            case ExpressionType.GreaterThanOrEqual:
                return Create(binding, value, true, true, order);
            case ExpressionType.LessThan:
                return Create(binding, value, false, false, order);
            case ExpressionType.LessThanOrEqual:
                return Create(binding, value, true, false, order);
            default:
                throw EnumValidator.InvalidValue<ExpressionType>(comparison);
        }
    }

    private static bool IsFractional(Type type)
    {
        // Nullable types are unwrapped first, so double? also counts as fractional.
        Type t = Nullable.GetUnderlyingType(type) ?? type;
        return t == typeof(double) || t == typeof(float) || t == typeof(decimal);
    }

    /// <summary>
    /// Rewrites a comparison on d.Year into a range over d itself, using year boundaries. For a
    /// year Y: == Y becomes [start of Y, start of Y+1); &gt; Y becomes &gt;= start of Y+1; &gt;= Y
    /// becomes &gt;= start of Y; &lt; Y becomes &lt; start of Y; and &lt;= Y becomes &lt; start of
    /// Y+1.
    /// </summary>
    private LiveQueryBase<T> PlanYearComparison(LiveQueryBase<T> source, Expression condition, Expression key, ExpressionType comparison, Expression value, int keyIndex)
    {
        if (key.NodeType != ExpressionType.MemberAccess || key.Type != typeof(int))
            return null;

        MemberExpression member = key as MemberExpression;
        if (member.Member.DeclaringType != typeof(DateTime))
            return null;
        // The member can appear either under the property name or under its getter's name.
        if (member.Member.Name != "Year" && member.Member.Name != "get_Year")
            return null;

        // From here on, the key is the DateTime expression itself, and hints are taken again from
        // it.
        key = member.Expression;
        ConversionResult hint = Hints.ExtractHint(ref key);
        if (hint == ConversionResult.Failed)
            return null;

        IndexBinding<T> binding = source.PlanExpression(key, Hints.AllowsCreation(hint));
        if (binding.IsUnavailable)
        {
            if (Hints.IsRequired(hint))
                throw this.GetException(condition);
            return null;
        }

        if (!binding.Definition.Algorithm.SupportsRange)
        {
            if (Hints.IsRequired(hint))
                throw new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.RangeNotSupported, key, binding.Definition.Algorithm));
            return null;
        }

        C1.LiveLinq.Order order = this.GetOrder(keyIndex);
        switch (comparison)
        {
            case ExpressionType.Equal:
                return Create(binding, ComparisonBuilder.StartOfYear(value), true, ComparisonBuilder.StartOfNextYear(value), false, order);
            case ExpressionType.GreaterThan:
                return Create(binding, ComparisonBuilder.StartOfNextYear(value), true, true, order);
            case ExpressionType.GreaterThanOrEqual:
                return Create(binding, ComparisonBuilder.StartOfYear(value), true, true, order);
            case ExpressionType.LessThan:
                return Create(binding, ComparisonBuilder.StartOfYear(value), false, false, order);
            case ExpressionType.LessThanOrEqual:
                return Create(binding, ComparisonBuilder.StartOfNextYear(value), false, false, order);
            default:
                throw EnumValidator.InvalidValue<ExpressionType>(comparison);
        }
    }

    /// <summary>
    /// The left term is planned at keyIndex and the right term at the next ordering component. If
    /// the two plans combine into one indexed query, that query is used.
    /// </summary>
    private LiveQueryBase<T> PlanAnd(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        if (condition.NodeType != ExpressionType.AndAlso)
            return null;

        BinaryExpression binary = condition as BinaryExpression;
        LiveQueryBase<T> left = this.Plan(source, binary.Left, keyIndex);
        LiveQueryBase<T> right = this.Plan(source, binary.Right, keyIndex + 1);
        IndexedQueryBase<T> combined = left.TryCombine(right, LoadState.Loaded);
        if (combined != null)
            return combined;

        // Otherwise the separately built right plan is invalidated. The right condition is then
        // planned again with the left plan as its source, so it refines the left plan's results.
        right.Invalidate();
        return this.Plan(left, binary.Right, keyIndex + 1);
    }

    /// <summary>
    /// Plans both sides over the same source and hands them to combine. result is assigned inside
    /// the return, so the finally blocks can see whether combine succeeded. If combine returns null
    /// or anything throws, each sub-plan that was built is invalidated.
    /// </summary>
    private LiveQueryBase<T> PlanBoth(LiveQueryBase<T> source, BinaryExpression condition, int keyIndex, Func<LiveQueryBase<T>, LiveQueryBase<T>, LiveQueryBase<T>> combine)
    {
        LiveQueryBase<T> result = null;
        LiveQueryBase<T> left = this.Plan(source, condition.Left, keyIndex);
        try
        {
            LiveQueryBase<T> right = this.Plan(source, condition.Right, keyIndex);
            try
            {
                return result = combine(left, right);
            }
            finally
            {
                if (result == null)
                    right.Invalidate();
            }
        }
        finally
        {
            if (result == null)
                left.Invalidate();
        }
    }

    private LiveQueryBase<T> PlanOr(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        if (condition.NodeType != ExpressionType.OrElse)
            return null;

        BinaryExpression binary = condition as BinaryExpression;
        // First the two sides are combined within one index, keeping the ordering position.
        LiveQueryBase<T> result = this.PlanBoth(source, binary, keyIndex, (left, right) => left.TryCombine(right, LoadState.Loading));
        if (result == null)
            result = this.PlanBoth(source, binary, -1, MergePlans);
        return result;
    }

    private static LiveQueryBase<T> MergePlans(LiveQueryBase<T> left, LiveQueryBase<T> right)
    {
        IndexedQueryBase<T> first = left as IndexedQueryBase<T>;
        IndexedQueryBase<T> second = right as IndexedQueryBase<T>;
        if (first == null || second == null)
            return null;
        // A union is only formed when both sides are indexed queries over the same index
        // definition, compared by reference.
        if (!ReferenceEquals(first.Source.Definition, second.Source.Definition))
            return null;
        return Create(first, second);
    }

    private LiveQueryBase<T> PlanStartsWith(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        // Hints are taken first from the whole call and then from its receiver.
        ConversionResult hint = Hints.ExtractHint(ref condition);
        if (hint == ConversionResult.Failed)
            return null;
        if (condition.NodeType != ExpressionType.Call)
            return null;

        MethodCallExpression call = condition as MethodCallExpression;
        if (call.Method.DeclaringType != typeof(string) || call.Method.Name != "StartsWith")
            return null;
        // The prefix must not depend on the row, because it becomes a single constant for the
        // index.
        if (this.ContainsParameter(call.Arguments[0]))
            return null;

        Expression key = call.Object;
        hint = Hints.ExtractHint(ref key);
        if (hint == ConversionResult.Failed)
            return null;

        IndexBinding<T> binding = source.PlanExpression(key, Hints.AllowsCreation(hint));
        if (binding.IsUnavailable)
        {
            if (Hints.IsRequired(hint))
                throw this.GetException(key);
            return null;
        }

        if (!binding.Definition.Algorithm.SupportsStartsWith)
        {
            if (Hints.IsRequired(hint))
                throw new QueryOptimizationException(StringExtensions.InvariantFormat(EMOptimization.StartsWithNotSupported, key, binding.Definition.Algorithm));
            return null;
        }

        // The comparison argument must be a constant. It is accepted when it is CurrentCulture, or
        // when it is InvariantCulture and the index locale is invariant. Ordinal and ignore-case
        // comparisons fall back to filtering.
        if (call.Arguments.Count == 2)
        {
            ConstantExpression comparisonConstant = call.Arguments[1] as ConstantExpression;
            if (comparisonConstant == null)
                return null;

            StringComparison comparison = (StringComparison)comparisonConstant.Value;
            if (comparison != StringComparison.CurrentCulture &&
                (comparison != StringComparison.InvariantCulture || binding.Definition.Locale != CultureInfo.InvariantCulture))
                return null;
        }
        else if (call.Arguments.Count == 3)
        {
            // The three-argument overload is not served by an index.
            return null;
        }

        return new StartsWithQuery<T>(binding, ExpressionExtensions.ToConst<string>(call.Arguments[0]), this.GetOrder(keyIndex));
    }

    /// <summary>
    /// Two shapes are accepted. One is an instance call values.Contains(key), such as
    /// ids.Contains(x.Id). The other is a static call Contains(values, key). In both, values must
    /// be an IEnumerable of the key's type that does not depend on the row, and key must depend on
    /// the row.
    /// </summary>
    private LiveQueryBase<T> PlanContains(LiveQueryBase<T> source, Expression condition, int keyIndex)
    {
        if (condition.NodeType != ExpressionType.Call)
            return null;

        MethodCallExpression call = condition as MethodCallExpression;
        if (call.Method.Name != "Contains")
            return null;

        Expression values, key;
        if (call.Object != null && call.Arguments.Count == 1 &&
            typeof(IEnumerable<>).MakeGenericType(new Type[] { call.Arguments[0].Type }).IsAssignableFrom(call.Object.Type) &&
            !this.ContainsParameter(call.Object) && this.ContainsParameter(call.Arguments[0]))
        {
            values = call.Object;
            key = call.Arguments[0];
        }
        else if (call.Method.IsStatic && call.Arguments.Count == 2 &&
            typeof(IEnumerable<>).MakeGenericType(new Type[] { call.Arguments[1].Type }).IsAssignableFrom(call.Arguments[0].Type) &&
            !this.ContainsParameter(call.Arguments[0]) && this.ContainsParameter(call.Arguments[1]))
        {
            values = call.Arguments[0];
            key = call.Arguments[1];
        }
        else
        {
            return null;
        }

        ConversionResult hint = Hints.ExtractHint(ref key);
        if (hint == ConversionResult.Failed)
            return null;

        IndexBinding<T> binding = source.PlanExpression(key, Hints.AllowsCreation(hint));
        if (binding.IsUnavailable)
        {
            if (Hints.IsRequired(hint))
                throw this.GetException(condition);
            return null;
        }

        // The matched Contains method is passed on, so the query can use it when matching the
        // values.
        return CreateIn(binding, values, call.Method, this.GetOrder(keyIndex));
    }

    /// <summary>
    /// The order to use for the view.
    /// </summary>
    ViewOrderMode IWhereNode.Order
    {
        get
        {
            // A scan preserves the source order. With no ordering the result is null. Otherwise
            // the ordering's key components become an OrderDescriptor.
            if (this.viewOrder == null)
            {
                if (this.IsScan)
                    this.viewOrder = ViewOrderMode.Preserved;
                else if (this.Ordering == null || this.Ordering.KeyComponents.Count == 0)
                    this.viewOrder = null;
                else
                    this.viewOrder = new OrderDescriptor(new ReadOnlyCollection<IKeyComponent>(
                        this.Ordering.KeyComponents.Cast<IKeyComponent>().ToList()));
            }

            return this.viewOrder;
        }
    }

    bool IWhereNode.IsOrdered
    {
        get { return true; }
    }

    IWhereNode IWhereNode.Clone(IOperatorNode newSource, LambdaExpression newPredicate)
    {
        // The existing prepared predicate is reused when the same lambda instance is passed back.
        Function<T, bool> newExpression = newPredicate == this.PreparedPredicate.Expression
            ? this.PreparedPredicate : new Function<T, bool>(newPredicate);

        // When nothing has changed, the node itself is returned rather than a copy.
        if ((object)newSource == this.Source && newExpression == this.PreparedPredicate)
            return this;

        // The constructor used here prepares the new predicate again.
        return new FilterQuery<T>(newSource as QuerySource<T>, newExpression, this.IsScan, this.Ordering);
    }

    IWhereNode IWhereNode.WithOrder(ViewOrderMode order)
    {
        // A null order clears both scanning and ordering. The node is kept when neither is set.
        if (order == null)
        {
            if (!this.IsScan && this.Ordering == null)
                // Nothing to clear
                return this;

            return new FilterQuery<T>(this.Source, this.PreparedPredicate, false, null);
        }

        // Preserved order is met by scanning with no index order.
        if (order == ViewOrderMode.Preserved)
        {
            if (this.IsScan)
                // No change
                return this;

            return new FilterQuery<T>(this.Source, this.PreparedPredicate, true, null);
        }

        // Any other order becomes an index plan ordered by the descriptor's keys.
        OrderSpec<T> newOrdering = new OrderSpec<T>((order as OrderDescriptor).Keys);
        if (this.Ordering == newOrdering)
            return this;

        return new FilterQuery<T>(this.Source, this.PreparedPredicate, false, newOrdering);
    }

    /// <summary>
    /// Clones the node with another source.
    /// </summary>
    /// <param name="newSource">The new source for the cloned node.</param>
    /// <returns>A clone of the node.</returns>
    protected override QuerySource<T> Clone(QuerySource<T> newSource)
    {
        Argument.NotNull(newSource, "newSource");

        // The copy keeps the predicate, scan flag and ordering, so only the source differs.
        return new FilterQuery<T>(newSource, this.PreparedPredicate, this.IsScan, this.Ordering);
    }
}
