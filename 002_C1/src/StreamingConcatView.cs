using System.Collections.Generic;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;

/// <summary>
/// Holds no rows of its own; it enumerates both sources directly and forwards their change logs.
/// </summary>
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

	protected override void ApplyDeltas(ChangeTracker<T> a, ChangeTracker<T> b)
	{
		if (a != null)
		{
			foreach (ListChangeRow<T> log in a.EnumerateRows())
				OnChanged(log);
		}

		if (b != null)
		{
			foreach (ListChangeRow<T> log in b.EnumerateRows())
				OnChanged(log);
		}
	}
}
