using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace C1.LiveLinq
{
	/// <summary>
	/// Helpers for sequences.
	/// </summary>
	internal static class Sequence
	{
		/// <summary>
		/// The sequence itself when it is a collection, otherwise its items copied once, so that
		/// it can be read several times without running a query again.
		/// </summary>
		public static IEnumerable<T> CacheIfQuery<T>(IEnumerable<T> sequence)
		{
			return sequence is ICollection<T> || sequence is ICollection ? sequence : sequence.ToList();
		}

		public static IEnumerable<T> Once<T>(T item)
		{
			yield return item;
		}

		/// <summary>
		/// The items of the first enumerator, then those of the second.
		/// </summary>
		public static IEnumerator<T> Concat<T>(IEnumerator<T> first, IEnumerator<T> second)
		{
			while (first.MoveNext())
				yield return first.Current;
			while (second.MoveNext())
				yield return second.Current;
		}

		public static IEnumerator<T> Concat<T>(IEnumerable<T> first, IEnumerator<T> second)
		{
			return Concat(first.GetEnumerator(), second);
		}

		/// <summary>
		/// Whether the two sequences hold the same items the same number of times, in any order.
		/// </summary>
		public static bool SetEquals<T>(this IEnumerable<T> first, IEnumerable<T> second, IEqualityComparer<T> comparer = null)
		{
			comparer = comparer ?? EqualityComparer<T>.Default;
			var counts = new Dictionary<Wrapper<T>, int>();
			foreach (var item in first)
			{
				var key = new Wrapper<T>(item, comparer);
				int count;
				counts.TryGetValue(key, out count);
				counts[key] = count + 1;
			}
			foreach (var item in second)
			{
				var key = new Wrapper<T>(item, comparer);
				int count;
				if (!counts.TryGetValue(key, out count) || count == 0)
					return false;
				counts[key] = count - 1;
			}
			return counts.Values.All(c => c == 0);
		}

		private struct Wrapper<T> : IEquatable<Wrapper<T>>
		{
			private readonly T _item;
			private readonly IEqualityComparer<T> _comparer;

			public Wrapper(T item, IEqualityComparer<T> comparer)
			{
				_item = item;
				_comparer = comparer;
			}

			public bool Equals(Wrapper<T> other)
			{
				return _comparer.Equals(_item, other._item);
			}

			public override bool Equals(object obj)
			{
				return obj is Wrapper<T> && Equals((Wrapper<T>)obj);
			}

			public override int GetHashCode()
			{
				return _item == null ? 0 : _comparer.GetHashCode(_item);
			}
		}

		public static int IndexOf<T>(this IEnumerable<T> sequence, Func<T, bool> predicate)
		{
			int index = 0;
			foreach (var item in sequence)
			{
				if (predicate(item))
					return index;
				index++;
			}
			return -1;
		}

		/// <summary>
		/// A hash of the items in order.
		/// </summary>
		public static int GetSequenceHashCode<T>(this IEnumerable<T> sequence)
		{
			int hash = 17;
			foreach (var item in sequence)
				hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
			return hash;
		}

		public static int LinearSearch<T>(IEnumerable<T> sequence, Func<T, bool> predicate)
		{
			return IndexOf(sequence, predicate);
		}

		public static bool IsAscending<T>(IEnumerable<T> sequence, IComparer<T> comparer)
		{
			bool first = true;
			T previous = default(T);
			foreach (var item in sequence)
			{
				if (!first && comparer.Compare(previous, item) > 0)
					return false;
				previous = item;
				first = false;
			}
			return true;
		}

		/// <summary>
		/// Whether the sequence is known to be sorted by the key (a query that reports that order).
		/// </summary>
		public static bool IsOrderedSequence<T>(IEnumerable<T> sequence, LambdaExpression keySelector, bool ascending)
		{
			var ordered = sequence as IOrderedSequence<T>;
			if (ordered == null || ordered.Order == null || ordered.Order.Count == 0)
				return false;
			var key = ordered.Order.Keys[0];
			return key.Ascending == ascending
				&& new C1.LiveLinq.Expressions.ExpressionEqualityComparer(C1.LiveLinq.Expressions.ExpressionComparisonOptions.ParametersByIndex).Equals(key.KeySelector, keySelector);
		}

		public static IEnumerable<T> OrderBy<T>(IEnumerable<T> sequence, IComparer<T> comparer)
		{
			return sequence.OrderBy(x => x, comparer);
		}

		/// <summary>
		/// The number of items, counted by enumerating them.
		/// </summary>
		public static int ActualCount(IEnumerable sequence)
		{
			int count = 0;
			var enumerator = sequence.GetEnumerator();
			while (enumerator.MoveNext())
				count++;
			return count;
		}

		public static object ActualFirstOrDefault(IEnumerable sequence)
		{
			var enumerator = sequence.GetEnumerator();
			return enumerator.MoveNext() ? enumerator.Current : null;
		}
	}
}
