/*
 * Turns observable sources and binding lists into live View<T> objects, switches views between
 * update-target clones and plain clones, and builds live aggregates over a view: custom folds,
 * averages, counts, minima, maxima and sums. Each public aggregate builds a key from an
 * ExpressionNodeKind and any lambda expressions it was given. It passes that key to
 * ViewKey.GetOrCreateView or GetOrCreateViewForSource together with a delegate that constructs the
 * concrete aggregation view from source.GetArgument(). The add, subtract, combine and finishing
 * functions those views receive are written out here for each numeric type. The internal helpers
 * unwrap rows and change arguments, send add or remove checks to an IViewSource, and search rows
 * for an item.
 */
using C1.LiveLinq.Expressions;
using C1.LiveLinq.LiveViews;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using C1.LiveLinq.LiveViews.Relation;
using System.ComponentModel;

#pragma warning disable 1591

namespace C1.LiveLinq
{
  /// <summary>
  /// Provides extension methods for creating live views and live aggregates.
  /// </summary>
    public static class LiveViewExtensions
    {
        #region LiveQuery methods

        /// <summary>
        /// LINQ extension method for converting an IndexedLINQ query comprehension, 
        /// a LINQ query comprehension or an <see cref="IObservableSource{T}"/> to a live view.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The IndexedLINQ query comprehension, LINQ query comprehension or
        /// <see cref="IObservableSource{T}"/>.</param>
        /// <returns>The live view equivalent to the query comprehension.</returns>
        public static View<T> AsLive<T>(this IObservableSource<T> source)
        {
            // Forwards with ViewOrder.NotPreserved, which the two-argument overload documents as
            // giving an unordered view; a source that is already a View<T> still comes back
            // unchanged.
            return AsLive<T>(source, ViewOrder.NotPreserved);
        }

        /// <summary>
        /// LINQ extension method for converting an IndexedLINQ query comprehension, 
        /// a LINQ query comprehension or an <see cref="IObservableSource{T}"/> to a live view.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">The IndexedLINQ query comprehension, LINQ query comprehension or
        /// <see cref="IObservableSource{T}"/>.</param>
        /// <param name="order">If the value is <see cref="ViewOrder.NotPreserved"/>, 
        /// the prerequisite let in the query comprehension is considered true and the resulting 
        /// view is not ordered.
        /// Otherwise, the argument determines the initial ordering of the resulting view.</param>
        /// <returns>The live view equivalent to the query comprehension.</returns>
        public static View<T> AsLive<T>(this IObservableSource<T> source, ViewOrder order)
        {
            // A null source throws here, before the cast and before any new view is built.
            Argument.NotNull(source, "source");

            // The as-cast yields null instead of throwing when the source is some other
            // IObservableSource<T>, so only real View<T> instances take the early return.
            View<T> result = source as View<T>;
            if (result != null)
            {
                // The existing view is returned as is and the order argument is ignored on this
                // path, so asking for an ordered view of a view that already exists does not
                // reorder it.
                return result;
            }

            // Comparing with the literal 0 tests for the ViewOrder member whose underlying value
            // is zero; that value builds a BaseDataSetView, and every other value falls through to
            // OrderedDataView, which receives the order itself.
            if (order == 0)
                return new BaseDataSetView<T>(source, false).Wrapper;

            // Both branches return the Wrapper of a newly constructed implementation object, which
            // is the View<T> the caller works with, so a fresh implementation is built on every
            // call with a non-view source.
            return new OrderedDataView<T>(source, order, false).Wrapper;
        }


        /// <summary>
        /// T cannot be inferred from a non-generic IBindingList, so callers must name it; the list
        /// is turned into a view without a preserved order.
        /// </summary>
        public static View<T> AsLive<T>(this IBindingList source)
        {
            return AsLive<T>(source, ViewOrder.NotPreserved);
        }

        public static View<T> AsLive<T>(this IBindingList source, ViewOrder order)
        {
            // The list goes through IndexedQueryExtensions.ToIndexed<T> first, and the explicit
            // cast selects the IObservableSource<T> overload, so the null check and the View<T>
            // short-circuit there apply to the indexed result, only after ToIndexed has run.
            return AsLive<T>((IObservableSource<T>)IndexedQueryExtensions.ToIndexed<T>(source), order);
        }


        /// <summary>
        /// This overload lets the compiler infer T from a BindingList&lt;T&gt;, which the
        /// IBindingList overloads cannot do; the view is unordered.
        /// </summary>
        public static View<T> AsLive<T>(this BindingList<T> source)
        {
            return AsLive<T>(source, ViewOrder.NotPreserved);
        }

        public static View<T> AsLive<T>(this BindingList<T> source, ViewOrder order)
        {
            // Casting to IBindingList sends the call to the non-generic-list overload; without the
            // cast, overload resolution would pick this same method again, because BindingList<T>
            // is an exact match, and the call would recurse.
            return AsLive<T>((IBindingList) source, order);
        }

        /// <summary>
        /// Ensures that a view is updatable. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="view">The view to be made updatable.</param>
        /// <returns>The updatable equivalent to the target view.</returns>
        public static View<T> AsUpdatable<T>(this View<T> view)
        {
            // A null view throws before IsUpdateTarget or RootOp is read.
            Argument.NotNull(view, "view");

            // When IsUpdateTarget is set no clone is made, so the caller gets back the very instance it
            // passed in.
            if (view.IsUpdateTarget)
                return view;

            // A root that implements IViewOwner cannot be cloned into an update target, so an
            // InvalidOperationException with the EMLiveViews.GroupCantBeUpdateTarget message is
            // raised instead of returning.
            if (view.RootOp is IViewOwner)
            {
                // Thrown before any clone is made, so a failing call creates no new view.
                throw new InvalidOperationException(EMLiveViews.GroupCantBeUpdateTarget);
            }

            // The root operation is cloned, not the view object itself, with the argument true
            // where AsNonUpdatable passes false, and the clone's Wrapper becomes the result, a
            // different reference from the argument.
            return view.RootOp.Clone(true).Wrapper;
        }

