/*
 * Sorting, searching and joining helpers over lists and sorted arrays. QuickSort orders an IList
 * in place. The BinarySearch family finds items in a sorted range and reports a miss as the
 * bitwise complement of the insertion point. BinarySearchForInsert and FixPositionOfOrderedList
 * turn that into positions that keep a list ordered. The merge joins first sort both inputs into
 * arrays, then walk them in step by key. The RB grouping methods bucket items into TreeDictionary
 * nodes keyed by the supplied comparer and enumerate those nodes in key order. Every search
 * assumes its range is already sorted by the comparer it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.LiveLinq.Comparers;

namespace C1.LiveLinq
{
    internal static class Algorithms
    {
        public static void QuickSort<T>(this IList<T> list)
        {
            // Uses the default ordering for T, so T must be comparable through
            // Comparer<T>.Default.
            QuickSort<T>(list, Comparer<T>.Default);
        }

        public static void QuickSort<T>(this IList<T> list, IComparer<T> comparer)
        {
            Argument.NotNull(list, "list");
            Argument.NotNull(comparer, "comparer");
            // Empty and single-item lists are already sorted. Returning here also means the
            // recursive overload always starts with left < right.
            if (list.Count < 2)
            {
                return;
            }
            QuickSort<T>(list, comparer, 0, list.Count - 1);
        }

        /// <summary>
        /// Hoare-style partition of [left, right], both ends inclusive, around the middle element,
        /// then recursion on the two sides. The sort is in place and not stable, so items that
        /// compare equal may change their relative order.
        /// </summary>
        internal static void QuickSort<T>(this IList<T> list, IComparer<T> comparer, int left, int right)
        {
            if (left == right)
            {
                return;
            }
            int i = left;
            int j = right;
            // The middle index is computed as i + (j - i) / 2 rather than (i + j) / 2 so the sum
            // cannot overflow. The pivot value is held in a local, so later swaps in the list do
            // not change it.
            T pivot = list[i + ((j - i) >> 1)];
            while (i < j)
            {
                // The scans have no bounds checks. Each one stops at an element that is not on its
                // side of the pivot, and the pivot value and earlier swaps place such an element
                // inside the range.
                while (comparer.Compare(list[i], pivot) < 0)
                {
                    i++;
                }
                while (comparer.Compare(list[j], pivot) > 0)
                {
                    j--;
                }
                // Swapping when i == j as well, then stepping both indices, makes i pass j, so the
                // loop ends and the two sub-ranges below do not overlap.
                if (i <= j)
                {
                    T temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                    i++;
                    j--;
                }
            }
            // After partitioning, [left, j] holds items not greater than the pivot and [i, right]
            // holds items not less. A side with a single item fails its guard and is not recursed
            // into.
            if (left < j)
            {
                QuickSort<T>(list, comparer, left, j);
            }
            if (i < right)
            {
                QuickSort<T>(list, comparer, i, right);
            }
        }

        /// <summary>
        /// Copies the sequence into a NodeBuffer and sorts it there. Callers bound their loops by
        /// count, not by the array's length.
        /// </summary>
        private static void ToSortedArray<T>(this IEnumerable<T> sequence, IComparer<T> comparer, out T[] array, out int count)
        {
            var buffer = new NodeBuffer<T>(sequence);
            buffer.Sort(comparer);
            array = buffer.Items;
            count = buffer.Count;
        }

        /// <summary>
        /// Turns a miss into its insertion point. A hit returns the index of a matching element, so
        /// an equal item would be inserted before that match.
        /// </summary>
        internal static int BinarySearchForInsert<T>(this T[] array, int startAt, int count, IComparer<T> comparer, T item)
        {
            int index = BinarySearch<T>(array, startAt, count, comparer, item);
            if (index < 0)
            {
                index = ~index;
            }
            return index;
        }

        /// <summary>
        /// Searches array[startAt .. startAt + count - 1], which must be sorted by comparer.
        /// Example: array {1, 3, 5}, startAt 0, count 3, item 4. 4 is not beyond 5. Middle 1 gives
        /// 4 &gt; 3, so low becomes 2. Middle 2 gives 4 &lt; 5, so high becomes 1. The loop ends
        /// and returns ~2, which is -3.
        /// </summary>
        internal static int BinarySearch<T>(this T[] array, int startAt, int count, IComparer<T> comparer, T item)
        {
            // An empty range puts the insertion point at startAt.
            if (count < 1)
            {
                return ~startAt;
            }
            int low = startAt;
            int high = startAt + count - 1;
            // Checking the last element first answers items that sort after the whole range, such
            // as appends, with one comparison.
            int comparison = comparer.Compare(item, array[high]);
            if (comparison > 0)
            {
                return ~(high + 1);
            }
            do
            {
                int middle = low + ((high - low) >> 1);
                comparison = comparer.Compare(item, array[middle]);
                // With duplicate keys, any one of the equal elements may be the one returned.
                if (comparison == 0)
                {
                    return middle;
                }
                if (comparison > 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            } while (low <= high);
            return ~low;
        }

        internal static int BinarySearchForInsert<T>(this IList<T> list, T item)
        {
            return BinarySearchForInsert<T>(list, Comparer<T>.Default, item);
        }

        internal static int BinarySearchForInsert<T>(this IList<T> list, IComparer<T> comparer, T item)
        {
            return BinarySearchForInsert<T>(list, 0, list.Count, comparer, item);
        }

        /// <summary>
        /// Same insertion-point rule as the array overload, for any IList.
        /// </summary>
        internal static int BinarySearchForInsert<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
        {
            int index = BinarySearch<T>(list, startAt, count, comparer, item);
            if (index < 0)
            {
                index = ~index;
            }
            return index;
        }

        /// <summary>
        /// The list must be sorted ascending by keySelector under the default TKey ordering. The
        /// lambda compares key against each element's key, so a positive result moves the search to
        /// the right half.
        /// </summary>
        internal static int BinarySearch<T, TKey>(this IList<T> list, TKey key, Func<T, TKey> keySelector)
        {
            Comparer<TKey> comparer = Comparer<TKey>.Default;
            return BinarySearch<T>(list, 0, list.Count, x => comparer.Compare(key, keySelector(x)));
        }

        internal static int BinarySearch<T>(this IList<T> list, IComparer<T> comparer, T item)
        {
            return BinarySearch<T>(list, 0, list.Count, comparer, item);
        }

        internal static int BinarySearch<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
        {
            // Adapts comparer to the delegate form with item as the first argument, matching the
            // sign rule of the Func overload.
            return BinarySearch<T>(list, startAt, count, x => comparer.Compare(item, x));
        }

        /// <summary>
        /// compare receives an element and returns positive when the target sorts after it, zero on
        /// a match and negative when it sorts before. Results follow the same complement rule as
        /// the array version.
        /// </summary>
        internal static int BinarySearch<T>(this IList<T> list, int startAt, int count, Func<T, int> compare)
        {
            if (count < 1)
            {
                return ~startAt;
            }
            int low = startAt;
            int high = startAt + count - 1;
            int comparison = compare(list[high]);
            if (comparison > 0)
            {
                return ~(high + 1);
            }
            do
            {
                int middle = low + ((high - low) >> 1);
                comparison = compare(list[middle]);
                if (comparison == 0)
                {
                    return middle;
                }
                if (comparison > 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle - 1;
                }
            } while (low <= high);
            return ~low;
        }

        internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, IComparer<T> comparer, T item)
        {
            return BinarySearchWithNonUniqueKeys<T>(list, 0, list.Count, comparer, item);
        }

        internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item)
        {
            return BinarySearchWithNonUniqueKeys<T>(list, startAt, count, comparer, item, EqualityComparer<T>.Default);
        }

        /// <summary>
        /// Finds an element that both compares equal to item and is equal by equalityComparer, for
        /// lists where several elements share a sort key. It locates one element of the run of
        /// equal keys, scans forward to the run's end, then scans backward from just before that
        /// element. A miss returns -1, not a complement, including when the key is present but no
        /// element in its run is equal.
        /// </summary>
        internal static int BinarySearchWithNonUniqueKeys<T>(this IList<T> list, int startAt, int count, IComparer<T> comparer, T item, IEqualityComparer<T> equalityComparer)
        {
            int found = BinarySearch<T>(list, startAt, count, comparer, item);
            if (found < 0)
            {
                return -1;
            }
            int end = startAt + count;
            int index = found;
            // The do loop tests found itself first, since BinarySearch already showed that it
            // compares equal.
            do
            {
                if (equalityComparer.Equals(list[index], item))
                {
                    return index;
                }
                index++;
            } while (index < end && comparer.Compare(list[index], item) == 0);
            index = found - 1;
            while (index >= startAt && comparer.Compare(list[index], item) == 0)
            {
                if (equalityComparer.Equals(list[index], item))
                {
                    return index;
                }
                index--;
            }
            return -1;
        }

        /// <summary>
        /// Restores order after the item at ordinal may have changed its sort key, assuming every
        /// other item is still in order, and returns the item's current index. If it still sits
        /// between its neighbours (ties allowed), nothing moves. Example: keys {1, 4, 6, 8} with
        /// the 4 changed to 7. 7 exceeds the next key 6, so it is removed, the search over {1, 6,
        /// 8} yields 2, and the list becomes {1, 6, 7, 8}.
        /// </summary>
        internal static int FixPositionOfOrderedList<T>(this IList<T> list, int ordinal, IComparer<T> comparer)
        {
            T item = list[ordinal];
            if (ordinal == 0 || comparer.Compare(item, list[ordinal - 1]) >= 0)
            {
                if (ordinal == list.Count - 1 || comparer.Compare(item, list[ordinal + 1]) <= 0)
                {
                    return ordinal;
                }
            }
            // Removing the item first keeps its stale position out of the search, so the search
            // runs over a fully sorted list.
            list.RemoveAt(ordinal);
            ordinal = BinarySearchForInsert<T>(list, comparer, item);
            list.Insert(ordinal, item);
            return ordinal;
        }

        /// <summary>
        /// Inner join of two sequences on equal keys, with results in ascending or descending key
        /// order as requested. The key comparer is projected onto each item type so that both
        /// inputs can be sorted by key before merging. Execution is deferred: the inputs are read
        /// and sorted when enumeration starts.
        /// </summary>
        public static IEnumerable<TResult> MergeJoin<T1, T2, TKey, TResult>(this IEnumerable<T1> source1, IEnumerable<T2> source2, Func<T1, TKey> keySelector1, Func<T2, TKey> keySelector2, IComparer<TKey> keyComparer, bool ascending, Func<T1, T2, TResult> resultSelector)
        {
            IComparer<T1> itemComparer1 = ComparerExtensions.Project<T1, TKey>(keyComparer, keySelector1);
            IComparer<T2> itemComparer2 = ComparerExtensions.Project<T2, TKey>(keyComparer, keySelector2);
            if (!ascending)
            {
                return SequenceMergeJoinDescending(source1, keySelector1, itemComparer1, source2, keySelector2, itemComparer2, keyComparer, resultSelector);
            }
            return SequenceMergeJoinAscending(source1, keySelector1, itemComparer1, source2, keySelector2, itemComparer2, keyComparer, resultSelector);
        }

        /// <summary>
        /// The cursor on the side with the smaller key advances until the keys match; running out
        /// on either side ends the join. On a match, items1[i] is paired with each items2 element
        /// from j onward that has the same key. j itself does not move, so a following items1
        /// element with the same key pairs with that run again. Example: keys {1, 2, 2} and {2, 2,
        /// 3} give four pairs, each left 2 with each right 2.
        /// </summary>
        private static IEnumerable<TResult> SequenceMergeJoinAscending<T1, T2, TKey, TResult>(IEnumerable<T1> source1, Func<T1, TKey> keySelector1, IComparer<T1> itemComparer1, IEnumerable<T2> source2, Func<T2, TKey> keySelector2, IComparer<T2> itemComparer2, IComparer<TKey> keyComparer, Func<T1, T2, TResult> resultSelector)
        {
            T1[] items1;
            int itemCount1;
            ToSortedArray(source1, itemComparer1, out items1, out itemCount1);
            T2[] items2;
            int itemCount2;
            ToSortedArray(source2, itemComparer2, out items2, out itemCount2);
            // No pair is possible if either side is empty. Returning here also keeps items1[0] and
            // items2[0] in bounds below.
            if (itemCount1 == 0 || itemCount2 == 0)
            {
                yield break;
            }
            int i = 0;
            int j = 0;
            do
            {
                TKey outKey = keySelector1(items1[i]);
                TKey inKey = keySelector2(items2[j]);
                int comparison = keyComparer.Compare(outKey, inKey);
                while (comparison != 0)
                {
                    if (comparison < 0)
                    {
                        if (++i >= itemCount1)
                        {
                            yield break;
                        }
                        outKey = keySelector1(items1[i]);
                    }
                    else
                    {
                        if (++j >= itemCount2)
                        {
                            yield break;
                        }
                        inKey = keySelector2(items2[j]);
                    }
                    comparison = keyComparer.Compare(outKey, inKey);
                }
                int jj = j;
                do
                {
                    yield return resultSelector(items1[i], items2[jj]);
                    if (++jj >= itemCount2)
                    {
                        break;
                    }
                    inKey = keySelector2(items2[jj]);
                } while (keyComparer.Compare(outKey, inKey) == 0);
            } while (++i < itemCount1);
        }

        /// <summary>
        /// Mirror of the ascending join that walks both arrays down from their last elements,
        /// moving the cursor with the larger key. Results come out in descending key order, and
        /// within one key the right-hand items come in reverse sorted order.
        /// </summary>
        private static IEnumerable<TResult> SequenceMergeJoinDescending<T1, T2, TKey, TResult>(IEnumerable<T1> source1, Func<T1, TKey> keySelector1, IComparer<T1> itemComparer1, IEnumerable<T2> source2, Func<T2, TKey> keySelector2, IComparer<T2> itemComparer2, IComparer<TKey> keyComparer, Func<T1, T2, TResult> resultSelector)
        {
            T1[] items1;
            int itemCount1;
            ToSortedArray(source1, itemComparer1, out items1, out itemCount1);
            T2[] items2;
            int itemCount2;
            ToSortedArray(source2, itemComparer2, out items2, out itemCount2);
            if (itemCount1 == 0 || itemCount2 == 0)
            {
                yield break;
            }
            int i = itemCount1 - 1;
            int j = itemCount2 - 1;
            do
            {
                TKey outKey = keySelector1(items1[i]);
                TKey inKey = keySelector2(items2[j]);
                int comparison = keyComparer.Compare(outKey, inKey);
                while (comparison != 0)
                {
                    if (comparison > 0)
                    {
                        if (--i < 0)
                        {
                            yield break;
                        }
                        outKey = keySelector1(items1[i]);
                    }
                    else
                    {
                        if (--j < 0)
                        {
                            yield break;
                        }
                        inKey = keySelector2(items2[j]);
                    }
                    comparison = keyComparer.Compare(outKey, inKey);
                }
                int jj = j;
                do
                {
                    yield return resultSelector(items1[i], items2[jj]);
                    if (--jj < 0)
                    {
                        break;
                    }
                    inKey = keySelector2(items2[jj]);
                } while (keyComparer.Compare(outKey, inKey) == 0);
            } while (--i >= 0);
        }

        /// <summary>
        /// Arguments are checked here, outside the iterator, so a null argument throws at call time
        /// rather than on first enumeration.
        /// </summary>
        public static IEnumerable<TResult> RBGroupBy<TKey, TElement, TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Order order, IComparer<TKey> keyComparer, Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
        {
            Argument.NotNull(source, "source");
            Argument.NotNull(keySelector, "keySelector");
            Argument.NotNull(elementSelector, "elementSelector");
            return RBGroupByIterator(source, keySelector, elementSelector, order, keyComparer, resultSelector);
        }

        /// <summary>
        /// FindOrAdd returns the node for the key, whose list is null the first time that key is
        /// seen. Elements keep their source order within a group. The whole source is consumed
        /// before the first result, and groups are then yielded in key order as order directs.
        /// </summary>
        private static IEnumerable<TResult> RBGroupByIterator<TKey, TElement, TSource, TResult>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector, Func<TSource, TElement> elementSelector, Order order, IComparer<TKey> keyComparer, Func<TKey, IEnumerable<TElement>, TResult> resultSelector)
        {
            var tree = new TreeDictionary<TKey, List<TElement>>(keyComparer);
            foreach (TSource item in source)
            {
                var node = tree.FindOrAdd(keySelector(item)) as EntryNode<TKey, List<TElement>>;
                if (node.Value == null)
                {
                    node.Value = new List<TElement>();
                }
                node.Value.Add(elementSelector(item));
            }
            foreach (EntryNode<TKey, List<TElement>> node in tree.EnumerateOrdered(order))
            {
                yield return resultSelector(node.Key, node.Value);
            }
        }

        /// <summary>
        /// Both inputs are grouped into trees by key. For each pair OuterJoin yields, First holds a
        /// tree1 node, and Second holds a tree2 node or is null, in which case an empty sequence is
        /// passed. Each source1 item in the node yields one result, and all items of one key share
        /// the same group list instance.
        /// </summary>
        public static IEnumerable<TResult> RBGroupMergeJoin<T1, T2, TKey, TResult>(this IEnumerable<T1> source1, IEnumerable<T2> source2, Func<T1, TKey> keySelector1, Func<T2, TKey> keySelector2, IComparer<TKey> keyComparer, bool ascending, Func<T1, IEnumerable<T2>, TResult> resultSelector)
        {
            TreeDictionary<TKey, List<T1>> tree1 = ToListTree(keyComparer, source1, keySelector1);
            TreeDictionary<TKey, List<T2>> tree2 = ToListTree(keyComparer, source2, keySelector2);
            // One empty sequence is reused for every unmatched group.
            IEnumerable<T2> empty = Enumerable.Empty<T2>();
            foreach (RedBlackTree2<TKey>.NodePair pair in tree1.OuterJoin(tree2, ascending))
            {
                var node1 = pair.First as EntryNode<TKey, List<T1>>;
                IEnumerable<T2> itemSource2;
                if (pair.Second == null)
                {
                    itemSource2 = empty;
                }
                else
                {
                    var node2 = pair.Second as EntryNode<TKey, List<T2>>;
                    itemSource2 = node2.Value;
                }
                for (int i = 0; i < node1.Value.Count; i++)
                {
                    yield return resultSelector(node1.Value[i], itemSource2);
                }
            }
        }

        /// <summary>
        /// Same bucketing as RBGroupByIterator, but each key's list keeps the whole items in source
        /// order.
        /// </summary>
        private static TreeDictionary<TKey, List<T1>> ToListTree<TKey, T1>(IComparer<TKey> keyComparer, IEnumerable<T1> source, Func<T1, TKey> keySelector)
        {
            var tree = new TreeDictionary<TKey, List<T1>>(keyComparer);
            foreach (T1 item in source)
            {
                var node = tree.FindOrAdd(keySelector(item)) as EntryNode<TKey, List<T1>>;
                if (node.Value == null)
                {
                    node.Value = new List<T1>();
                }
                node.Value.Add(item);
            }
            return tree;
        }
    }
}
