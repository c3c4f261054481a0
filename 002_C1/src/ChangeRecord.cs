/*
 * Carries one change to a row through the live-view pipeline as an immutable record holding the
 * row, the kind of change, an ordinal (-1 when unordered) and an optional Value whose meaning
 * depends on the kind. The With methods return the same instance when nothing differs and a copy
 * otherwise. The To and Raise methods turn a record into the event shapes that listeners consume,
 * and in each of them ChangeKind.Moved stands for a whole reset.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal class ChangeRecord<T>
{
	public readonly Row<T> Source;
	public readonly ChangeKind ChangeType;
	public readonly int Ordinal;
	public readonly object Value;

	public T TypedValue { get { return (T)Value; } }

	/// <summary>
	/// This shared record has no row; every conversion checks for Moved before touching Source, so
	/// the null row is never read.
	/// </summary>
	public static readonly ChangeRecord<T> ResetSentinel = new ChangeRecord<T>(null, ChangeKind.Moved);

	public ChangeRecord(Row<T> row, ChangeKind type, int ordinal = -1, object details = null)
	{
		this.Source = row;
		this.ChangeType = type;
		this.Ordinal = ordinal;
		this.Value = details;
	}

	public ChangeRecord<T> WithOrdinal(int val)
	{
		// WithOrdinal(3) on a record whose Ordinal is 3 returns the same instance and allocates
		// nothing.
		return Ordinal == val ?
			this :
			new ChangeRecord<T>(Source, ChangeType, val, Value);
	}

	public ChangeRecord<T> WithChangeType(ChangeKind updateType, object details = null)
	{
		// Value is compared by reference, so a value that is equal but separately boxed still
		// produces a new record.
		return ChangeType == updateType && this.Value == details ?
			this :
			new ChangeRecord<T>(Source, updateType, Ordinal, details);
	}

	public ChangeRecord<T> WithValue(object value)
	{
		return this.Value == value ?
			this :
			new ChangeRecord<T>(Source, ChangeType, Ordinal, value);
	}

	public SourceChangeEventArgs<Row<T>> ToItemEventArgs()
	{
		return ChangeType == ChangeKind.Moved ?
			SourceChangeEventArgs<Row<T>>.Reset :
			new RowChangeEventArgs<Row<T>>(this);
	}

	public SourceChangeEventArgs<ViewRow> ToViewRowEventArgs()
	{
		return ChangeType == ChangeKind.Moved ?
			SourceChangeEventArgs<ViewRow>.Reset :
			new RowChangeEventArgs<ViewRow>(this);
	}

	public SourceChangeEventArgs<T> ToEventArgs()
	{
		// Source.Item is read only after Moved has been ruled out, which is what lets the sentinel
		// pass through here.
		return ChangeType == ChangeKind.Moved ?
			SourceChangeEventArgs<T>.Reset :
			new SourceChangeEventArgs<T>(Source.Item, ChangeType.ToSourceChangeType(), Ordinal);
	}

	public static ChangeRecord<T> FromEventArgs(SourceChangeEventArgs<Row<T>> args)
	{
		var changeType = args.ChangeType;
		// Only a removal keeps the removed item as Value. Modify maps to Added, not Changed.
		return new ChangeRecord<T>(args.Item, changeType.ToChangeType(), args.Ordinal,
			changeType == SourceChangeType.Remove ? (object)args.Item.Item : null);
	}

	internal static ChangeRecord<T> CreateUnordered(Row<T> row)
	{
		return Create(row, -1);
	}

	internal static ChangeRecord<T> Create(Row<T> row, int ordinal)
	{
		return new ChangeRecord<T>(row, ChangeKind.Added, ordinal);
	}

	public static ChangeRecord<T> CreateWithValue(Row<T> row, ChangeKind type, int ordinal)
	{
		// Only Changed captures the row's ValueInternal at creation time; every other kind carries
		// null.
		var details = type == ChangeKind.Changed ? row.ValueInternal : null;
		return new ChangeRecord<T>(row, type, ordinal, details);
	}

	public override string ToString()
	{
		// The braces are passed as arguments because literal braces inside a format string would
		// need escaping.
		return string.Format("{0}Row={1}, Type={2}, Ordinal={3}{4}", "{", Source, ChangeType, Ordinal, "}");
	}

	internal class RowChangeEventArgs<TRow> : SourceChangeEventArgs<TRow> where TRow : ViewRow
	{
		private ChangeRecord<T> info;
		/// <summary>
		/// Exposes the record through the base type's Details slot; setting anything that is not a
		/// ChangeRecord&lt;T&gt; throws InvalidCastException.
		/// </summary>
		internal override object Details
		{
			get { return Row; }
			set { Row = (ChangeRecord<T>)value; }
		}

		public ChangeRecord<T> Row
		{
			get { return info; }
			private set { info = value; }
		}

		public RowChangeEventArgs(TRow row, SourceChangeType changeType, int ordinal, ChangeRecord<T> updateInfo)
			: base(row, changeType, ordinal)
		{
			this.Row = updateInfo;
		}

		public RowChangeEventArgs(ChangeRecord<T> info)
			: this((object)info.Source as TRow, info.ChangeType.ToSourceChangeType(), info.Ordinal, info)
		{
		}
	}

	internal void RaiseChanged(object sender, EventHandler<SourceChangeEventArgs<T>> handler)
	{
		if (handler == null)
			return;

		if (ChangeType != ChangeKind.Changed)
		{
			handler(sender, ToEventArgs());
			return;
		}

		// A change is split into a Remove of TypedValue followed by an Add of the current item,
		// both at the same ordinal.
		handler(sender, new SourceChangeEventArgs<T>(TypedValue, SourceChangeType.Remove, Ordinal));
		handler(sender, new SourceChangeEventArgs<T>(Source.Item, SourceChangeType.Add, Ordinal));
	}

	internal void RaiseCollectionChanged(object sender, NotifyCollectionChangedEventHandler handler)
	{
		if (handler == null)
			return;

		NotifyCollectionChangedEventArgs args;
		// Null-checked because the sentinel has no row.
		var row = this.Source == null ? null : this.Source.ValueInternal;
		switch (ChangeType)
		{
			case ChangeKind.None:
			case ChangeKind.Removed:
				// None maps to Add and Removed maps to Remove, each carrying the row's current
				// value at Ordinal.
				args = new NotifyCollectionChangedEventArgs(ChangeType == ChangeKind.None ? NotifyCollectionChangedAction.Add : NotifyCollectionChangedAction.Remove, row, Ordinal);
				break;

			case ChangeKind.Changed:
				// Replace gets the current value as the new item and TypedValue as the old one.
				args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, row, TypedValue, Ordinal);
				break;

			case ChangeKind.Moved:
				args = new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
				break;

			case ChangeKind.Added:
			// Added, which ToSourceChangeType reports as Modify, raises no collection event.
			default:
				args = null;
				break;
		}

		if (args != null)
			handler(sender, args);
	}
}