        /// <summary>
        /// Ensures that a view is not updatable. 
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="view">The view to be made not updatable.</param>
        /// <returns>The non-updatable equivalent to the target view.</returns>
        public static View<T> AsNonUpdatable<T>(this View<T> view)
        {
            // A null view throws before IsUpdateTarget is read.
            Argument.NotNull(view, "view");

            // Only views with IsUpdateTarget set are cloned, using the flag false. Other views come back as
            // the same instance. Unlike AsUpdatable there is no IViewOwner check on this path, so
            // it never throws for group roots.
            if (view.IsUpdateTarget)
                view = view.RootOp.Clone(false).Wrapper;

            // Callers must use this returned reference, because for an update-target argument it
            // is the clone's Wrapper and not the view that was passed in.
            return view;
        }

        #endregion

        /// <summary>
        /// Holds ViewOrder.NotPreserved, the same order the one-argument AsLive overloads pass by
        /// naming that member directly.
        /// </summary>
        internal const ViewOrder DefaultViewOrder = ViewOrder.NotPreserved;

        /// <summary>
        /// Unwraps the Item of each row and passes the pair to the source's Combine, so Combine
        /// works on plain element values and never sees Row objects; a null row throws
        /// NullReferenceException on the Item access.
        /// </summary>
        internal static TResult ApplyItems<TFirst, TSecond, TResult>(this IViewSource<TFirst, TSecond, TResult> source, Row<TFirst> first, Row<TSecond> second)
        {
            return source.Combine(first.Item, second.Item);
        }

        /// <summary>
        /// Picks which of two source flags to report: sorted false returns IsUnique, sorted true
        /// returns IsSorted. For example, a source with IsUnique true and IsSorted false gives true
        /// for ChooseFlag(false) and false for ChooseFlag(true).
        /// </summary>
        internal static bool ChooseFlag<TFirst, TSecond, TResult>(this IViewSource<TFirst, TSecond, TResult> source, bool sorted)
        {
            if (!sorted)
            {
                return source.IsUnique;
            }
            return source.IsSorted;
        }

        /// <summary>
        /// Gives both directions one entry point: remove true calls TryRemove, otherwise TryAdd is
        /// called. Row, ordinal and notify are passed through unchanged, and that method's bool is
        /// returned as is.
        /// </summary>
        internal static bool DispatchCheck<TFirst, TSecond, TResult>(this IViewSource<TFirst, TSecond, TResult> source, Row<TResult> row, int ordinal, bool notify, bool remove)
        {
            if (remove)
            {
                return source.TryRemove(row, ordinal, notify);
            }
            return source.TryAdd(row, ordinal, notify);
        }

        /// <summary>
        /// Returns an adapter over the same source with the first two type arguments exchanged; a
        /// new SwappedViewAdapter is allocated on every call, so two calls give two separate
        /// adapters.
        /// </summary>
        internal static IViewSource<TSecond, TFirst, TResult> SwapArguments<TFirst, TSecond, TResult>(this IViewSource<TFirst, TSecond, TResult> source)
        {
            return new SwappedViewAdapter<TSecond, TFirst, TResult>(source);
        }

