/*
 * Serves a live view whose items come from a two-argument function applied to the left and right
 * values stored in each row. The constructor rewrites the function's expression with
 * EnhancedTypeFactory.ReplaceMemberInits and then analyzes it into a column map. That map is built
 * from nodes that the nested ViewNodeFactory creates as RowValueNode instances, each recording
 * whether it reads the first argument, the second or both. Selectors that map a result back to
 * either input are made lazily by inverting the function and then cached. IsUnique and IsSorted
 * are each worked out once from AcceptsIndex and decide whether the view is enabled and which flag
 * row changes pass on.
 */
using C1.LiveLinq;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using C1;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;

internal class LiveQuery<TFirst, TSecond, TResult> : ViewBase<TResult>, IViewSource<TFirst, TSecond, TResult>, IIndexFlags<TResult>
{
    /// <summary>
    /// The function as passed in, before any rewrite; Combine uses it only to format its error
    /// message.
    /// </summary>
    private BinaryFunction<TFirst, TSecond, TResult> originalFunction;
    /// <summary>
    /// The possibly rewritten function that is actually invoked and inverted.
    /// </summary>
    private BinaryFunction<TFirst, TSecond, TResult> lookup;
    private Func<TResult, TFirst> firstKeySelector;
    private bool firstKeySelectorCreated;
    private Func<TResult, TSecond> secondKeySelector;
    private bool secondKeySelectorCreated;
    /// <summary>
    /// Returned by GetJoinSource for index 0, and rightOperand for index 1.
    /// </summary>
    internal readonly IPropertyProvider leftOperand;
    internal readonly IPropertyProvider rightOperand;
    /// <summary>
    /// Null means not yet computed; the getter fills it from AcceptsIndex and the setter overrides
    /// it.
    /// </summary>
    private bool? isUnique;
    private bool? isSorted;
    public BinaryFunction<TFirst, TSecond, TResult> Lookup
    {
        get
        {
            return lookup;
        }
        private set
        {
            lookup = value;
        }
    }
    protected override LambdaExpression GetExpression()
    {
        return Lookup.Expression;
    }

    public Func<TFirst, TSecond, TResult> GetColumns()
    {
        return Lookup.AsDelegate();
    }

    /// <summary>
    /// A direct cast, so a row whose FirstValue is not a TFirst throws InvalidCastException.
    /// </summary>
    protected TFirst GetLeftValue(Row<TResult> row)
    {
        return (TFirst)row.FirstValue;
    }

    protected TSecond GetRightValue(Row<TResult> row)
    {
        return (TSecond)row.SecondValue;
    }

    public LiveQuery(BinaryFunction<TFirst, TSecond, TResult> function, IPropertyProvider leftOperand, IPropertyProvider rightOperand)
    {
        BinaryFunction<TFirst, TSecond, TResult> currentQuery = function;
        originalFunction = currentQuery;
        // The rewrite and the column map are built inside the delegate handed to ViewBuildStep.Run;
        // currentQuery is captured, so Lookup is assigned only after that call and picks up any
        // rewritten expression.
        ViewBuildStep.Run(delegate
        {
            LambdaExpression lambdaExpression = EnhancedTypeFactory.ReplaceMemberInits(currentQuery.Expression);
            if (lambdaExpression != currentQuery.Expression)
            {
                currentQuery = new BinaryFunction<TFirst, TSecond, TResult>(lambdaExpression);
            }

            columnMap = new ViewNodeFactory().Analyze(currentQuery.Expression);
        });
        Lookup = currentQuery;
        _ = columnMap;
        this.leftOperand = leftOperand;
        this.rightOperand = rightOperand;
    }

    /// <summary>
    /// Any failure of the compiled function becomes an InvalidOperationException whose message is
    /// built from the unrewritten function, with the original exception kept as the inner one.
    /// </summary>
    public TResult Combine(TFirst first, TSecond second)
    {
        try
        {
            return Lookup.Invoke(first, second);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(EMCommon.aa.InvariantFormat(originalFunction), ex);
        }
    }

    /// <summary>
    /// Passes IsUnique, computed on first use from AcceptsIndex(0), as the flag for ReplaceItem;
    /// TryRemove passes IsSorted, from AcceptsIndex(1), instead.
    /// </summary>
    public bool TryAdd(Row<TResult> row, int index, bool notify)
    {
        return ReplaceItem(row, IsUnique, index, notify);
    }

