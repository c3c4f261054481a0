/*
 * Internal LiveLinq helpers that make key-selector failures name the item, expose a source as a
 * list without copying when possible, compare sources and render sort keys as text.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace C1.LiveLinq
{
	internal static class LiveLinqExtensions
	{
		internal static TKey CallSafe<T, TKey>(
			this Func<T, TKey> keySelector,
			T item)
		{
			try
			{
				return keySelector(item);
			}
			catch (Exception ex)
			{
				// Any selector exception is rewrapped so the message identifies the item, with the
				// original kept as the inner exception.
				throw new InvalidOperationException(
					EMCommon.ItemFormatMessage.InvariantFormat(item),
					ex);
			}
		}

		internal static IList<T> GetMaterializedList<T>(
			this IObservableSource<T> source,
			LiveViews.ViewOrder order,
			bool enforceMaterialization)
		{
			// Skip materializing if source is already a list.
			if (!enforceMaterialization)
			{
				var list = source as IList<T>;
				if (list != null)
				{
					return list;
				}

				if (source is System.Collections.IList)
				{
					// use type-less IList interface, avoid of invoke materialize.
					return new ListSourceAdapter<T>(source);
				}
			}

			// Reached when materialization is forced or the source is no list; identity selectors
			// keep items unchanged.
			return new MaterializedList<T, T>(source, IdentitySelector<T>.Identity, IdentitySelector<T>.Identity, ViewOrderMode.FromViewOrder(order));
		}

		internal static bool HasSameSourceAs(this object left, object right)
		{
			if (Equals(left, right)) return true;
			var leftMatcher = left as IValueMatcher;
			// Unequal objects still match when the left one is an IValueMatcher that accepts the
			// right one.
			return leftMatcher != null && leftMatcher.Matches(right);
		}

		internal static string KeysToString(IList<IKeyComponent> keys, bool forXml)
		{
			var sb = new StringBuilder();

			if (forXml)
			{
				sb.Append("|");
			}

			// Needs at least one key; keys on x of a ascending and b descending give "x => a asc,
			// b desc", or "|x| a asc, b desc" for XML.
			sb.Append(keys[0].KeySelector.Parameters[0].Name).Append(forXml ? "| " : " => ");

			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0) sb.Append(", ");
				sb.Append(keys[i].KeySelector.Body);

				// Any other order value adds no suffix.
				switch (keys[i].Order)
				{
					case Order.Ascending:
						sb.Append(" asc"); continue;

					case Order.Descending:
						sb.Append(" desc"); continue;
				}
			}

			return sb.ToString();
		}

		internal static System.Xml.Linq.XElement ToXml(this IOperatorNode op)
		{
			var converter = new QueryXmlWriter();
			return converter.Write(op);
		}

		internal static void Add<T1, T2>(this IList<Tuple<T1, T2>> list, T1 item1, T2 item2)
		{
			list.Add(Tuple.Create(item1, item2));
		}
	}
}
