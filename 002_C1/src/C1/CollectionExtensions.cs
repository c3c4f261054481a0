/*
 * Provides extension helpers for arrays, lists, dictionaries and attribute collections, and
 * utilities that keep collections in step with an INotifyCollectionChanged source. SyncOnce makes
 * one collection hold the same set of items as another. SyncOneWay does a full sync first and then
 * replays each change event onto the target. LiveWhere and LivePage build a read-only
 * LiveCollection whose inner ObservableCollection is rebuilt on Reset and patched on the other
 * change actions. SubscribeItems keeps one disposable subscription per collection item, and
 * ListenChanges builds on it to watch dependency properties.
 */
using C1.LiveLinq;
using C1.LiveLinq.Listeners;
using C1.LiveLinq.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;


namespace C1
{
	internal static class CollectionExtensions
	{
		/// <summary>
		/// Copies each element of [index, index + count) one slot to the right, walking from the
		/// end so nothing is overwritten before it is read; slot index + count must exist, and
		/// array[index] keeps its old value, e.g. [a,b,c,_] with index 0, count 3 becomes
		/// [a,a,b,c].
		/// </summary>
		public static void ShiftRight<T>(this T[] array, int index, int count)
		{
			for (int i = index + count - 1; i >= index; i--)
			{
				array[i + 1] = array[i];
			}
		}

		/// <summary>
		/// Walks from the front, so index must be at least 1; the last moved slot keeps its value,
		/// e.g. [a,b,c] with index 1, count 2 becomes [b,c,c].
		/// </summary>
		public static void ShiftLeft<T>(this T[] array, int index, int count)
		{
			for (int i = index; i < index + count; i++)
			{
				array[i - 1] = array[i];
			}
		}

		public static void Clear<T>(this T[] array)
		{
			Clear(array, 0, array.Length);
		}

		public static void Clear<T>(this T[] array, int startIndex, int count)
		{
			for (int i = startIndex; i < startIndex + count; i++)
			{
				array[i] = default(T);
			}
		}

		public static void Add<TKey, TValue>(this IList<KeyValuePair<TKey, TValue>> list, TKey key, TValue value)
		{
			list.Add(new KeyValuePair<TKey, TValue>(key, value));
		}

		public static void Swap<T>(this T[] array, int index1, int index2)
		{
			var tmp = array[index1];
			array[index1] = array[index2];
			array[index2] = tmp;
		}

		public static void Swap<T>(this List<T> array, int index1, int index2)
		{
			var tmp = array[index1];
			array[index1] = array[index2];
			array[index2] = tmp;
		}

		/// <summary>
		/// Stops at the first repeated key, as reported by HashSet.Add with the default comparer;
		/// an empty sequence counts as distinct.
		/// </summary>
		public static bool IsDistinct<T, TKey>(this IEnumerable<T> sequence, Func<T, TKey> keySelector)
		{
			var set = new HashSet<TKey>();
			foreach (var x in sequence)
			{
				var key = keySelector(x);
				if (!set.Add(key))
				{
					return false;
				}
			}
			return true;
		}

		public static bool IsDistinct<T>(this IEnumerable<T> sequence)
		{
			return sequence.IsDistinct(x => x);
		}

		/// <summary>
		/// With Count distinct values all inside [0, Count), the list is a permutation of
		/// 0..Count-1: [2,0,1] passes, while [0,0,1] and [0,3] fail; an empty list passes.
		/// </summary>
		public static bool IsOneToOneMap(this IList<int> map)
		{
			return map.IsDistinct() && map.All(x => 0 <= x && x < map.Count);
		}

		/// <summary>
		/// Null children are skipped, so the stack only ever holds real nodes.
		/// </summary>
		public static void PushLeft<TKey>(this Stack<TreeNode<TKey>> stack, TreeNode<TKey> node)
		{
			var left = node.Left;
			if (left != null)
			{
				stack.Push(left);
			}
		}

		public static void PushRight<TKey>(this Stack<TreeNode<TKey>> stack, TreeNode<TKey> node)
		{
			var right = node.Right;
			if (right != null)
			{
				stack.Push(right);
			}
		}