    public bool TryRemove(Row<TResult> row, int index, bool notify)
    {
        return ReplaceItem(row, IsSorted, index, notify);
    }

    public override TResult ComputeItem(Row<TResult> row)
    {
        return Combine(GetLeftValue(row), GetRightValue(row));
    }

    public Func<TResult, TFirst> FirstKeySelector
    {
        get
        {
            // The created flag, not a null check, guards the cache, because InvertFirst may return null and
            // that null result must also be remembered, so InvertFirst is called at most once.
            if (!firstKeySelectorCreated)
            {
                Function<TResult, TFirst> lambda = Lookup.InvertFirst();
                if (lambda != null)
                {
                    firstKeySelector = lambda.AsDelegate();
                }

                firstKeySelectorCreated = true;
            }

            return firstKeySelector;
        }
    }

    public Func<TResult, TSecond> SecondKeySelector
    {
        get
        {
            // Same caching rule as FirstKeySelector: a null from InvertSecond is stored and never retried.
            if (!secondKeySelectorCreated)
            {
                Function<TResult, TSecond> lambda = Lookup.InvertSecond();
                if (lambda != null)
                {
                    secondKeySelector = lambda.AsDelegate();
                }

                secondKeySelectorCreated = true;
            }

            return secondKeySelector;
        }
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares Lookup, the cached key selectors, the
    /// operands and the cached flags; only View is cleared, leaving the clone detached.
    /// </summary>
    public LiveQuery<TFirst, TSecond, TResult> Clone()
    {
        LiveQuery<TFirst, TSecond, TResult> clone = MemberwiseClone() as LiveQuery<TFirst, TSecond, TResult>;
        clone.View = null;
        return clone;
    }

    /// <summary>
    /// Builds a fresh query over the same operands, so it repeats the rewrite and analysis and
    /// carries over none of the cached selectors or flags.
    /// </summary>
    public LiveQuery<TFirst, TSecond, TProjected> Project<TProjected>(BinaryFunction<TFirst, TSecond, TProjected> function)
    {
        return new LiveQuery<TFirst, TSecond, TProjected>(function, leftOperand, rightOperand);
    }

    /// <summary>
    /// Uses OrderedNode.Depth, which is true when the node reads the first argument and not the
    /// second; the cast throws for nodes that are not OrderedNode.
    /// </summary>
    protected bool IsLeftOnly(ExpressionNode node)
    {
        return ((OrderedNode)node).Depth;
    }

    protected bool IsRightOnly(ExpressionNode node)
    {
        return ((OrderedNode)node).IsRightOnly;
    }

    /// <summary>
    /// IdentityProvider's instance has null operands, so for it every index yields null.
    /// </summary>
    protected override IPropertyProvider GetJoinSource(int index)
    {
        return index switch
        {
            0 => leftOperand,
            1 => rightOperand,
            _ => null,
        };
    }

    public bool IsUnique
    {
        get
        {
            if (!isUnique.HasValue)
            {
                isUnique = AcceptsIndex(0);
            }
            return isUnique.Value;
        }
        set
        {
            isUnique = value;
        }
    }

    public bool IsSorted
    {
        get
        {
            if (!isSorted.HasValue)
            {
                isSorted = AcceptsIndex(1);
            }
            return isSorted.Value;
        }
        set
        {
            isSorted = value;
        }
    }

    /// <summary>
    /// The view is enabled when either side accepts an index.
    /// </summary>
    public override bool IsEnabled => IsUnique || IsSorted;

    /// <summary>
    /// Descending selects side 1, Ascending side 0, and any other direction -1; the predicate then
    /// matches only indices equal to that side.
    /// </summary>
    public PropertyBinding[] FilterByJoinKind(PropertyBinding[] bindings, SortDirection2 direction)
    {
        int side;
        switch (direction)
        {
            case SortDirection2.Descending:
                side = 1;
                break;
            case SortDirection2.Ascending:
                side = 0;
                break;
            default:
                side = -1;
                break;
        }

        return ProcessRows(bindings, new RowPredicate(i => i == side));
    }

    /// <summary>
    /// Filters first, hands only the filtered bindings to the initializer, then releases the full
    /// original array.
    /// </summary>
    public void InitializeWith(IIndexInitializer initializer, SortDirection2 direction, PropertyBinding[] bindings)
    {
        PropertyBinding[] array = FilterByJoinKind(bindings, direction);
        initializer.Init(array);
        base.ReleaseRows(bindings);
    }

    private class ViewNodeFactory : ViewBase<TResult>.PathVisitor<TFirst, TSecond>
    {
        protected override ExpressionNode CreateNode(LambdaExpression source, LambdaExpression lambda, PropertyPath path)
        {
            lambda = ViewBase<TResult>.PathVisitor<TFirst, TSecond>.AdjustReturnType(source, lambda);
            // The generic arguments come from the lambda's two parameter types, the source's
            // parameter type and the source body type, matching TFirst, TSecond, TResult and
            // TValue. The lambda is first adjusted to the source's return type so its type lines
            // up with TValue.
            return ReflectionExtensions.CreateInstance<OrderedNode>(typeof(LiveQuery<,,>.RowValueNode<>).MakeGenericType(lambda.Parameters[0].Type, lambda.Parameters[1].Type, source.Parameters[0].Type, source.Body.Type), new object[] { source, lambda, path });
        }

        protected override LambdaExpression GetSelector(int index)
        {
            if (index == 0)
            {
                return SelectorLambdas<TFirst, TSecond>.FirstLambda;
            }
            if (index == 1)
            {
                return SelectorLambdas<TFirst, TSecond>.SecondLambda;
            }
            return null;
        }
    }

    internal class RowValueNode<TValue> : OrderedNode
    {
        private readonly Function<TResult, TValue> sourceFunction;

        private readonly BinaryFunction<TFirst, TSecond, TValue> function;

        public override LambdaExpression SourceLambda => sourceFunction.Expression;

        public override LambdaExpression Lambda => function.Expression;

        /// <summary>
        /// The as casts give null when an expression is not of the exact expected delegate type.
        /// </summary>
        public RowValueNode(LambdaExpression source, LambdaExpression lambda, PropertyPath path)
            : this(C1.LiveLinq.Expressions.Lambda.ToFunc<TResult, TValue>(source as Expression<Func<TResult, TValue>>), C1.LiveLinq.Expressions.Lambda.ToFunc<TFirst, TSecond, TValue>(lambda as Expression<Func<TFirst, TSecond, TValue>>), path)
        {
        }

        public RowValueNode(Function<TResult, TValue> sourceFunction, BinaryFunction<TFirst, TSecond, TValue> function, PropertyPath path)
        {
            this.function = function;
            // Here base.Path is OrderedNode's bool, true when the body uses the first parameter;
            // casting to ExpressionBase below reaches the PropertyPath property it hides.
            base.Path = function.Body.Contains(function.FirstParameter);
            this.HasRight = function.Body.Contains(function.SecondParameter);
            // An explicit path wins. Otherwise one is derived only when the body reads exactly one
            // argument, e.g. (a, b) => a.Name yields a path from a, while a body reading both or
            // neither leaves Path null.
            if (path != null)
            {
                ((ExpressionBase)this).Path = path;
            }
            else
            {
                if (base.Path && !this.HasRight)
                {
                    ((ExpressionBase)this).Path = PropertyPath.FromExpression(this.function.Body, this.function.FirstParameter);
                }
                else if (this.HasRight && !base.Path)
                {
                    ((ExpressionBase)this).Path = PropertyPath.FromExpression(this.function.Body, this.function.SecondParameter);
                }
            }

            this.sourceFunction = sourceFunction;
        }

        /// <summary>
        /// The first-argument check comes first, so a node that reads both arguments is tested only
        /// with IsFirstArgument.
        /// </summary>
        public override bool MatchesFilter(bool value)
        {
            if (base.Path)
            {
                return function.IsFirstArgument(value);
            }
            if (HasRight)
            {
                return function.IsSecondArgument(value);
            }
            return false;
        }

        /// <summary>
        /// Recomputes the value from the row's stored inputs rather than reading it from the row's
        /// result item.
        /// </summary>
        public override object GetRowValue(ViewRow row)
        {
            TFirst first = (TFirst)row.FirstValue;
            TSecond second = (TSecond)row.SecondValue;
            return this.function.Invoke(first, second);
        }
    }
}

internal static class IdentityProvider<TFirst, TSecond>
{
    /// <summary>
    /// A query whose result is just its second argument; with null operands, GetJoinSource returns
    /// null for either side.
    /// </summary>
    public static readonly LiveQuery<TFirst, TSecond, TSecond> Instance = new LiveQuery<TFirst, TSecond, TSecond>(new BinaryFunction<TFirst, TSecond, TSecond>((first, second) => second), null, null);
}

internal abstract class ExpressionBase
{
    private PropertyPath path;

