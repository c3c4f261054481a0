using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;

namespace C1.LiveLinq.Comparers
{
	/// <summary>
	/// Comparers for keys and items: the default comparer of a key type (strings by a culture),
	/// comparers of items by a key, combined comparers and comparers from a delegate.
	/// </summary>
	internal static class ComparerExtensions
	{
		/// <summary>
		/// The comparer that orders keys of type T: strings by the culture (case-sensitive or
		/// not), other types by their default comparer.
		/// </summary>
		public static IComparer<T> GetDefaultComparer<T>(bool caseSensitive, CultureInfo culture)
		{
			if (typeof(T) == typeof(string))
				return (IComparer<T>)(object)StringComparer.Create(culture ?? CultureInfo.CurrentCulture, !caseSensitive);
			return Comparer<T>.Default;
		}

		/// <summary>
		/// The comparer for the keys that a key selector returns.
		/// </summary>
		public static IComparer<TKey> CreateKeyComparer<T, TKey>(LambdaExpression keySelector, bool caseSensitive, CultureInfo culture)
		{
			return GetDefaultComparer<TKey>(caseSensitive, culture);
		}

		public static bool Equal<T>(IComparer<T> comparer, T x, T y)
		{
			return comparer.Compare(x, y) == 0;
		}

		/// <summary>
		/// Compares items by the keys that the selector gives them.
		/// </summary>
		public static IComparer<T> Project<T, TKey>(this IComparer<TKey> keyComparer, Func<T, TKey> keySelector)
		{
			return Project(keyComparer, keySelector, true);
		}

		public static IComparer<T> Project<T, TKey>(this IComparer<TKey> keyComparer, Func<T, TKey> keySelector, bool ascending)
		{
			return ascending
				? CreateComparer<T>((x, y) => keyComparer.Compare(keySelector(x), keySelector(y)))
				: CreateComparer<T>((x, y) => keyComparer.Compare(keySelector(y), keySelector(x)));
		}

		/// <summary>
		/// The comparer in the opposite order.
		/// </summary>
		public static IComparer<T> Negate<T>(this IComparer<T> comparer)
		{
			return CreateComparer<T>((x, y) => comparer.Compare(y, x));
		}

		public static IComparer<T> CreateComparer<T>(Func<T, T, int> compare)
		{
			return new DelegateComparer<T>(compare);
		}

		private sealed class DelegateComparer<T> : IComparer<T>
		{
			private readonly Func<T, T, int> _compare;

			public DelegateComparer(Func<T, T, int> compare)
			{
				_compare = compare;
			}

			public int Compare(T x, T y)
			{
				return _compare(x, y);
			}
		}

		/// <summary>
		/// Compares by the first comparer, then by the next ones for items that compare equal.
		/// </summary>
		internal sealed class CompositeComparer<T> : IComparer<T>
		{
			private readonly IComparer<T>[] _comparers;

			public CompositeComparer(IComparer<T>[] comparers)
			{
				_comparers = comparers;
			}

			public int Compare(T x, T y)
			{
				foreach (var comparer in _comparers)
				{
					int result = comparer.Compare(x, y);
					if (result != 0)
						return result;
				}
				return 0;
			}
		}
	}
}