        /// <summary>
        /// Reads the new value out of a modification event. It returns true only when all three
        /// conditions hold: the args report SourceChangeType.Modify, Details is a
        /// ChangeRecord&lt;T&gt;, and that record's kind is ChangeKind.Changed.
        /// </summary>
        internal static bool TryGetModifiedValue<T>(this SourceChangeEventArgs<Row<T>> args, out T value)
        {
            // value is assigned first so that every false return leaves it as default(T), which
            // also satisfies the rule that an out parameter is set on every path.
            value = default(T);
            // Add, remove and any other change type return false at once, without looking at
            // Details.
            if (args.ChangeType != SourceChangeType.Modify)
            {
                return false;
            }
            // Details of any other type, or a null Details, fails the is test, and the method
            // reports false even though the event is a Modify.
            if (args.Details is ChangeRecord<T>)
            {
                ChangeRecord<T> record = (ChangeRecord<T>)args.Details;
                if (record.ChangeType == ChangeKind.Changed)
                {
                    // TypedValue is copied out only on the ChangeKind.Changed path; other record
                    // kinds fall through to false with value still default.
                    value = record.TypedValue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Rebuilds change args at the element level: the row is replaced by its Item, while
        /// ChangeType and Ordinal are carried over unchanged.
        /// </summary>
        internal static SourceChangeEventArgs<T> UnwrapChangeArgs<T>(this SourceChangeEventArgs<Row<T>> args)
        {
            // A null row maps to default(T) instead of throwing, so args with a null Item and
            // ordinal 3 become args with a default item and ordinal 3.
            T item = args.Item == null ? default(T) : args.Item.Item;
            return new SourceChangeEventArgs<T>(item, args.ChangeType, args.Ordinal);
        }

        /// <summary>
        /// Runs the same search as FindItemWithIndex and discards the position, returning just the
        /// matching row or null.
        /// </summary>
        internal static Row<T> FindItem<T>(this IEnumerable<Row<T>> rows, T item)
        {
            int index;
            return FindItemWithIndex<T>(rows, item, out index);
        }

        /// <summary>
        /// Linear scan in enumeration order that asks each row whether it Contains the item. With
        /// rows r0, r1, r2 and the item held by r1, it returns r1 and sets index to 1. If several
        /// rows contain the item, the first one wins, and the cost grows with the number of rows
        /// passed before the match.
        /// </summary>
        internal static Row<T> FindItemWithIndex<T>(this IEnumerable<Row<T>> rows, T item, out int index)
        {
            index = 0;
            foreach (Row<T> row in rows)
            {
                if (row.Contains(item))
                {
                    return row;
                }
                // The counter moves only after a row fails the test, so on a match index equals
                // the number of rows skipped, which is the match's zero-based position.
                index = index + 1;
            }
            // Reaching the end, including for an empty sequence, means no row matched: index
            // becomes -1 and null is returned.
            index = -1;
            return null;
        }

        #region LiveAggregate

        /// <summary>
        /// LINQ extension function for applying an accumulator method over a live view.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source">The live view.</param>
        /// <param name="funcAdd">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemove">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemoveDefined">A predicate method indicating whether the second
        /// parameter is non seed.</param>
        /// <returns>The live view representation of the aggregate query comprehension.</returns>
        public static AggregationView<TSource, TSource> LiveAggregate<TSource>(
            this View<TSource> source, 
            Expression<Func<TSource, TSource, TSource>> funcAdd, 
            Expression<Func<TSource, TSource, TSource>> funcRemove, 
            Expression<Func<TSource, TSource, bool>> funcRemoveDefined)
        {
            // The key pairs ExpressionNodeKind.AggregateItems with the three lambdas in add,
            // remove, remove-defined order, and the delegate builds an IdentityView from the same
            // expressions after each passes through Lambda.ToFunc. There is no seed parameter, and
            // every function takes and returns TSource, so the accumulator has the element type.
            return ViewKey.GetOrCreateView<TSource, TSource>(source, new ViewKey(ExpressionNodeKind.AggregateItems, new LambdaExpression[] { funcAdd, funcRemove, funcRemoveDefined }), 
                delegate
                    {
                        return new IdentityView<TSource>(source.GetArgument(), Lambda.ToFunc(funcAdd), Lambda.ToFunc(funcRemove), Lambda.ToFunc(funcRemoveDefined));
                    });
        }

        /// <summary>
        /// LINQ extension function for applying an accumulator method over a live view.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TAccumulate"></typeparam>
        /// <param name="source">The live view.</param>
        /// <param name="seed">The initial accumulator value.</param>
        /// <param name="funcAdd">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemove">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemoveDefined">A predicate method indicating whether the second
        /// parameter is non seed.</param>
        /// <returns>The live view representation of the aggregate query comprehension.</returns>
        public static AggregationView<TSource, TAccumulate> LiveAggregate<TSource, TAccumulate>(
            this View<TSource> source,
          TAccumulate seed,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcAdd,
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcRemove,
            Expression<Func<TAccumulate, TSource, bool>> funcRemoveDefined)
        {
            // Supplies the identity lambda a => a as result selector, so TResult equals
            // TAccumulate; the key built by the three-type overload therefore uses
            // AggregateWithResultSelector and includes that identity expression.
            return LiveAggregate<TSource, TAccumulate, TAccumulate>(source, seed, funcAdd, funcRemove, funcRemoveDefined, a => a);
        }

        /// <summary>
        /// LINQ extension function for applying an accumulator method over a live view.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TAccumulate"></typeparam>
        /// <typeparam name="TResult"></typeparam>
        /// <param name="source">The live view.</param>
        /// <param name="seed">The initial accumulator value.</param>
        /// <param name="funcAdd">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemove">An accumulator method to be invoked on each element.
        /// The accumulated value is the first parameter and the current element is the second.</param>
        /// <param name="funcRemoveDefined">A predicate method indicating whether the second
        /// parameter is non seed.</param>
        /// <param name="resultSelector">A transformer of the aggregate final result.</param>
        /// <returns>The live view representation of the aggregate query comprehension.</returns>
        public static AggregationView<TSource, TResult> LiveAggregate<TSource, TAccumulate, TResult>(
            this View<TSource> source, 
            TAccumulate seed, 
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcAdd, 
            Expression<Func<TAccumulate, TSource, TAccumulate>> funcRemove, 
            Expression<Func<TAccumulate, TSource, bool>> funcRemoveDefined, 
            Expression<Func<TAccumulate, TResult>> resultSelector)
        {
            // The key lists funcAdd, funcRemove, funcRemoveDefined and resultSelector; seed is not
            // one of the key's expressions and reaches the view only through the delegate's
            // closure.
            return ViewKey.GetOrCreateView<TSource, TResult>(source, new ViewKey(ExpressionNodeKind.AggregateWithResultSelector, new LambdaExpression[] { funcAdd, funcRemove, funcRemoveDefined, resultSelector }), 
                delegate
                    {
                        // The second type argument repeats TSource and
                        // IdentitySelector<TSource>.Instance fills the selector slot, matching
                        // funcAdd and funcRemove, which take TSource values directly;
                        // resultSelector turns the accumulator into TResult.
                        return new SeededView<TSource, TSource, TAccumulate, TResult>(source.GetArgument(), seed, Lambda.ToFunc(funcAdd), Lambda.ToFunc(funcRemove), Lambda.ToFunc(funcRemoveDefined), IdentitySelector<TSource>.Instance, Lambda.ToFunc(resultSelector));
                    });
        }

        #endregion


        #region LiveAverage
        #region Impl
        
        /// <summary>
        /// The running total is kept in int, with + to add an item and - to take one out. The
        /// finishing function converts to double before dividing by its int argument, so a total of
        /// 7 and an argument of 2 give 3.5 rather than the integer quotient 3. An argument of 0
        /// would give NaN or an infinity, since double division does not throw.
        /// </summary>
        public static AggregationView<int, double> LiveAverage(this View<int> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int, double>(source, ExpressionNodeKind.AverageInt, delegate { return new AverageView<int, int, double>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => a + x), new BinaryFunction<int, int, int>((a, x) => a - x), new BinaryFunction<int, int, double>((a, x) => a / (double)x), IdentitySelector<int>.Instance); });
		}
        
        /// <summary>
        /// Nullable variant: the lifted + and - yield null whenever either operand is null. The
        /// finishing function returns null instead of dividing when its int argument is 0, so a
        /// total of 10 with 4 gives 2.5, and any total with 0 gives null.
        /// </summary>
        public static AggregationView<int?, double?> LiveAverage(this View<int?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int?, double?>(source, ExpressionNodeKind.AverageNullableInt, delegate { return new NullableAverageView<int?, int, double>(source.GetArgument(), new BinaryFunction<int?, int?, int?>((a, x) => a + x), new BinaryFunction<int?, int?, int?>((a, x) => a - x), new BinaryFunction<int?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), IdentitySelector<int?>.Instance); });
		}
        