    private int? depth;

    public PropertyPath Path
    {
        get
        {
            return path;
        }
        protected internal set
        {
            path = value;
        }
    }

    public abstract LambdaExpression Lambda { get; }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        AppendTo(stringBuilder);
        return stringBuilder.ToString();
    }

    /// <summary>
    /// With no path, the lambda is wrapped in parentheses, and an identity lambda such as x =&gt; x
    /// prints as "(.)".
    /// </summary>
    protected virtual void AppendTo(StringBuilder builder)
    {
        if (path != null)
        {
            builder.Append(path);
            return;
        }

        builder.Append("(");
        if (Lambda.Parameters.Contains(Lambda.Body as ParameterExpression))
        {
            builder.Append('.');
        }
        else
        {
            builder.Append(Lambda);
        }

        builder.Append(")");
    }

    /// <summary>
    /// OrderedNode hides this with a bool Depth, so code typed as OrderedNode sees that one
    /// instead.
    /// </summary>
    public int? Depth
    {
        get
        {
            return this.depth;
        }
        set
        {
            this.depth = value;
        }
    }
}

internal abstract class OrderedNode : ExpressionNode
{
    private bool hasLeft;

    private bool hasRight;

    /// <summary>
    /// Hides ExpressionBase.Path; true when the node's function reads its first parameter.
    /// </summary>
    public new bool Path
    {
        get
        {
            return hasLeft;
        }
        protected set
        {
            hasLeft = value;
        }
    }

