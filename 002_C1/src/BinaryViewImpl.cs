/*
 * Base for views computed from two input views. ViewState2 bundles the two argument wrappers and
 * the update-target flag, and each Clone variant builds a new view from such a bundle. The
 * constructor decides which input receives edits and records it in Side. UpdateTarget, ActiveArg
 * and InitUpdaterProperties then read Side. Maintenance reads each argument's change log: no logs
 * means nothing to do, a reset on either side forces a Rebuild, and otherwise the coalesced
 * trackers go to the subclass's ApplyDeltas. Recursive operations visit the first input, then the
 * second, then this view.
 */
using C1.LiveLinq.Expressions;
using System;
using System.Linq.Expressions;
using C1.LiveLinq.LiveViews;

/// <summary>
/// Bundle of the two input arguments and the update-target flag that Clone(state) implementations
/// take; each method returns a new bundle and leaves the receiver unchanged.
/// </summary>
internal struct ViewState2<TFirst, TSecond>
{
	internal ViewArgument<TFirst> firstArg;
	internal ViewArgument<TSecond> secondArg;
	internal bool isUpdateTarget;

	/// <summary>
	/// Gives the new bundle clones of both arguments and carries the update flag over as is.
	/// </summary>
	internal ViewState2<TFirst, TSecond> Copy()
	{
		return new ViewState2<TFirst, TSecond> { firstArg = firstArg.Clone(), secondArg = secondArg.Clone(), isUpdateTarget = isUpdateTarget };
	}

	internal ViewState2<TFirst, TSecond> Detach()
	{
		return new ViewState2<TFirst, TSecond> { firstArg = firstArg.CreateDestroyOrder(), secondArg = secondArg.CreateDestroyOrder(), isUpdateTarget = isUpdateTarget };
	}

	/// <summary>
	/// Rebinds each argument to a replacement input view through CloneFor and keeps the update
	/// flag; IBinaryNode.Clone uses this for new child nodes.
	/// </summary>
	internal ViewState2<TFirst, TSecond> WithViews(ViewImpl<TFirst> first, ViewImpl<TSecond> second)
	{
		return new ViewState2<TFirst, TSecond> { firstArg = firstArg.CloneFor(first), secondArg = secondArg.CloneFor(second), isUpdateTarget = isUpdateTarget };
	}
}

internal abstract class BinaryViewImpl<TFirst, TSecond, TResult> : ViewImpl<TResult>, IBinaryNode, IOperatorNode, IQueryNode
{
	private ViewArgument<TFirst> firstArg;
	private ViewArgument<TSecond> secondArg;
	/// <summary>
	/// Which input receives edits made through this view: Ascending means the first, Descending the
	/// second, and Unsorted neither.
	/// </summary>
	private SortDirection2 side;

	protected abstract BinaryViewImpl<TFirst, TSecond, TResult> Clone(ViewState2<TFirst, TSecond> state);

	/// <summary>
	/// Receives the coalesced changes of each input; a side with no pending log is passed as null.
	/// </summary>
	protected abstract void ApplyDeltas(ChangeTracker<TFirst> firstChanges, ChangeTracker<TSecond> secondChanges);

	public ViewArgument<TFirst> FirstArg
	{
		get { return firstArg; }
		private set { firstArg = value; }
	}

	public ViewArgument<TSecond> SecondArg
	{
		get { return secondArg; }
		private set { secondArg = value; }
	}

	public override IViewArgument ArgView1 { get { return FirstArg; } }
	public override IViewArgument ArgView2 { get { return SecondArg; } }

	/// <summary>
	/// Both inputs must agree; the second is asked first, and a refusal there skips the first.
	/// </summary>
	internal override bool CanMaintainView(ViewImpl view, ViewImpl target)
	{
		if (!SecondArg.View2.CanMaintainView(view, target))
		{
			return false;
		}
		return FirstArg.View2.CanMaintainView(view, target);
	}

	public SortDirection2 Side
	{
		get { return side; }
		protected set { side = value; }
	}

	/// <summary>
	/// Wraps the current argument objects without copying them; Copy or WithViews produce new
	/// arguments.
	/// </summary>
	internal ViewState2<TFirst, TSecond> State
	{
		get { return new ViewState2<TFirst, TSecond> { firstArg = FirstArg, secondArg = SecondArg, isUpdateTarget = IsUpdateTarget }; }
	}

	IBinaryNode IBinaryNode.Clone(IOperatorNode left, IOperatorNode right)
	{
		// The casts throw InvalidCastException if the supplied nodes are not views of the matching
		// element types.
		ViewState2<TFirst, TSecond> state = State.WithViews((ViewImpl<TFirst>)left, (ViewImpl<TSecond>)right);
		return Clone(state);
	}

	IOperatorNode IBinaryNode.Right
	{
		get { return SecondArg.View2; }
	}

	IOperatorNode IBinaryNode.Left
	{
		get { return FirstArg.View2; }
	}

	/// <summary>
	/// Copies the state first and then overrides only the update-target flag.
	/// </summary>
	internal override ViewImpl<TResult> Clone(bool isUpdateTarget)
	{
		ViewState2<TFirst, TSecond> state = State.Copy();
		state.isUpdateTarget = isUpdateTarget;
		return Clone(state);
	}

	protected virtual BinaryViewImpl<TFirst, TSecond, TResult2> Clone<TResult2>(LiveQuery<TFirst, TSecond, TResult2> query)
	{
		throw new NotSupportedException(EMLiveViews.ViewNoResultSelector);
	}

