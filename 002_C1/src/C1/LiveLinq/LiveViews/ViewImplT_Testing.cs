/*
 * Debugging and test support for the view. ValidateAnyway compares the maintained rows with a
 * fresh evaluation of the query and cross-checks Contains and IndexOf. ToString renders XML and
 * guards against recursion. Small helpers handle ordinals and build argument wrappers.
 */
using C1.LiveLinq.Debugging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;

using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization;
using C1.LiveLinq.Threading;

namespace C1.LiveLinq.LiveViews
{
	internal abstract partial class ViewImpl<T>
	{
		#region Validation
		void IValidatable.Validate()
		{
			ValidateAnyway(false);
		}

		protected virtual IEqualityComparer<T> ItemValidationComparer
		{
			get { return ExpressionEqualityComparer2<T>.Instance; }
		}

		protected virtual bool SkipValidationFor(Row<T> row)
		{
			return row.IsDetached;
		}

		protected virtual bool MatchesSkippedValidationRow(Row<T> row, T item)
		{
			return EqualityComparer<T>.Default.Equals(row.Item, item);
		}

		internal override void ValidateAnyway(bool suppressItemValidation)
		{
			// The view is maintained first so its rows include pending changes; a non-deferred
			// view also requires its arguments to be non-deferred.
			Maintain();
			if (!DeferredMaintenance)
				PerformArgumentAction(a => Ensure.Not(a.View.DeferredMaintenance));

			List<T> expected = null;
			try
			{
				// Skipped rows (detached ones by default) are set aside, and each expected value
				// matched by one of them is removed once. For example, expected [a, b, c] with one
				// detached row holding b leaves [a, c] to compare with the rows that were not
				// skipped.
				var skippedActual = new HashSet<Row<T>>(this.Where(SkipValidationFor));

				var actual = this.Where(r => !SkipValidationFor(r))
					.Select(r => r.Item)
					.ToList();

				expected = ExpectedValues.Where(x =>
					{
						var matchingRow = skippedActual.FirstOrDefault(r => MatchesSkippedValidationRow(r, x));
						if (matchingRow == null)
							return true;
						skippedActual.Remove(matchingRow);
						return false;
					}).ToList();

				ValidateContent(actual, expected, suppressItemValidation);
			}
			catch (AssertionException)
			{
				// Sources are traced before the assertion is rethrown.
				TraceSources();
				throw;
			}

			// Also checks that Contains agrees with enumeration and, for group views, that IndexOf
			// agrees with the indexer.
			foreach (var row in this)
				Ensure.That(Contains(row), "Error in Contains method");
			if (Type == Visibility.Group)
			{
				for (int i = 0; i < Count; i++)
					Ensure.AreEqual(i, IndexOf(this[i]));
			}
		}
		#endregion Validation

		internal virtual IEnumerable<T> ExpectedValues
		{
			get { return AsQuery(); }
		}

		protected void ValidateContent(IEnumerable<T> actual, List<T> expected, bool suppressItemValidation)
		{
			var actualItems = actual.ToList();

			// Counts are always compared. Item contents are compared as sets, and their order only
			// when the view's Order is Preserved.
			Ensure.AreEqual(expected.Count, actualItems.Count);
			if (!suppressItemValidation)
			{
				if (!Sequence.SetEquals(actualItems, expected, ItemValidationComparer))
					Ensure.Fail("Invalid items");
				if (Order == ViewOrder.Preserved && !actualItems.SequenceEqual(expected, ItemValidationComparer))
					Ensure.Fail("Invalid item order");
			}
		}

		#region others
		internal virtual void TraceSources() { }
		#endregion

		#region ToString and ToXml

		static readonly bool Tracing = Trace.IsEnabledFor(typeof(ViewImpl<>));

		public sealed override string ToString()
		{
			// Returns a fixed placeholder when re-entered, for example when rendering the XML
			// calls ToString on this view again.
			if (_inToString)
				return "viewImpl";
			_inToString = true;
			try
			{
				return ToXml().ToString();
			}
			finally
			{
				_inToString = false;
			}
		}
		#endregion

		#region Helpers

		internal Row<T> FirstOrDefault()
		{
			// Empty gives null, group views use the indexer, and other views take the first row
			// from enumeration.
			if (Count == 0)
				return null;
			if (Type == Visibility.Group)
				return this[0];
			return (Row<T>)Sequence.ActualFirstOrDefault(this);
		}

		internal bool SameRow(Row<T> row, int ordinal)
		{
			return SameItem(row.Item, ordinal);
		}

		internal bool SameItem(T item, int ordinal)
		{
			// An out-of-range ordinal gives false rather than an indexer exception.
			return IsValidOrdinal(ordinal) && EqualityComparer<T>.Default.Equals(item, this[ordinal].Item);
		}

		internal bool IsValidOrdinal(int ordinal)
		{
			return ordinal >= 0 && ordinal < Count;
		}
		#endregion

		#region UpdateTarget
		internal ViewArgument<T> ToArg()
		{
			return new ViewArgument<T>(this);
		}

		internal UnaryViewArguments<T> MakeUnaryViewArgs()
		{
			return new UnaryViewArguments<T> { Source = ToArg(), IsUpdateTarget = IsUpdateTarget };
		}
		#endregion
	}

}
