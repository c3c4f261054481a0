/*
 * Rewrites an operator tree to drop orderings that have no effect, passing an orderIsRemoved flag
 * from each parent down to its children. Visit skips any node already optimized under a flag at
 * least as strong, and stamps each node it returns with IsOptimized and OrderIsRemoved.
 * Single-source nodes rewrite their source first, then ask the nested PredicatePushdown to move
 * the node below that source. PredicatePushdown dispatches on the source's kind and the parent's
 * OpType. It splits selection predicates across join and product inputs, translates orderings
 * through inverted selectors and merges stacked selections. When none of these apply, it returns
 * the parent, which tells the caller that nothing changed. Both rewriters are used through their
 * static Instance and hold no fields of their own.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using C1.LiveLinq;
using C1.LiveLinq.Expressions;
using C1.LiveLinq.Optimization.LogicalOperators;

/// <summary>
/// A "specialized visitor" that removes sorting in subqueries where
/// such sorting has no effect on the final results.
/// </summary>
internal class OrderingOptimizer : QueryRewriterBase<bool>
{
    public static readonly OrderingOptimizer Instance = new OrderingOptimizer();

    private OrderingOptimizer()
    {
    }

    public IOperatorNode Optimize(IOperatorNode op, bool orderIsRemoved)
    {
        return Visit(op, orderIsRemoved);
    }

    protected override IOperatorNode Visit(IOperatorNode op, bool orderIsRemoved)
    {
        // A node optimized with OrderIsRemoved false and now visited with true is processed again,
        // because removing order can simplify it further. A node optimized with true is never
        // visited again.
        if (op.IsOptimized && (!orderIsRemoved || op.OrderIsRemoved))
        {
            // Contents have already been optimized enough
            return op;
        }

        op = base.Visit(op, orderIsRemoved);
        // The flags are set on whatever base.Visit returns, which may be the original node itself.
        op.IsOptimized = true;
        op.OrderIsRemoved = orderIsRemoved;
        return op;
    }

    /// <summary>
    /// Returns null when neither input changed, so the caller falls back to the base handler. That
    /// handler ends in QueryRewriterBase.VisitDefault and returns the node unchanged.
    /// </summary>
    private IOperatorNode VisitSetOperator(IBinaryNode op, bool orderIsRemoved)
    {
        IOperatorNode newLeft = Visit(op.Left, orderIsRemoved);
        IOperatorNode newRight = Visit(op.Right, orderIsRemoved);
        if (newLeft != op.Left || newRight != op.Right)
            return op.Clone(newLeft, newRight);
        return null;
    }

    protected override IOperatorNode VisitCartesianProduct(IPredicateNode op, bool orderIsRemoved)
    {
        return VisitSetOperator(op, orderIsRemoved) ?? base.VisitCartesianProduct(op, orderIsRemoved);
    }

    private IOperatorNode VisitJoinCore(IOrderNode op, bool orderIsRemoved)
    {
        // Join inputs are always visited with orderIsRemoved true, whatever the caller passed.
        var result = VisitSetOperator(op, true);
        if (result != null)
            op = (result as IOrderNode);
        // When the caller drops order, the join's own Direction is also cleared; otherwise the
        // join keeps its direction, and the result may be null.
        if (orderIsRemoved && op.Direction != Order.Unordered)
            return op.WithOrder(Order.Unordered);
        return result;
    }

    protected override IOperatorNode VisitGroupJoin(IOrderNode op, bool orderIsRemoved)
    {
        return VisitJoinCore(op, orderIsRemoved) ?? base.VisitGroupJoin(op, orderIsRemoved);
    }

    protected override IOperatorNode VisitJoin(IOrderNode op, bool orderIsRemoved)
    {
        return VisitJoinCore(op, orderIsRemoved) ?? base.VisitJoin(op, orderIsRemoved);
    }

    private IOperatorNode VisitSingleSource(ISingleSourceNode op, bool orderIsRemoved)
    {
        // PushDown returns op itself when no rewrite applies, so any other result means the node
        // was moved below its source.
        IOperatorNode newSource = Visit(op.Entries, orderIsRemoved);
        IOperatorNode result = PushDown(newSource, op);
        if (result != op)
            return result;
        if (newSource != op.Entries)
            return op.Clone(newSource);
        return VisitDefault(op, orderIsRemoved);
    }

    protected override IOperatorNode VisitOrdering(IOrderByNode op, bool orderIsRemoved)
    {
        IOperatorNode newSource = Visit(op.Entries, orderIsRemoved);
        // The whole ordering node is discarded and only its rewritten source is kept.
        if (orderIsRemoved)
            return newSource;

        // Two orderings in a row: the outer keys are applied straight to the inner ordering's
        // source. Example: OrderBy(b) over OrderBy(a) over X becomes OrderBy(b) over X.
        if (newSource.OpType == OperatorType.Ordering)
        {
            IOrderByNode order = newSource as IOrderByNode;
            return op.Clone(order.Entries);
        }

        return VisitSingleSource(op, orderIsRemoved);
    }

    protected override IOperatorNode VisitGrouping(IKeyedNode op, bool orderIsRemoved)
    {
        // Clean up any redundant ordering
        IOperatorNode ordered = op.Entries;
        IEnumerable<IKeyComponent> keys = op.Keys;
        // There are three cases on the first key. If it is unordered, the grouping tries to take
        // over a child ordering. If the caller drops order, every key is made unordered. Otherwise
        // an ordered selection below is given the leading ordered keys, and any other source is
        // visited with order removed.
        if (op.Keys[0].Order == Order.Unordered)
        {
            IOrderByNode childOrdering = ordered as IOrderByNode;
            if (childOrdering != null)
            {
                IKeyedNode merged = TryRemoveChildOrdering(op, childOrdering);
                if (merged != null)
                    return merged;
            }
            ordered = Visit(ordered, orderIsRemoved);
        }
        else if (orderIsRemoved)
        {
            IKeyComponent[] unorderedKeys = op.Keys
                    .Select(key => key.Clone(key.KeySelector, Order.Unordered))
                    .ToArray();
            keys = unorderedKeys;
            ordered = Visit(ordered, true);
        }
        else
        {
            IWhereNode selection = ordered as IWhereNode;
            if (selection != null && selection.IsOrdered)
            {
                OrderDescriptor container = new OrderDescriptor(
                    keys.TakeWhile(t => t.Order != Order.Unordered));
                ordered = selection.WithOrder(container);
                ordered = Visit(ordered, false);
            }
            else
            {
                ordered = Visit(ordered, true);
            }
        }

        // Nothing changed, so the usual single-source path may still push the grouping down.
        if (ordered == op.Entries && keys == op.Keys)
            return VisitSingleSource(op, orderIsRemoved);

        // When keys is still the node's own list, each component is cloned with the same selector
        // and order before the new node is built.
        if (keys == op.Keys)
            keys = keys.Select(key => key.Clone(key.KeySelector, key.Order));
        return op.Clone(ordered, keys, op.PrimaryKeySelector);
    }

    /// <summary>
    /// Copies the order of a child OrderBy into the matching grouping keys and groups straight over
    /// the child's source. Example: keys (a, b) over OrderBy(b desc) become keys (a, b desc) over
    /// the ordering's input. It returns null if a child key matches no grouping key or matches one
    /// twice.
    /// </summary>
    static IKeyedNode TryRemoveChildOrdering(IKeyedNode op, IOrderByNode child)
    {
        IKeyComponent[] childKeys = op.Keys.Select(key => key.Clone(key.KeySelector, key.Order)).ToArray();
        // Selectors are matched by structure, with parameters compared by position, so x => x.A
        // and y => y.A count as the same key. If two grouping keys share a selector, the later
        // index wins.
        Dictionary<LambdaExpression, int> templateMap = new Dictionary<LambdaExpression, int>(new ExpressionEqualityComparer(ExpressionComparisonOptions.ParametersByIndex));
        for (int i = 0; i < op.Keys.Count; i++) templateMap[op.Keys[i].KeySelector] = i;

        foreach (IKeyComponent childKey in child.Keys)
        {
            int index;
            LambdaExpression childExpr = childKey.KeySelector;

            if (!templateMap.TryGetValue(childExpr, out index))
                return null;

            // Removing the entry makes a repeated child key fail the lookup and return null.
            templateMap.Remove(childExpr);
            childKeys[index] = childKeys[index].Clone(childExpr, childKey.Order);
        }

        return op.Clone(child.Entries, childKeys, op.PrimaryKeySelector);
    }

    protected override IOperatorNode VisitProjection(ISelectNode op, bool orderIsRemoved)
    {
        // An identity projection is removed, and its source is returned as it stands, without
        // being visited.
        if (ExpressionExtensions.IsIdentityFunction(op.Selector))
            return op.Entries;
        return VisitSingleSource(op, orderIsRemoved);
    }

    protected override IOperatorNode VisitExpansion(IProjectionNode op, bool orderIsRemoved)
    {
        return VisitSingleSource(op, orderIsRemoved);
    }

    protected override IOperatorNode VisitSelection(IWhereNode op, bool orderIsRemoved)
    {
        // Selections keep their own order mode; here it is cleared when the caller drops order.
        if (orderIsRemoved)
        {
            if (op.Order != null)
                op = op.WithOrder(null);
        }
        else if (op.Order != ViewOrderMode.Preserved)
        {
            // The source is visited with order removed first; the VisitSingleSource call below
            // then visits the result again with the caller's flag.
            IOperatorNode newSource = Visit(op.Entries, true);
            if (newSource != op.Entries)
                op = op.Clone(newSource) as IWhereNode;
        }
        return VisitSingleSource(op, orderIsRemoved);
    }

    private static IOperatorNode PushDown(IOperatorNode source, IOperatorNode parent)
    {
        return PredicatePushdown.Instance.Rewrite(source, parent);
    }

    /// <summary>
    /// Moves a parent selection or ordering below the operator it is applied to.
    /// </summary>
    internal class PredicatePushdown : QueryRewriterBase<IOperatorNode>
    {
        public static readonly PredicatePushdown Instance = new PredicatePushdown();

        private PredicatePushdown()
        {
        }

        public IOperatorNode Rewrite(IOperatorNode source, IOperatorNode parent)
        {
            return Visit(source, parent);
        }

        /// <summary>
        /// Returning the parent unchanged tells OrderingOptimizer.PushDown that no rewrite
        /// happened.
        /// </summary>
        protected override IOperatorNode VisitDefault(IOperatorNode source, IOperatorNode parent)
        {
            return parent;
        }

        private static IOperatorNode PushSelection(IBinaryNode op, LambdaExpression leftInverse, LambdaExpression rightInverse, IWhereNode selection, bool reorder)
        {
            LambdaExpression leftPredicate, rightPredicate, remainder;
            // Splits the predicate into the parts that can be restated on the left input, on the
            // right input, and a remainder that stays above the operator.
            SplitPredicate(selection.Predicate, leftInverse, rightInverse, out leftPredicate, out rightPredicate, out remainder);
            IBinaryNode pushed = op;
            IOperatorNode result;
            if (leftPredicate != null || rightPredicate != null)
            {
                IOperatorNode left = op.Left;
                IOperatorNode right = op.Right;
                if (leftPredicate != null)
                    left = IndexedQueryExtensions.OptimizeWith(op.Left.Where(leftPredicate, selection.Order), reorder);
                if (rightPredicate != null)
                    right = IndexedQueryExtensions.OptimizeWith(op.Right.Where(rightPredicate, selection.Order), reorder);
                pushed = op.Clone(left, right);
            }
            // The node is optimized even when nothing was pushed.
            result = IndexedQueryExtensions.Optimize(pushed);
            if (remainder != null)
                result = selection.Clone(result, remainder);
            return result;
        }

        private static IOperatorNode PushOrderingIntoProduct(IPredicateNode product, LambdaExpression leftInverse, LambdaExpression rightInverse, IOrderByNode ordering)
        {
            // The whole ordering must translate onto a single input; the left input is tried
            // first.
            IOrderByNode left = TranslateOrdering(product.Left, ordering, leftInverse);
            if (left != null)
                return IndexedQueryExtensions.Optimize(product.Clone(left, product.Right));
            IOrderByNode right = TranslateOrdering(product.Right, ordering, rightInverse);
            if (right != null)
            {
                product = product.Clone(product.Left, right) as IPredicateNode;
                // When only the right input can take the ordering, the product is cloned with it
                // and then negated.
                return IndexedQueryExtensions.Optimize(product.Negate());
            }
            return null;
        }

        private static IOrderByNode TranslateOrdering(IOperatorNode source, IOrderByNode ordering, LambdaExpression inverse)
        {
            IKeyComponent[] keys = new IKeyComponent[ordering.Keys.Count];
            for (int i = 0; i < ordering.Keys.Count; i++)
            {
                // If any key cannot be rewritten in terms of the input, the whole translation
                // fails.
                LambdaExpression keySelector = Lambda.InvertSubstitution(ordering.Keys[i].KeySelector, inverse);
                if (keySelector == null)
                    return null;
                keys[i] = source.CreateOrderingKey(keySelector, ordering.Keys[i].Order);
            }
            return source.OrderBy(keys);
        }

        protected override IOperatorNode VisitJoin(IOrderNode op, IOperatorNode parent)
        {
            return RewriteJoin(op, parent);
        }

        protected override IOperatorNode VisitGroupJoin(IOrderNode op, IOperatorNode parent)
        {
            return RewriteJoin(op, parent);
        }

        private IOperatorNode RewriteJoin(IOrderNode op, IOperatorNode parent)
        {
            LambdaExpression leftInverse = Lambda.Invert(op.Selector, 0);
            LambdaExpression rightInverse = Lambda.Invert(op.Selector, 1);
            IOperatorNode result = null;
            // With no inverse for either side, nothing can be restated on an input, so the parent
            // stays where it is.
            if (leftInverse != null || rightInverse != null)
            {
                switch (parent.OpType)
                {
                    case OperatorType.Selection:
                        result = PushSelection(op, leftInverse, rightInverse, parent as IWhereNode, true);
                        break;
                    case OperatorType.Ordering:
                        result = PushOrderingIntoJoin(op, leftInverse, rightInverse, parent as IOrderByNode);
                        break;
                }
            }
            // Also reached for group joins; the base handler ends in VisitDefault, which returns
            // the parent.
            return result ?? base.VisitJoin(op, parent);
        }

        private static IOperatorNode PushOrderingIntoJoin(IOrderNode op, LambdaExpression leftInverse, LambdaExpression rightInverse, IOrderByNode ordering)
        {
            // Only a single-key ordering over a stable join is pushed, and only when that key
            // matches the outer key (through the left inverse) or the inner key (through the right
            // inverse). The join then just takes the key's direction.
            if (ordering.Keys.Count != 1 || !op.IsStable)
                return null;
            IKeyComponent key = ordering.Keys[0];
            Order order = key.Order;
            if (MatchesKey(op.KeySelector, leftInverse, key.KeySelector) || MatchesKey(op.ThenKeySelector, rightInverse, key.KeySelector))
                return IndexedQueryExtensions.Optimize(op.WithOrder(order));
            return null;
        }

        private static bool MatchesKey(LambdaExpression joinKey, LambdaExpression inverse, LambdaExpression orderKey)
        {
            if (inverse == null)
                return false;
            LambdaExpression translated = Lambda.InvertSubstitution(orderKey, inverse);
            return translated != null && ExpressionExtensions.DeepEquals(translated, joinKey, ExpressionComparisonOptions.ParametersByIndex);
        }

        protected override IOperatorNode VisitCartesianProduct(IPredicateNode op, IOperatorNode parent)
        {
            LambdaExpression leftInverse = Lambda.Invert(op.Predicate, 0);
            LambdaExpression rightInverse = Lambda.Invert(op.Predicate, 1);
            if (leftInverse != null || rightInverse != null)
            {
                switch (parent.OpType)
                {
                    case OperatorType.Selection:
                        // Selections may be split across both inputs; reordering inside the inputs
                        // is allowed only when the product is not negated.
                        return PushSelection(op, leftInverse, rightInverse, parent as IWhereNode, !op.IsNegated);
                    case OperatorType.Ordering:
                        // Orderings are pushed into a product only when it is negated.
                        if (op.IsNegated)
                        {
                            IOperatorNode result = PushOrderingIntoProduct(op, leftInverse, rightInverse, parent as IOrderByNode);
                            if (result != null)
                                return result;
                        }
                        break;
                }
            }
            return base.VisitCartesianProduct(op, parent);
        }

        private static Stack<Expression> SplitConjunction(Expression expression)
        {
            Stack<Expression> conjuncts = new Stack<Expression>();
            Expression current = expression;
            // Only the left-leaning AndAlso chain is split. Example: (a && b) && c pops as a, b,
            // c, but a && (b && c) yields a and b && c.
            while (ExpressionExtensions.IsLogicalAnd(current))
            {
                BinaryExpression binary = current as BinaryExpression;
                conjuncts.Push(binary.Right);
                current = binary.Left;
            }
            conjuncts.Push(current);
            return conjuncts;
        }

        private static bool TryTranslate(LambdaExpression conjunct, LambdaExpression inverse, ref LambdaExpression target)
        {
            if (inverse == null)
                return false;
            LambdaExpression translated = Lambda.InvertSubstitution(conjunct, inverse);
            if (translated == null)
                return false;
            // target starts as null, and SafeAndAlso adds each translated conjunct to whatever is
            // already there.
            target = ExpressionExtensions.SafeAndAlso(target, translated);
            return true;
        }

        internal static void SplitPredicate(LambdaExpression predicate, LambdaExpression leftInverse, LambdaExpression rightInverse, out LambdaExpression leftPredicate, out LambdaExpression rightPredicate, out LambdaExpression remainder)
        {
            leftPredicate = null;
            rightPredicate = null;
            Stack<Expression> conjuncts = SplitConjunction(predicate.Body);
            ParameterExpression parameter = predicate.Parameters[0];
            while (conjuncts.Count > 0)
            {
                Expression conjunct = conjuncts.Pop();
                LambdaExpression lambda = Expression.Lambda(conjunct, parameter);
                // Each conjunct is tried on the left input first, then on the right. Splitting
                // stops at the first conjunct that fits neither side, so later conjuncts stay in
                // the remainder. Example: a && b && c with b untranslatable moves a down and keeps
                // b && c.
                if (!TryTranslate(lambda, leftInverse, ref leftPredicate) && !TryTranslate(lambda, rightInverse, ref rightPredicate))
                {
                    conjuncts.Push(conjunct);
                    break;
                }
            }
            remainder = null;
            // remainder stays null when every conjunct was moved down.
            if (conjuncts.Count > 0)
                remainder = CombineConjuncts(conjuncts, parameter);
        }

        private static LambdaExpression CombineConjuncts(Stack<Expression> conjuncts, ParameterExpression parameter)
        {
            Expression body = conjuncts.Pop();
            while (conjuncts.Count > 0)
                body = Expression.AndAlso(body, conjuncts.Pop());
            return Expression.Lambda(body, parameter);
        }

        protected override IOperatorNode VisitSelection(IWhereNode source, IOperatorNode parent)
        {
            switch (parent.OpType)
            {
                case OperatorType.Selection:
                    return MergeSelections(source, parent as IWhereNode);
                case OperatorType.Ordering:
                    // The ordering is turned into the selection's order descriptor; the ordering
                    // node itself is then reapplied on top of the optimized selection.
                    if (source.IsOrdered)
                    {
                        IOrderByNode ordering = parent as IOrderByNode;
                        IOperatorNode ordered = IndexedQueryExtensions.Optimize(source.WithOrder(new OrderDescriptor(ordering.Keys)));
                        return ordering.Clone(ordered);
                    }
                    break;
            }
            return base.VisitSelection(source, parent);
        }

        private static IOperatorNode MergeSelections(IWhereNode source, IWhereNode parent)
        {
            // The inner predicate comes first in the merged condition.
            LambdaExpression predicate = ExpressionExtensions.AndAlso(source.Predicate, parent.Predicate);
            // The merged node's order mode is null whenever the outer selection has none;
            // otherwise the outer mode is combined with the inner one.
            ViewOrderMode order = parent.Order == null ? null : parent.Order.Combine(source.Order);
            return source.Clone(source.Entries, predicate).WithOrder(order);
        }

        protected override IOperatorNode VisitOrdering(IOrderByNode source, IOperatorNode parent)
        {
            if (parent.OpType == OperatorType.Selection)
            {
                IWhereNode selection = parent as IWhereNode;
                // An ordered selection over an ordering swaps places with it: the selection takes
                // the ordering's keys as its order, and the ordering is rebuilt over it.
                if (selection.IsOrdered)
                {
                    IOperatorNode ordered = IndexedQueryExtensions.Optimize(selection.WithOrder(new OrderDescriptor(source.Keys)));
                    return source.Clone(ordered);
                }
            }
            return base.VisitOrdering(source, parent);
        }
    }
}