		/// <summary>
		/// The cached position is tried first, and a match there skips the linear IndexOf; the
		/// cache is updated only when the search finds the item, so a miss (-1) leaves it
		/// unchanged.
		/// </summary>
		public static int FastIndexOf<T>(this IList<T> list, T item, ref int lastUsedItem)
		{
			if (lastUsedItem >= 0 && lastUsedItem < list.Count && EqualityComparer<T>.Default.Equals(item, list[lastUsedItem]))
			{
				return lastUsedItem;
			}
			var index = (list.IndexOf(item));
			if (index != -1)
			{
				lastUsedItem = index;
			}
			return index;
		}

		/// <summary>
		/// A match at probableOrdinal is also written into lastUsedItem; otherwise the cached
		/// position is tried, then the full search.
		/// </summary>
		public static int FastIndexOf<T>(this IList<T> list, T item, int probableOrdinal, ref int lastUsedItem)
		{
			if (probableOrdinal >= 0 && probableOrdinal < list.Count && EqualityComparer<T>.Default.Equals(item, list[probableOrdinal]))
			{
				return lastUsedItem = probableOrdinal;
			}
			return list.FastIndexOf(item, ref lastUsedItem);
		}

		public static int FastLastIndexOf<T>(this List<T> list, T item, ref int lastUsedItem)
		{
			return list.FastLastIndexOf(item, list.Count - 1, list.Count, ref lastUsedItem);
		}

		/// <summary>
		/// startIndex is first clamped to the last valid index; the cached position is reused only
		/// if it lies in the backward window (startIndex - count, startIndex] and holds an equal
		/// item.
		/// </summary>
		public static int FastLastIndexOf<T>(this List<T> list, T item, int startIndex, int count, ref int lastUsedItem)
		{
			if (startIndex >= list.Count) { startIndex = list.Count - 1; }
			if (count + 1 > startIndex) { count = startIndex + 1; }

			if (lastUsedItem <= startIndex && lastUsedItem > startIndex - count && EqualityComparer<T>.Default.Equals(item, list[lastUsedItem]))
			{
				return lastUsedItem;
			}
			if (startIndex >= list.Count) { startIndex = list.Count - 1; }
			if (count > startIndex + 1) { count = startIndex + 1; }

			var index = list.LastIndexOf(item, startIndex, count);
			if (index != -1)
			{
				lastUsedItem = index;
			}
			return index;
		}

		/// <summary>
		/// Get-or-add: on a miss defaultValue is stored under key as well as returned.
		/// </summary>
		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, TValue defaultValue)
		{
			return source.GetValue(key, k => defaultValue);
		}

