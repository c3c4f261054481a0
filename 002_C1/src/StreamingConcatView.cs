/*
 * Concatenation without its own row collection: enumeration streams the first input's rows and
 * then the second's, and rebuild does nothing. Each change row from the two inputs' trackers is
 * forwarded unchanged, the first input's before the second's. A null tracker is skipped.
 */
using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

internal class StreamingConcatView<T> : ConcatViewBase<T>
{
	public StreamingConcatView(ViewState2<T, T> args)
		: base(args.Detach())
	{ }

	protected override BinaryViewImpl<T, T, T> Clone(ViewState2<T, T> args)
	{
		return new StreamingConcatView<T>(args);
	}

	public override Visibility Type
	{
		get { return Visibility.Shown; }
	}

	internal override bool KeepsOwnRowCollection
	{
		get { return false; }
	}

	protected override void RebuildCore()
	{}

	protected override IEnumerator<Row<T>> GetEnumeratorCore()
	{
		foreach (Row<T> row in FirstArg.View)
			yield return row;
		foreach (Row<T> row in SecondArg.View)
			yield return row;
	}

	protected override void ApplyDeltas(ChangeTracker<T> firstChanges, ChangeTracker<T> secondChanges)
	{
		if (firstChanges != null)
		{
			foreach (ListChangeRow<T> log in firstChanges.EnumerateRows())
				OnChanged(log);
		}

		if (secondChanges != null)
		{
			foreach (ListChangeRow<T> log in secondChanges.EnumerateRows())
				OnChanged(log);
		}
	}
}