	/// <summary>
	/// Turns the selector into a BinaryFunction and projects the current LiveQuery onto the new
	/// result type. The view itself comes from the virtual Clone overload, which throws
	/// NotSupportedException unless a subclass overrides it.
	/// </summary>
	internal override ViewImpl<T2> Clone<T2>(LambdaExpression resultSelector)
	{
		BinaryFunction<TFirst, TSecond, T2> function = new BinaryFunction<TFirst, TSecond, T2>(resultSelector);
		LiveQuery<TFirst, TSecond, T2> query = ((LiveQuery<TFirst, TSecond, TResult>)Transformation).Project<T2>(function);
		return Clone<T2>(query);
	}

	/// <summary>
	/// Subclasses return true to let both inputs be update targets at once; the constructor then
	/// still picks the first as Side.
	/// </summary>
	internal virtual bool AllowsBothSides
	{
		get { return false; }
	}

	protected BinaryViewImpl(ViewState2<TFirst, TSecond> state)
		: base(state.isUpdateTarget)
	{
		FirstArg = state.firstArg;
		SecondArg = state.secondArg;
		bool firstIsTarget = FirstArg.IsUpdateTarget;
		bool secondIsTarget = SecondArg.IsUpdateTarget;
		// Example: first target and second not gives Ascending, neither gives Unsorted, and both
		// with AllowsBothSides true gives Ascending because the first check wins.
		if (firstIsTarget && secondIsTarget && !AllowsBothSides)
		{
			throw new InvalidOperationException(EMLiveViews.BinaryViewBothArgumentsAreUpdateTargets);
		}
		if (firstIsTarget)
		{
			Side = SortDirection2.Ascending;
		}
		else if (secondIsTarget)
		{
			Side = SortDirection2.Descending;
		}
		else
		{
			Side = SortDirection2.Unsorted;
		}
		FirstArg.SetOwner(this);
		SecondArg.SetOwner(this);
	}

	internal override bool ProducesNewRows
	{
		get { return true; }
	}

	public override bool IsDeletedStateAvailable
	{
		get
		{
			IIndexFlags<TResult> flags = Transformation as IIndexFlags<TResult>;
			return (!flags.IsUnique || FirstArg.View2.IsDeletedStateAvailable) && (!flags.IsSorted || SecondArg.View2.IsDeletedStateAvailable);
		}
	}

	/// <summary>
	/// Returns true only when a reset forced a full Rebuild; returns false both after incremental
	/// deltas and when there are no logs at all.
	/// </summary>
	internal override bool MaintainFromLogs()
	{
		ChangeSet<TFirst> firstLog = FirstArg.GetLog(false);
		ChangeSet<TSecond> secondLog = SecondArg.GetLog(false);
		if (firstLog == null && secondLog == null)
		{
			return false;
		}
		// A reset on either side takes precedence, so deltas from the other side are not applied
		// separately.
		if (firstLog != null && firstLog.ViewReset || secondLog != null && secondLog.ViewReset)
		{
			Rebuild();
			return true;
		}
		ChangeTracker<TFirst> firstChanges = null;
		ChangeTracker<TSecond> secondChanges = null;
		if (firstLog != null)
		{
			// A non-null log is expected to be a CoalescingChangeSet, and its tracker is what
			// ApplyDeltas consumes.
			firstChanges = (firstLog as ChangeSet<TFirst>.CoalescingChangeSet).changes;
		}
		if (secondLog != null)
		{
			secondChanges = (secondLog as ChangeSet<TSecond>.CoalescingChangeSet).changes;
		}
		ApplyDeltas(firstChanges, secondChanges);
		return false;
	}

	public override void RebuildRecursive()
	{
		// Both inputs rebuild inside a deferral scope; if maintenance was deferred meanwhile, this
		// view rebuilds once afterwards.
		using (DeferMaintenance())
		{
			FirstArg.View2.RebuildRecursive();
			SecondArg.View2.RebuildRecursive();
		}
		if (DeferredMaintenance)
		{
			Rebuild();
		}
	}

	/// <summary>
	/// Inputs validate before this view's own validation runs.
	/// </summary>
	internal override void ValidateAnyway(bool suppressItemValidation)
	{
		FirstArg.View2.ValidateAnyway(suppressItemValidation);
		SecondArg.View2.ValidateAnyway(suppressItemValidation);
		base.ValidateAnyway(suppressItemValidation);
	}

	internal override void TraceSources()
	{
		base.TraceSources();
	}

	/// <summary>
	/// With no update side, every property is made non-updatable; otherwise the LiveQuery
	/// initializes them against UpdateTarget and Side.
	/// </summary>
	public override void InitUpdaterProperties(PropertyBinding[] properties)
	{
		if (Side == SortDirection2.Unsorted)
		{
			ViewImpl.MakeNonUpdatable(properties);
			return;
		}
		(Transformation as LiveQuery<TFirst, TSecond, TResult>).InitializeWith(UpdateTarget, Side, properties);
	}

	/// <summary>
	/// The view behind ActiveArg, or null when neither input is an update target.
	/// </summary>
	internal override ViewImpl UpdateTarget
	{
		get
		{
			IViewArgument arg = ActiveArg;
			if (arg == null)
			{
				return null;
			}
			return arg.View;
		}
	}

	/// <summary>
	/// A Side outside the three handled values throws ArgumentOutOfRangeException.
	/// </summary>
	protected IViewArgument ActiveArg
	{
		get
		{
			switch (Side)
			{
				case SortDirection2.Unsorted:
					return null;
				case SortDirection2.Ascending:
					return FirstArg;
				case SortDirection2.Descending:
					return SecondArg;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}
	}

	/// <summary>
	/// Inputs are notified before this view.
	/// </summary>
	public override void OnExpectedToBeLoaded()
	{
		FirstArg.View2.OnExpectedToBeLoaded();
		SecondArg.View2.OnExpectedToBeLoaded();
		base.OnExpectedToBeLoaded();
	}
}