        /// <summary>
        /// The selector expression joins the key alongside AverageIntBy, so the key records which
        /// projection was used, while the identity overloads pass only a kind to
        /// GetOrCreateViewForSource.
        /// </summary>
        public static AggregationView<TSource, double> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, int>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.AverageIntBy, new LambdaExpression[] { selector }), delegate { return new AverageView<TSource, int, double>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => a + x), new BinaryFunction<int, int, int>((a, x) => a - x), new BinaryFunction<int, int, double>((a, x) => a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// The view's type arguments here are TSource and int instead of int? and int as in the
        /// identity version, and Lambda.ToFunc(selector) takes the place of IdentitySelector.
        /// </summary>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, int?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.AverageNullableIntBy, new LambdaExpression[] { selector }), delegate { return new NullableAverageView<TSource, int, double>(source.GetArgument(), new BinaryFunction<int?, int?, int?>((a, x) => a + x), new BinaryFunction<int?, int?, int?>((a, x) => a - x), new BinaryFunction<int?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// The long total is divided in double arithmetic: a total of 5 with an argument of 2 gives
        /// 2.5. A long beyond 2^53 in magnitude cannot be held exactly as a double, so very large
        /// totals lose their low digits in the average.
        /// </summary>
        public static AggregationView<long, double> LiveAverage(this View<long> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long, double>(source, ExpressionNodeKind.AverageLong, delegate { return new AverageView<long, long, double>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => a + x), new BinaryFunction<long, long, long>((a, x) => a - x), new BinaryFunction<long, int, double>((a, x) => a / (double)x), IdentitySelector<long>.Instance); });
		}
        
        /// <summary>
        /// Mirrors the int? version with long: a null operand makes the total null, and an argument
        /// of 0 gives null instead of a division.
        /// </summary>
        public static AggregationView<long?, double?> LiveAverage(this View<long?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long?, double?>(source, ExpressionNodeKind.AverageNullableLong, delegate { return new NullableAverageView<long?, long, double>(source.GetArgument(), new BinaryFunction<long?, long?, long?>((a, x) => a + x), new BinaryFunction<long?, long?, long?>((a, x) => a - x), new BinaryFunction<long?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), IdentitySelector<long?>.Instance); });
		}
        
        /// <summary>
        /// Selector form of the long average; the key kind is AverageLongBy and the key also holds
        /// the selector expression.
        /// </summary>
        public static AggregationView<TSource, double> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, long>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.AverageLongBy, new LambdaExpression[] { selector }), delegate { return new AverageView<TSource, long, double>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => a + x), new BinaryFunction<long, long, long>((a, x) => a - x), new BinaryFunction<long, int, double>((a, x) => a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable long selector form, with the same null-on-0 finishing function as the identity
        /// version.
        /// </summary>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, long?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.AverageNullableLongBy, new LambdaExpression[] { selector }), delegate { return new NullableAverageView<TSource, long, double>(source.GetArgument(), new BinaryFunction<long?, long?, long?>((a, x) => a + x), new BinaryFunction<long?, long?, long?>((a, x) => a - x), new BinaryFunction<long?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Decimal keeps the whole computation in decimal, so the result type is decimal, not
        /// double. Dividing a decimal by the int 0 throws DivideByZeroException instead of
        /// producing NaN, unlike the double versions.
        /// </summary>
        public static AggregationView<decimal, decimal> LiveAverage(this View<decimal> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal, decimal>(source, ExpressionNodeKind.AverageDecimal, delegate { return new AverageView<decimal, decimal, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => a + x), new BinaryFunction<decimal, decimal, decimal>((a, x) => a - x), new BinaryFunction<decimal, int, decimal>((a, x) => a / x), IdentitySelector<decimal>.Instance); });
		}
        
        /// <summary>
        /// The x == 0 test returns null before the division, so the nullable decimal average never
        /// reaches the decimal divide-by-zero case; a total of 9 with 3 gives 3.
        /// </summary>
        public static AggregationView<decimal?, decimal?> LiveAverage(this View<decimal?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal?, decimal?>(source, ExpressionNodeKind.AverageNullableDecimal, delegate { return new NullableAverageView<decimal?, decimal, decimal>(source.GetArgument(), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a + x), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a - x), new BinaryFunction<decimal?, int, decimal?>((a, x) => x == 0 ? null : a / (decimal)x), IdentitySelector<decimal?>.Instance); });
		}
        
        /// <summary>
        /// Decimal selector form; as in the identity decimal version, its finishing function has no
        /// zero test.
        /// </summary>
        public static AggregationView<TSource, decimal> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal>(source, new ViewKey(ExpressionNodeKind.AverageDecimalBy, new LambdaExpression[] { selector }), delegate { return new AverageView<TSource, decimal, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => a + x), new BinaryFunction<decimal, decimal, decimal>((a, x) => a - x), new BinaryFunction<decimal, int, decimal>((a, x) => a / x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable decimal selector form, guarded against 0 the same way as the identity version.
        /// </summary>
        public static AggregationView<TSource, decimal?> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal?>(source, new ViewKey(ExpressionNodeKind.AverageNullableDecimalBy, new LambdaExpression[] { selector }), delegate { return new NullableAverageView<TSource, decimal, decimal>(source.GetArgument(), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a + x), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a - x), new BinaryFunction<decimal?, int, decimal?>((a, x) => x == 0 ? null : a / (decimal)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// A double total divided by the int argument in double arithmetic: 1.0 with 3 gives about
        /// 0.333, and an argument of 0 yields an infinity or NaN instead of an exception.
        /// </summary>
        public static AggregationView<double, double> LiveAverage(this View<double> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double, double>(source, ExpressionNodeKind.AverageDouble, delegate { return new AverageView<double, double, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => a + x), new BinaryFunction<double, double, double>((a, x) => a - x), new BinaryFunction<double, int, double>((a, x) => a / x), IdentitySelector<double>.Instance); });
		}
        
        /// <summary>
        /// Nullable double: the finishing function maps 0 to null and otherwise divides the total,
        /// which stays null if an operand was null.
        /// </summary>
        public static AggregationView<double?, double?> LiveAverage(this View<double?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double?, double?>(source, ExpressionNodeKind.AverageNullableDouble, delegate { return new NullableAverageView<double?, double, double>(source.GetArgument(), new BinaryFunction<double?, double?, double?>((a, x) => a + x), new BinaryFunction<double?, double?, double?>((a, x) => a - x), new BinaryFunction<double?, int, double?>((a, x) => x == 0 ? null : a / (double)x), IdentitySelector<double?>.Instance); });
		}
        
        /// <summary>
        /// Double selector form, keyed by AverageDoubleBy and the selector expression.
        /// </summary>
        public static AggregationView<TSource, double> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, double>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.AverageDoubleBy, new LambdaExpression[] { selector }), delegate { return new AverageView<TSource, double, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => a + x), new BinaryFunction<double, double, double>((a, x) => a - x), new BinaryFunction<double, int, double>((a, x) => a / x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable double selector form with the same 0 and null handling as the identity version.
        /// </summary>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, double?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.AverageNullableDoubleBy, new LambdaExpression[] { selector }), delegate { return new NullableAverageView<TSource, double, double>(source.GetArgument(), new BinaryFunction<double?, double?, double?>((a, x) => a + x), new BinaryFunction<double?, double?, double?>((a, x) => a - x), new BinaryFunction<double?, int, double?>((a, x) => x == 0 ? null : a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// The float items are summed as float but divided in double, so the average has type
        /// double while the total itself carries only float precision.
        /// </summary>
        public static AggregationView<float, double> LiveAverage(this View<float> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float, double>(source, ExpressionNodeKind.AverageFloat, delegate { return new AverageView<float, float, double>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => a + x), new BinaryFunction<float, float, float>((a, x) => a - x), new BinaryFunction<float, int, double>((a, x) => a / (double)x), IdentitySelector<float>.Instance); });
		}
        
        /// <summary>
        /// (double?)a converts the float? total, keeping null as null, before the division; 0 still
        /// maps to null first.
        /// </summary>
        public static AggregationView<float?, double?> LiveAverage(this View<float?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float?, double?>(source, ExpressionNodeKind.AverageNullableFloat, delegate { return new NullableAverageView<float?, float, double>(source.GetArgument(), new BinaryFunction<float?, float?, float?>((a, x) => a + x), new BinaryFunction<float?, float?, float?>((a, x) => a - x), new BinaryFunction<float?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), IdentitySelector<float?>.Instance); });
		}
        
        /// <summary>
        /// Float selector form: the float total is divided in double, as in the identity float
        /// version.
        /// </summary>
        public static AggregationView<TSource, double> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, float>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.AverageFloatBy, new LambdaExpression[] { selector }), delegate { return new AverageView<TSource, float, double>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => a + x), new BinaryFunction<float, float, float>((a, x) => a - x), new BinaryFunction<float, int, double>((a, x) => a / (double)x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable float selector form, keyed by AverageNullableFloatBy with the selector.
        /// </summary>
        public static AggregationView<TSource, double?> LiveAverage<TSource>(this View<TSource> source, Expression<Func<TSource, float?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.AverageNullableFloatBy, new LambdaExpression[] { selector }), delegate { return new NullableAverageView<TSource, float, double>(source.GetArgument(), new BinaryFunction<float?, float?, float?>((a, x) => a + x), new BinaryFunction<float?, float?, float?>((a, x) => a - x), new BinaryFunction<float?, int, double?>((a, x) => x == 0 ? null : (double?)a / (double)x), Lambda.ToFunc(selector)); });
		}
        #endregion


        #endregion



        #region LiveCount

        #region Impl
        /// <summary>
        /// LINQ extension function for counting the elements of a live view.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">A live view.</param>
        /// <returns>A live view instance of the query comprehension <code>from x in source comprehension count() x</code></returns>		
		public static AggregationView<T, int> LiveCount<T>(this View<T> source)
        {
            // Counting needs no functions: CountView receives only the source argument, and the
            // key consists of ExpressionNodeKind.CountAll alone.
            return ViewKey.GetOrCreateViewForSource<T, int>(source, ExpressionNodeKind.CountAll, delegate { return new CountView<T>(source.GetArgument()); });
        }
        /// <summary>
        /// LINQ extension function for counting the elements of a live view.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source">A live view.</param>
        /// <param name="predicate">Predicate expression.</param>
        /// <returns>A live view instance of the query comprehension <code>from x in source comprehension count(p(x)) x</code></returns>			
		public static AggregationView<T, int> LiveCount<T>(this View<T> source, Expression<Func<T, bool>> predicate)
        {
            // The predicate goes into the key under CountWhere and, after Lambda.ToFunc, into
            // ConditionalCountView, so the key records which predicate the count uses.
            return ViewKey.GetOrCreateView<T, int>(source, new ViewKey(ExpressionNodeKind.CountWhere, new LambdaExpression[] { predicate }), delegate { return new ConditionalCountView<T>(source.GetArgument(), Lambda.ToFunc(predicate)); });
        }
        #endregion
        #endregion



        #region LiveMin

        #region Impl
        /// <summary>
        /// Minimum over plain ints: LastValueView gets Math.Min as its only function, with no
        /// inverse for removal, unlike the sum views, which receive both + and -.
        /// </summary>
        public static AggregationView<int, int> LiveMin(this View<int> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int, int>(source, ExpressionNodeKind.MinInt, delegate { return new LastValueView<int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// NullableCombineView&lt;int&gt; is typed on the underlying int and given a non-nullable
        /// Math.Min, so by its type the combiner can never receive a null.
        /// </summary>
        public static AggregationView<int?, int?> LiveMin(this View<int?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int?, int?>(source, ExpressionNodeKind.MinNullableInt, delegate { return new NullableCombineView<int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// With a selector, ExtremeView receives the compiled selector and Math.Min; the key kind
        /// is MinIntBy and the key includes the selector expression.
        /// </summary>
        public static AggregationView<TSource, int> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, int>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int>(source, new ViewKey(ExpressionNodeKind.MinIntBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// NullableExtremeView takes a selector returning int? but a combiner over int, the same
        /// split between nullable projection and non-nullable comparison as the identity nullable
        /// overload.
        /// </summary>
        public static AggregationView<TSource, int?> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, int?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int?>(source, new ViewKey(ExpressionNodeKind.MinNullableIntBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Same shape as LiveMin over int with Math.Max; only the combiner and the
        /// ExpressionNodeKind differ, so minimum and maximum over one source get keys of different
        /// kinds.
        /// </summary>
        public static AggregationView<int, int> LiveMax(this View<int> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int, int>(source, ExpressionNodeKind.MaxInt, delegate { return new LastValueView<int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Nullable int maximum, combining underlying int values with Math.Max.
        /// </summary>
        public static AggregationView<int?, int?> LiveMax(this View<int?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int?, int?>(source, ExpressionNodeKind.MaxNullableInt, delegate { return new NullableCombineView<int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// int maximum through a selector, keyed by MaxIntBy and the selector expression.
        /// </summary>
        public static AggregationView<TSource, int> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, int>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int>(source, new ViewKey(ExpressionNodeKind.MaxIntBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable int maximum through a selector, with the combiner typed on int.
        /// </summary>
        public static AggregationView<TSource, int?> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, int?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int?>(source, new ViewKey(ExpressionNodeKind.MaxNullableIntBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Decimal minimum; Math.Min on decimals compares exactly, without the rounding that
        /// affects decimal averages.
        /// </summary>
        public static AggregationView<decimal, decimal> LiveMin(this View<decimal> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal, decimal>(source, ExpressionNodeKind.MinDecimal, delegate { return new LastValueView<decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Nullable decimal minimum over underlying decimal values.
        /// </summary>
        public static AggregationView<decimal?, decimal?> LiveMin(this View<decimal?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal?, decimal?>(source, ExpressionNodeKind.MinNullableDecimal, delegate { return new NullableCombineView<decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Decimal minimum through a selector, keyed by MinDecimalBy.
        /// </summary>
        public static AggregationView<TSource, decimal> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal>(source, new ViewKey(ExpressionNodeKind.MinDecimalBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable decimal minimum through a selector returning decimal?.
        /// </summary>
        public static AggregationView<TSource, decimal?> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal?>(source, new ViewKey(ExpressionNodeKind.MinNullableDecimalBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Decimal maximum; same construction as the decimal minimum with Math.Max.
        /// </summary>
        public static AggregationView<decimal, decimal> LiveMax(this View<decimal> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal, decimal>(source, ExpressionNodeKind.MaxDecimal, delegate { return new LastValueView<decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Nullable decimal maximum, combiner typed on decimal.
        /// </summary>
        public static AggregationView<decimal?, decimal?> LiveMax(this View<decimal?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal?, decimal?>(source, ExpressionNodeKind.MaxNullableDecimal, delegate { return new NullableCombineView<decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Decimal maximum through a selector, keyed by MaxDecimalBy.
        /// </summary>
        public static AggregationView<TSource, decimal> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal>(source, new ViewKey(ExpressionNodeKind.MaxDecimalBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable decimal maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, decimal?> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal?>(source, new ViewKey(ExpressionNodeKind.MaxNullableDecimalBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// long minimum with LastValueView and Math.Min, keyed only by MinLong.
        /// </summary>
        public static AggregationView<long, long> LiveMin(this View<long> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long, long>(source, ExpressionNodeKind.MinLong, delegate { return new LastValueView<long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Nullable long minimum, combining underlying long values.
        /// </summary>
        public static AggregationView<long?, long?> LiveMin(this View<long?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long?, long?>(source, ExpressionNodeKind.MinNullableLong, delegate { return new NullableCombineView<long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// long minimum through a selector, keyed by MinLongBy and the selector.
        /// </summary>
        public static AggregationView<TSource, long> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, long>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long>(source, new ViewKey(ExpressionNodeKind.MinLongBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable long minimum through a selector returning long?.
        /// </summary>
        public static AggregationView<TSource, long?> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, long?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long?>(source, new ViewKey(ExpressionNodeKind.MinNullableLongBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// long maximum with Math.Max, keyed only by MaxLong.
        /// </summary>
        public static AggregationView<long, long> LiveMax(this View<long> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long, long>(source, ExpressionNodeKind.MaxLong, delegate { return new LastValueView<long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Nullable long maximum, combiner typed on long.
        /// </summary>
        public static AggregationView<long?, long?> LiveMax(this View<long?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long?, long?>(source, ExpressionNodeKind.MaxNullableLong, delegate { return new NullableCombineView<long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// long maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, long> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, long>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long>(source, new ViewKey(ExpressionNodeKind.MaxLongBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable long maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, long?> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, long?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long?>(source, new ViewKey(ExpressionNodeKind.MaxNullableLongBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// For doubles, Math.Min returns NaN when either argument is NaN, so a single NaN item
        /// makes a chain of Math.Min calls come out as NaN.
        /// </summary>
        public static AggregationView<double, double> LiveMin(this View<double> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double, double>(source, ExpressionNodeKind.MinDouble, delegate { return new LastValueView<double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Nullable double minimum; the same NaN rule applies to the underlying double values the
        /// combiner sees.
        /// </summary>
        public static AggregationView<double?, double?> LiveMin(this View<double?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double?, double?>(source, ExpressionNodeKind.MinNullableDouble, delegate { return new NullableCombineView<double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Double minimum through a selector, keyed by MinDoubleBy.
        /// </summary>
        public static AggregationView<TSource, double> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, double>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.MinDoubleBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable double minimum through a selector returning double?.
        /// </summary>
        public static AggregationView<TSource, double?> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, double?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.MinNullableDoubleBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Math.Max on doubles also returns NaN if either argument is NaN, just as Math.Min does in
        /// the minimum above.
        /// </summary>
        public static AggregationView<double, double> LiveMax(this View<double> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double, double>(source, ExpressionNodeKind.MaxDouble, delegate { return new LastValueView<double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Nullable double maximum, combiner typed on double.
        /// </summary>
        public static AggregationView<double?, double?> LiveMax(this View<double?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double?, double?>(source, ExpressionNodeKind.MaxNullableDouble, delegate { return new NullableCombineView<double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Double maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, double> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, double>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.MaxDoubleBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable double maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, double?> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, double?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.MaxNullableDoubleBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Float minimum; Math.Min over float has the same NaN rule as the double overload.
        /// </summary>
        public static AggregationView<float, float> LiveMin(this View<float> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float, float>(source, ExpressionNodeKind.MinFloat, delegate { return new LastValueView<float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Nullable float minimum over underlying float values.
        /// </summary>
        public static AggregationView<float?, float?> LiveMin(this View<float?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float?, float?>(source, ExpressionNodeKind.MinNullableFloat, delegate { return new NullableCombineView<float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Min(a, x))); });
		}
        
        /// <summary>
        /// Float minimum through a selector, keyed by MinFloatBy.
        /// </summary>
        public static AggregationView<TSource, float> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, float>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float>(source, new ViewKey(ExpressionNodeKind.MinFloatBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable float minimum through a selector.
        /// </summary>
        public static AggregationView<TSource, float?> LiveMin<TSource>(this View<TSource> source, Expression<Func<TSource, float?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float?>(source, new ViewKey(ExpressionNodeKind.MinNullableFloatBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Min(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Float maximum with Math.Max, keyed only by MaxFloat.
        /// </summary>
        public static AggregationView<float, float> LiveMax(this View<float> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float, float>(source, ExpressionNodeKind.MaxFloat, delegate { return new LastValueView<float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Nullable float maximum, combiner typed on float.
        /// </summary>
        public static AggregationView<float?, float?> LiveMax(this View<float?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float?, float?>(source, ExpressionNodeKind.MaxNullableFloat, delegate { return new NullableCombineView<float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Max(a, x))); });
		}
        
        /// <summary>
        /// Float maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, float> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, float>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float>(source, new ViewKey(ExpressionNodeKind.MaxFloatBy, new LambdaExpression[] { selector }), delegate { return new ExtremeView<TSource, float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable float maximum through a selector.
        /// </summary>
        public static AggregationView<TSource, float?> LiveMax<TSource>(this View<TSource> source, Expression<Func<TSource, float?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float?>(source, new ViewKey(ExpressionNodeKind.MaxNullableFloatBy, new LambdaExpression[] { selector }), delegate { return new NullableExtremeView<TSource, float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => Math.Max(a, x)), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Generic form for any TResult: MinMaxView is given the compiled selector and true, where
        /// the LiveMax counterparts pass false, so that flag is what tells minimum from maximum.
        /// </summary>
        public static AggregationView<TSource, TResult> LiveMin<TSource, TResult>(this View<TSource> source, Expression<Func<TSource, TResult>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, TResult>(source, new ViewKey(ExpressionNodeKind.MinGenericBy, new LambdaExpression[] { selector }), delegate { return new MinMaxView<TSource, TResult>(source.GetArgument(), Lambda.ToFunc(selector), true); });
		}
        
        /// <summary>
        /// Identity version of the generic minimum, keyed only by MinGeneric; for a View&lt;int&gt;
        /// or another listed numeric type, overload resolution prefers the non-generic typed
        /// overloads above.
        /// </summary>
        public static AggregationView<TSource, TSource> LiveMin<TSource>(this View<TSource> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<TSource, TSource>(source, ExpressionNodeKind.MinGeneric, delegate { return new MinMaxView<TSource, TSource>(source.GetArgument(), IdentitySelector<TSource>.Instance, true); });
		}
        
        /// <summary>
        /// Generic maximum through a selector, passing false to MinMaxView and keyed by
        /// MaxGenericBy.
        /// </summary>
        public static AggregationView<TSource, TResult> LiveMax<TSource, TResult>(this View<TSource> source, Expression<Func<TSource, TResult>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, TResult>(source, new ViewKey(ExpressionNodeKind.MaxGenericBy, new LambdaExpression[] { selector }), delegate { return new MinMaxView<TSource, TResult>(source.GetArgument(), Lambda.ToFunc(selector), false); });
		}
        
        /// <summary>
        /// Identity generic maximum with IdentitySelector and false, keyed only by MaxGeneric.
        /// </summary>
        public static AggregationView<TSource, TSource> LiveMax<TSource>(this View<TSource> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<TSource, TSource>(source, ExpressionNodeKind.MaxGeneric, delegate { return new MinMaxView<TSource, TSource>(source.GetArgument(), IdentitySelector<TSource>.Instance, false); });
		}
        #endregion


        #endregion




        #region LiveSum

        #region Impl
        
        /// <summary>
        /// The int sum receives + to add an element and - to take one out; DefaultSeedView is given
        /// no explicit seed argument, and the key is just SumInt.
        /// </summary>
        public static AggregationView<int, int> LiveSum(this View<int> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int, int>(source, ExpressionNodeKind.SumInt, delegate { return new DefaultSeedView<int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => a + x), new BinaryFunction<int, int, int>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// The lifted nullable + and - return null if either operand is null, so 3 + null gives
        /// null.
        /// </summary>
        public static AggregationView<int?, int?> LiveSum(this View<int?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<int?, int?>(source, ExpressionNodeKind.SumNullableInt, delegate { return new NullableDefaultSeedView<int>(source.GetArgument(), new BinaryFunction<int?, int?, int?>((a, x) => a + x), new BinaryFunction<int?, int?, int?>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// ReduceView pairs the same + and - with the compiled selector, keyed as SumIntBy with the
        /// selector expression.
        /// </summary>
        public static AggregationView<TSource, int> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, int>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int>(source, new ViewKey(ExpressionNodeKind.SumIntBy, new LambdaExpression[] { selector }), delegate { return new ReduceView<TSource, int>(source.GetArgument(), new BinaryFunction<int, int, int>((a, x) => a + x), new BinaryFunction<int, int, int>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable int sum through a selector, with lifted + and - over int?.
        /// </summary>
        public static AggregationView<TSource, int?> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, int?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, int?>(source, new ViewKey(ExpressionNodeKind.SumNullableIntBy, new LambdaExpression[] { selector }), delegate { return new NullableReduceView<TSource, int>(source.GetArgument(), new BinaryFunction<int?, int?, int?>((a, x) => a + x), new BinaryFunction<int?, int?, int?>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Decimal sum with decimal + and -; adding and then subtracting the same decimal gives
        /// back the earlier total, barring overflow.
        /// </summary>
        public static AggregationView<decimal, decimal> LiveSum(this View<decimal> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal, decimal>(source, ExpressionNodeKind.SumDecimal, delegate { return new DefaultSeedView<decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => a + x), new BinaryFunction<decimal, decimal, decimal>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Nullable decimal sum with lifted operators.
        /// </summary>
        public static AggregationView<decimal?, decimal?> LiveSum(this View<decimal?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<decimal?, decimal?>(source, ExpressionNodeKind.SumNullableDecimal, delegate { return new NullableDefaultSeedView<decimal>(source.GetArgument(), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a + x), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Decimal sum through a selector, keyed by SumDecimalBy.
        /// </summary>
        public static AggregationView<TSource, decimal> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, decimal>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal>(source, new ViewKey(ExpressionNodeKind.SumDecimalBy, new LambdaExpression[] { selector }), delegate { return new ReduceView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal, decimal, decimal>((a, x) => a + x), new BinaryFunction<decimal, decimal, decimal>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable decimal sum through a selector returning decimal?.
        /// </summary>
        public static AggregationView<TSource, decimal?> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, decimal?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, decimal?>(source, new ViewKey(ExpressionNodeKind.SumNullableDecimalBy, new LambdaExpression[] { selector }), delegate { return new NullableReduceView<TSource, decimal>(source.GetArgument(), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a + x), new BinaryFunction<decimal?, decimal?, decimal?>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// long sum with long + and -, keyed only by SumLong.
        /// </summary>
        public static AggregationView<long, long> LiveSum(this View<long> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long, long>(source, ExpressionNodeKind.SumLong, delegate { return new DefaultSeedView<long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => a + x), new BinaryFunction<long, long, long>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Nullable long sum with lifted operators.
        /// </summary>
        public static AggregationView<long?, long?> LiveSum(this View<long?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<long?, long?>(source, ExpressionNodeKind.SumNullableLong, delegate { return new NullableDefaultSeedView<long>(source.GetArgument(), new BinaryFunction<long?, long?, long?>((a, x) => a + x), new BinaryFunction<long?, long?, long?>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// long sum through a selector.
        /// </summary>
        public static AggregationView<TSource, long> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, long>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long>(source, new ViewKey(ExpressionNodeKind.SumLongBy, new LambdaExpression[] { selector }), delegate { return new ReduceView<TSource, long>(source.GetArgument(), new BinaryFunction<long, long, long>((a, x) => a + x), new BinaryFunction<long, long, long>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable long sum through a selector.
        /// </summary>
        public static AggregationView<TSource, long?> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, long?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, long?>(source, new ViewKey(ExpressionNodeKind.SumNullableLongBy, new LambdaExpression[] { selector }), delegate { return new NullableReduceView<TSource, long>(source.GetArgument(), new BinaryFunction<long?, long?, long?>((a, x) => a + x), new BinaryFunction<long?, long?, long?>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// For double, the subtract function undoes the add only in exact arithmetic: 0 + 1e17 + 1
        /// is 1e17 in double, and subtracting 1e17 then gives 0 even though the value 1 was added.
        /// </summary>
        public static AggregationView<double, double> LiveSum(this View<double> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double, double>(source, ExpressionNodeKind.SumDouble, delegate { return new DefaultSeedView<double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => a + x), new BinaryFunction<double, double, double>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Nullable double sum; the lifted operators give the same rounding as the double sum
        /// above.
        /// </summary>
        public static AggregationView<double?, double?> LiveSum(this View<double?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<double?, double?>(source, ExpressionNodeKind.SumNullableDouble, delegate { return new NullableDefaultSeedView<double>(source.GetArgument(), new BinaryFunction<double?, double?, double?>((a, x) => a + x), new BinaryFunction<double?, double?, double?>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Double sum through a selector, keyed by SumDoubleBy.
        /// </summary>
        public static AggregationView<TSource, double> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, double>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double>(source, new ViewKey(ExpressionNodeKind.SumDoubleBy, new LambdaExpression[] { selector }), delegate { return new ReduceView<TSource, double>(source.GetArgument(), new BinaryFunction<double, double, double>((a, x) => a + x), new BinaryFunction<double, double, double>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable double sum through a selector.
        /// </summary>
        public static AggregationView<TSource, double?> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, double?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, double?>(source, new ViewKey(ExpressionNodeKind.SumNullableDoubleBy, new LambdaExpression[] { selector }), delegate { return new NullableReduceView<TSource, double>(source.GetArgument(), new BinaryFunction<double?, double?, double?>((a, x) => a + x), new BinaryFunction<double?, double?, double?>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Float rounds sooner than double: 0 + 1e8f + 1f is 1e8f, and subtracting 1e8f gives 0
        /// rather than 1.
        /// </summary>
        public static AggregationView<float, float> LiveSum(this View<float> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float, float>(source, ExpressionNodeKind.SumFloat, delegate { return new DefaultSeedView<float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => a + x), new BinaryFunction<float, float, float>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Nullable float sum with lifted + and - over float?.
        /// </summary>
        public static AggregationView<float?, float?> LiveSum(this View<float?> source)
        {
			return
            ViewKey.GetOrCreateViewForSource<float?, float?>(source, ExpressionNodeKind.SumNullableFloat, delegate { return new NullableDefaultSeedView<float>(source.GetArgument(), new BinaryFunction<float?, float?, float?>((a, x) => a + x), new BinaryFunction<float?, float?, float?>((a, x) => a - x)); });
		}
        
        /// <summary>
        /// Float sum through a selector, keyed by SumFloatBy.
        /// </summary>
        public static AggregationView<TSource, float> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, float>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float>(source, new ViewKey(ExpressionNodeKind.SumFloatBy, new LambdaExpression[] { selector }), delegate { return new ReduceView<TSource, float>(source.GetArgument(), new BinaryFunction<float, float, float>((a, x) => a + x), new BinaryFunction<float, float, float>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        
        /// <summary>
        /// Nullable float sum through a selector returning float?.
        /// </summary>
        public static AggregationView<TSource, float?> LiveSum<TSource>(this View<TSource> source, Expression<Func<TSource, float?>> selector)
        {
			return
            ViewKey.GetOrCreateView<TSource, float?>(source, new ViewKey(ExpressionNodeKind.SumNullableFloatBy, new LambdaExpression[] { selector }), delegate { return new NullableReduceView<TSource, float>(source.GetArgument(), new BinaryFunction<float?, float?, float?>((a, x) => a + x), new BinaryFunction<float?, float?, float?>((a, x) => a - x), Lambda.ToFunc(selector)); });
		}
        #endregion
        #endregion
        

        /// <summary>
        /// Finds the implementation behind an observable source, checking the View&lt;T&gt; case
        /// first so that a view yields its RootOp and never itself.
        /// </summary>
        internal static ViewImpl<T> ToViewImpl<T>(this IObservableSource<T> source)
        {
            View<T> view = source as View<T>;
            if (view != null)
                return view.RootOp;
            // An object that already is a ViewImpl<T> is returned as the same instance, with no
            // new implementation built.
            ViewImpl<T> impl = source as ViewImpl<T>;
            if (impl != null)
                return impl;
            // Any other source is wrapped in a new BaseDataSetView with false, the same
            // construction the unordered AsLive path uses.
            return new BaseDataSetView<T>(source, false);
        }

        /// <summary>
        /// Builds a FunctionView over the function and provider with false, reads IsEnabled once
        /// and returns it; this method keeps no reference to the view, so each call constructs a
        /// new one.
        /// </summary>
        internal static bool EvaluateWith<TSource, TResult>(this Function<TSource, TResult> function, IPropertyProvider provider)
        {
            return new FunctionView<TSource, TResult>(function, provider, false).IsEnabled;
        }
    }
}

#pragma warning restore 1591