    public new bool Depth => Path && !HasRight;

    public bool HasRight
    {
        get
        {
            return hasRight;
        }
        protected set
        {
            hasRight = value;
        }
    }

    public bool IsRightOnly => HasRight && !Path;

    /// <summary>
    /// Left-only nodes sort as 0, right-only as 1, and nodes reading both arguments or neither as
    /// -1.
    /// </summary>
    public override int SortOrder => Depth ? 0 : (IsRightOnly ? 1 : (-1));
}

internal abstract class ExpressionNode : ExpressionBase
{
    private PropertyPath keyPath;

    public abstract LambdaExpression SourceLambda { get; }

    /// <summary>
    /// Derived lazily from SourceLambda's body relative to its first parameter. A failure is not
    /// cached, so every later read retries and throws again.
    /// </summary>
    public PropertyPath KeyPath
    {
        get
        {
            if (keyPath == null)
            {
                keyPath = PropertyPath.FromExpression(SourceLambda.Body, SourceLambda.Parameters[0]);
                if (keyPath == null)
                {
                    MemberExpression memberExpression = Enumerable.FirstOrDefault(Enumerable.OfType<MemberExpression>(SourceLambda.Expand()));
                    // The message names the first member access in the expanded lambda and its
                    // declaring type when there is one; otherwise it quotes the whole source
                    // lambda.
                    throw new MemberAccessException((memberExpression == null || memberExpression.Member.DeclaringType == null) ? EMLiveViews.MetaMemberIsNotAccessible.InvariantFormat(SourceLambda) : EMLiveViews.MetaMemberInTypeIsNotAccessible.InvariantFormat(memberExpression.Member.Name, memberExpression.Member.DeclaringType.FullName));
                }
            }

            return keyPath;
        }
    }

    public abstract int SortOrder { get; }

    /// <summary>
    /// Prefixes the key path name, e.g. "Name = ", so ToString throws wherever KeyPath cannot be
    /// derived.
    /// </summary>
    protected override void AppendTo(StringBuilder builder)
    {
        builder.Append(KeyPath.Name).Append(" = ");
        base.AppendTo(builder);
    }

    /// <summary>
    /// Shorthand for MatchesFilter(true).
    /// </summary>
    public bool Matches()
    {
        return MatchesFilter(true);
    }

    public abstract bool MatchesFilter(bool value);

    public abstract object GetRowValue(ViewRow row);
}