		/// <summary>
		/// The factory runs only on a miss, and its result is written to the dictionary before
		/// being returned, so the dictionary must accept writes.
		/// </summary>
		public static TValue GetValue<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key, Func<TKey, TValue> defaultValueSource)
		{
			Argument.NotNull(source, "source");
			Argument.NotNull(defaultValueSource, "defaultValueSource");

			TValue result;
			if (source.TryGetValue(key, out result))
			{
				return result;
			}
			source[key] = result = defaultValueSource(key);
			return result;
		}

		/// <summary>
		/// An out-of-range index yields false instead of throwing.
		/// </summary>
		public static bool SameItem<T>(this IList<T> list, T item, int index)
		{
			if (index < 0 || index >= list.Count) { return false; }
			return EqualityComparer<T>.Default.Equals(item, list[index]);
		}

		/// <summary>
		/// An empty collection returns EmptyArray&lt;Attribute&gt;.Instance; otherwise attributes
		/// are copied by index into a new array.
		/// </summary>
		public static Attribute[] ToArray(this AttributeCollection attibutes)
		{
			if (attibutes.Count == 0)
			{
				return EmptyArray<Attribute>.Instance;
			}
			var array = new Attribute[attibutes.Count];
			for (int i = 0; i < attibutes.Count; i++)
			{
				array[i] = attibutes[i];
			}
			return array;
		}

		#region CollectionHelper members
		/// <summary>
		/// With a length-5 array, arrayIndex 3 and actualCount 3, only 2 slots remain, so
		/// OverflowException is thrown; the last check runs only when something is copied, so
		/// arrayIndex equal to Length passes for an empty copy.
		/// </summary>
		internal static void CheckCopyToArgs(this Array array, int arrayIndex, int actualCount)
		{
			Argument.NotNull(array, "array");

			Argument.NotLess(arrayIndex, 0, "arrayIndex");

			if (array.Length - arrayIndex < actualCount)
			{
				throw new OverflowException(EMCommon.LIW_BadlyAllocatedMemory);
			}

			if (actualCount != 0 && array.Length > 0)
			{
				Argument.NotGreater(arrayIndex, array.Length - 1, "arrayIndex");
			}
		}

		/// <summary>
		/// SetValue lets this fill an untyped Array, and the element type check happens per item
		/// there.
		/// </summary>
		internal static void CopyToArray<T>(ICollection<T> collection, Array array, int arrayIndex)
		{
			CheckCopyToArgs(array, arrayIndex, collection.Count);
			foreach (var item in collection)
			{
				array.SetValue(item, arrayIndex++);
			}
		}
		
		internal static bool Remove<TKey, TValue>(this IDictionary<TKey, TValue> map, TKey key, out TValue value)
		{
			// On a miss value is left at the default from TryGetValue and false is returned.
			if (!map.TryGetValue(key, out value))
			{
				return false;
			}
			return map.Remove(key);
		}

		internal static int RemoveAll<T>(this IList<T> list, Predicate<T> match)
		{
			// A concrete List<T> uses its own RemoveAll; other lists fall back to removing one
			// index at a time.
			var typedList = list as List<T>;
			if (typedList != null)
			{
				return typedList.RemoveAll(match);
			}
			int removed = 0;
			// Removing from the end keeps the remaining indices valid; removed counts the removals.
			for (int i = list.Count - 1; i >= 0; i--)
			{
				if (match(list[i]))
				{
					list.RemoveAt(i);
					removed++;
				}
			}
			return removed;
		}

		/// <summary>
		/// Order and duplicates in src are ignored; src is enumerated once into a set before the
		/// work is handed to the trampoline. For example, dest [a,b,c] and src {b,d} first lose a
		/// and c, giving [b], then gain d, giving [b,d]. New items are appended in the set's
		/// enumeration order.
		/// </summary>
		internal static void SyncOnce<T>(ICollection<T> dest, IEnumerable<T> src)
		{
			ISet<T> srcSet = src as ISet<T> ?? new HashSet<T>(src);
			LiveLinq.Threading.Trampoline.Current.EnsureRunning(() =>
			{
				if (srcSet.Count == 0)
				{
					dest.Clear();
				}
				else if (dest.Count == 0)
				{
					foreach (var x in srcSet)
					{
						dest.Add(x);
					}
				}
				else
				{
					// remove items which not found in source
					var destList = dest as IList<T>;
					if (destList != null)
					{
						for (int i = destList.Count - 1; i >= 0; i--)
						{
							if (!srcSet.Contains(destList[i]))
							{
								destList.RemoveAt(i);
							}
						}
					}
					else
					{
						// ToList snapshots the items to remove, because removing from dest while
						// enumerating it would invalidate the enumerator.
						foreach (var item in dest.Where(x => !srcSet.Contains(x)).ToList())
						{
							dest.Remove(item);
						}
					}
					// add items which not found in destination
					foreach (var x in srcSet)
					{
						if (!dest.Contains(x))
						{
							dest.Add(x);
						}
					}
				}
			});
		}

		/// <summary>
		/// Without a scheduler, handlers run the change synchronously on the raising thread.
		/// syncAsSet picks SyncOnce semantics; otherwise target is kept as an ordered copy. The
		/// returned IDisposable only detaches the handler and leaves target as it is.
		/// </summary>
		internal static IDisposable SyncOneWay<T>(INotifyCollectionChanged source, IList<T> target, Action<Action> scheduler = null, bool syncAsSet = true)
		{
			if (scheduler == null)
			{
				scheduler = f => f();
			}
			Action reset = () =>
			{
				var sourceItems = ((IEnumerable)source).Cast<T>(); // after this line, the source list saw may be changed
				if (syncAsSet)
				{
					SyncOnce(target, sourceItems);
				}
				else
				{
					// In ordered mode target is cleared and refilled only when its sequence
					// differs from the source.
					if (!target.SequenceEqual(sourceItems))
					{
						target.Clear();
						foreach (var x in sourceItems)
						{
							target.Add(x);
						}
					}
				}
			};
			reset();
			NotifyCollectionChangedEventHandler sync = (s, e) =>
			{
				scheduler(() =>
				{
					switch (e.Action)
					{
						case NotifyCollectionChangedAction.Add:
						case NotifyCollectionChangedAction.Remove:
						case NotifyCollectionChangedAction.Replace:
							if (e.NewItems != null)
							{
								// A NewStartingIndex of -1 (unknown) appends; larger indices are
								// clamped, e.g. 10 with target.Count 4 inserts at 4.
								int index = e.NewStartingIndex < 0 ? target.Count : Math.Min(e.NewStartingIndex, target.Count);
								foreach (T item in e.NewItems)
								{
									// In set mode items already in target are not inserted again.
									if (!syncAsSet || !target.Contains(item))
									{
										target.Insert(index++, item);
									}
								}
							}
							if (e.OldItems != null)
							{
								if (syncAsSet)
								{
									target.RemoveAll(x => e.OldItems.Contains(x));
								}
								else
								{
									for (int i = 0; i < e.OldItems.Count; i++)
									{
										// For a Replace, the new items were inserted first, so
										// when they sit at or before the old position the old
										// items have moved right by NewItems.Count; e.g. a
										// one-item Replace at 2 inserts at 2 and removes at 3.
										// Each removal shifts the next old item into the same
										// index.
										target.RemoveAt(e.NewItems != null && e.NewStartingIndex >= 0 && e.NewStartingIndex <= e.OldStartingIndex ? e.OldStartingIndex + e.NewItems.Count : e.OldStartingIndex);
									}
								}
							}
							break;
						// Move, Reset and any other action fall back to a full resync.
						default:
							reset();
							break;
					}
				});
			};
			source.CollectionChanged += sync;

			return Disposable.Create(() =>
			{
				source.CollectionChanged -= sync;
			});
		}

		/// <summary>
		/// The initial Reset raised by Listen fills the view; later changes are patched in place,
		/// keeping source order among the items that pass the predicate.
		/// </summary>
		internal static ReadOnlyObservableCollection<T> LiveWhere<T>(this INotifyCollectionChanged source, Func<T, bool> predicate)
		{
			LiveCollection<T> result = new LiveCollection<T>();
			IList sourceList = (IList)source;
			result.Listen(source, (s, e) =>
			{
				var items = result.Writable;
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Remove:
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
						if (e.OldItems != null)
						{
							foreach (T item in e.OldItems)
							{
								items.Remove(item);
							}
						}
						if (e.NewItems != null)
						{
							// The insertion point is the view position of the first source item
							// after the new range that the view already holds, or the end; e.g.
							// source [a,b,c,d] with view [a,d] and c added at 2 finds d at view
							// index 1 and gives [a,c,d].
							int endOfRange = e.NewStartingIndex + e.NewItems.Count; // not containing
							int indexForInsert = Enumerable.Range(endOfRange, sourceList.Count - endOfRange)
								.Select(i => items.IndexOf((T)sourceList[i]))
								.Where(i => i >= 0)
								.DefaultIfEmpty(items.Count)
								.First(); // the first lower-positioned item that exist in destination list
							foreach (T item in e.NewItems)
							{
								if (predicate(item))
								{
									items.Insert(indexForInsert++, item);
								}
							}
						}
						break;
					case NotifyCollectionChangedAction.Reset:
					default:
						// Reset and unknown actions rebuild the view by filtering the whole
						// source.
						items.Clear();
						foreach (T item in sourceList)
						{
							if (predicate(item))
							{
								items.Add(item);
							}
						}
						break;
				}
			}, true);
			return result;
		}

		/// <summary>
		/// The window covers source indices [pageSize * pageIndex, pageStart + pageSize), e.g.
		/// pageSize 10 and pageIndex 2 give 20..29.
		/// </summary>
		internal static ReadOnlyObservableCollection<T> LivePage<T>(this INotifyCollectionChanged source, int pageSize, int pageIndex)
		{
			LiveCollection<T> result = new LiveCollection<T>();
			int pageStart = pageSize * pageIndex;
			int pageEnd = pageStart + pageSize;
			IList sourceList = (IList)source;
			result.Listen(source, (s, e) =>
			{
				var items = result.Writable;
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Remove:
					case NotifyCollectionChangedAction.Replace:
					case NotifyCollectionChangedAction.Move:
						// A removal before the page shifts every page item left, so index 0 is
						// dropped and the refill below pulls in the next source item.
						if (e.OldItems != null && e.OldStartingIndex < pageEnd)
						{
							Ensure.That(e.OldItems.Count == 1);
							int pageRelativeIndex = e.OldStartingIndex - pageStart;
							if (pageRelativeIndex < 0) { pageRelativeIndex = 0; }
							if (pageRelativeIndex < items.Count) { items.RemoveAt(pageRelativeIndex); }
						}
						if (e.NewItems != null && e.NewStartingIndex < pageEnd)
						{
							// Only single-item change events are supported on this path.
							Ensure.That(e.NewItems.Count == 1);
							if (e.NewStartingIndex >= pageStart)
							{
								items.Insert(e.NewStartingIndex - pageStart, (T)e.NewItems[0]);
							}
							else
							{
								// An insertion before the page pushes the item now at pageStart
								// into the front of the page.
								if (pageStart < sourceList.Count) { items.Insert(0, (T)sourceList[pageStart]); }
							}
						}
						// Trimming and then refilling from the source leaves pageSize items, or
						// fewer when the source ends inside the page.
						while (items.Count > pageSize)
						{
							items.RemoveAt(items.Count - 1);
						}
						while (items.Count < pageSize && (pageStart + items.Count) < sourceList.Count)
						{
							items.Add((T)sourceList[pageStart + items.Count]);
						}
						break;
					case NotifyCollectionChangedAction.Reset:
					default:
						items.Clear();
						for (int i = pageStart; i < pageEnd && i < sourceList.Count; i++)
						{
							items.Add((T)sourceList[i]);
						}
						break;
				}
			}, true);
			return result;
		}
		#endregion

		#region Reactive collection extensions
		/// <summary>
		/// Consumers see a read-only wrapper, while the handlers write through Writable to the
		/// inner ObservableCollection passed to the base constructor.
		/// </summary>
		private class LiveCollection<T> : ReadOnlyObservableCollection<T>
		{
			internal LiveLinq.Listeners.Weak.EventWeakListenerManager Listeners = new LiveLinq.Listeners.Weak.EventWeakListenerManager();

			public LiveCollection()
				: base(new ObservableCollection<T>())
			{
			}

			/// <summary>
			/// The handler is registered and then invoked once with a Reset so the collection
			/// starts populated.
			/// </summary>
			public void Listen(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> handler, bool raiseReset = true)
			{
				Listeners.OnCollectionChanged(source, handler);
				handler(source, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
			}

			public ObservableCollection<T> Writable
			{
				get { return (ObservableCollection<T>)Items; }
			}
		}
		/// <summary>
		/// Subscriptions are keyed by item. Move is not handled by the switch, so for Move only the
		/// callback runs.
		/// </summary>
		internal static void SubscribeItems<T>(INotifyCollectionChanged collection, Func<T, IDisposable> subscribe, Action<NotifyCollectionChangedEventArgs> collectionChanged = null)
		{
			var subscriptions = new Dictionary<T, IDisposable>();

			Action<IEnumerable> subscribeMany = items =>
			{
				foreach (T item in items)
				{
					subscriptions[item] = subscribe(item);
				}
			};

			subscribeMany((IEnumerable)collection);

			collection.CollectionChanged += (s, e) =>
			{
				switch (e.Action)
				{
					case NotifyCollectionChangedAction.Add:
					case NotifyCollectionChangedAction.Remove:
					case NotifyCollectionChangedAction.Replace:
						if (e.NewItems != null)
						{
							subscribeMany(e.NewItems);
						}
						if (e.OldItems != null)
						{
							foreach (T item in e.OldItems)
							{
								IDisposable subscription;
								// Removed items that have no stored subscription are ignored.
								if (subscriptions.TryGetValue(item, out subscription))
								{
									subscription.Dispose();
									subscriptions.Remove(item);
								}
							}
						}
						break;
					case NotifyCollectionChangedAction.Reset:
						// On Reset every stored subscription is disposed and its entry removed, then
						// the current items are subscribed again.
						foreach (IDisposable subscription in subscriptions.Values)
						{
							subscription.Dispose();
						}
						subscriptions.Clear();
						subscribeMany((IEnumerable)collection);
						break;
				}
				// The callback runs after the subscriptions have been updated for this change.
				if (collectionChanged != null)
				{
					collectionChanged(e);
				}
			};
		}

		internal static void ListenChanges(INotifyCollectionChanged collection, Action changeHandler, params string[] dependencyProperties)
		{
			// Each item subscribes once per property name, and Aggregate joins the disposables
			// with Disposable.Concat, so at least one property name is needed whenever the
			// collection has items. changeHandler runs on each property change and on every
			// collection change.
			SubscribeItems<DependencyObject>(collection, x => dependencyProperties.Select(p => (IDisposable)BindingObserver.Subscribe(x, p, changeHandler)).Aggregate(Disposable.Concat), _ => changeHandler());
		}
		#endregion
	}
}
