/*
 * Base for views that read exactly one source view through a ViewArgument. The constructor stores
 * the argument and makes this view its owner. Whether the view creates new rows decides whether
 * row and item properties, nested collections, deleted-state support and new-item creation come
 * from this view or are passed straight through to the source. Maintenance reads the argument's
 * change log. A reset rebuilds the view, and a non-empty batch goes to the subclass's ApplyLog.
 * Recursive calls such as rebuild, validation and load notice visit the source before this view.
 */
#pragma warning disable

using System;

using C1.LiveLinq.LiveViews;

using C1.LiveLinq.Expressions;

using System.Linq.Expressions;

using C1.LiveLinq;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;

internal abstract class UnaryView<TSource, TResult> : ViewImpl<TResult>, ISingleSourceNode, IOperatorNode, IQueryNode
{
	private ViewArgument<TSource> _sourceArg;

	protected abstract UnaryView<TSource, TResult> Clone(UnaryViewArguments<TSource> args);

	protected abstract void ApplyLog(ChangeSet<TSource> batch);

	public ViewArgument<TSource> Entries
	{
		get { return _sourceArg; }
		private set { _sourceArg = value; }
	}

	public sealed override IViewArgument ArgView1
	{
		get { return Entries; }
	}

	/// <summary>
	/// Builds a new bundle each time from the current source argument and flag. The argument itself
	/// is shared, not cloned.
	/// </summary>
	internal UnaryViewArguments<TSource> Arguments
	{
		get
		{
			var result = new UnaryViewArguments<TSource>();
			result.Source = Entries;
			result.IsUpdateTarget = IsUpdateTarget;
			return result;
		}
	}

	public override bool ItemsAreEnhanced
	{
		get { return ProducesNewRows ? base.ItemsAreEnhanced : Entries.View2.ItemsAreEnhanced; }
	}

	ISingleSourceNode ISingleSourceNode.Clone(IOperatorNode newSource)
	{
		// The new source must be a ViewImpl<TSource>, or the cast throws. The argument is
		// recreated with CloneFor for that view.
		return Clone(Arguments.Clone((ViewImpl<TSource>)newSource));
	}

	IOperatorNode ISingleSourceNode.Entries
	{
		get { return Entries.View2; }
	}

	internal override ViewImpl<TResult> Clone(bool isUpdateTarget)
	{
		// Clones the argument, then overrides only the update-target flag.
		var clonedArgs = Arguments.Clone();
		clonedArgs.IsUpdateTarget = isUpdateTarget;
		return Clone(clonedArgs);
	}

	/// <summary>
	/// Overrides that can merge a result selector into their own projection replace this default,
	/// which throws.
	/// </summary>
	protected virtual UnaryView<TSource, TResult2> Clone<TResult2>(FunctionView<TSource, TResult2> postOperation)
	{
		throw new NotSupportedException(C1.LiveLinq.LiveViews.EMLiveViews.ViewNoResultSelector);
	}

	/// <summary>
	/// Composes this view's Transformation, which must be a FunctionView&lt;TSource, TResult&gt;,
	/// with the new lambda, and hands the composed function to the overridable Clone.
	/// </summary>
	internal override ViewImpl<TResult2> Clone<TResult2>(LambdaExpression expression)
	{
		var preExpression = new Function<TSource, TResult2>(expression);
		var postOperation = ((FunctionView<TSource, TResult>)Transformation).Compose<TResult2>(preExpression, true);

		return Clone(postOperation);
	}

	internal override bool CanMaintainView(ViewImpl a, ViewImpl b)
	{
		return Entries.View2.CanMaintainView(a, b);
	}

	protected UnaryView(UnaryViewArguments<TSource> args)
		: base(args.IsUpdateTarget)
	{
		Entries = args.Source;
		// Sets the owner before anything can call StartListening on the argument, because that
		// method calls owner.UpdateDeferredMaintenance.
		Entries.SetOwner(this);
	}

	protected override TypedDescriptorCollection CreateRowPropertyCollection()
	{
		return ProducesNewRows ? base.CreateRowPropertyCollection() : Entries.View2.Properties;
	}

	protected override System.ComponentModel.PropertyDescriptorCollection CreateItemPropertyCollection()
	{
		return ProducesNewRows ? base.CreateItemPropertyCollection() : Entries.View2.ItemProperties;
	}

	protected override IEnumerable<System.ComponentModel.PropertyDescriptor> GetPropertiesOfNestedCollectionCore(PropertyPath name)
	{
		return ProducesNewRows
			? base.GetPropertiesOfNestedCollectionCore(name)
			: Entries.View2.GetPropertiesOfNestedCollections(name);
	}

	public override IEnumerable<System.ComponentModel.PropertyDescriptor> GetPropertiesOfNestedCollections()
	{
		return ProducesNewRows
			? base.GetPropertiesOfNestedCollections()
			: Entries.View2.GetPropertiesOfNestedCollections();
	}

	public override bool IsDeletedStateAvailable
	{
		get { return ProducesNewRows ? DeletedState<TResult>.IsDeletedStateSupported() : Entries.View2.IsDeletedStateAvailable; }
	}

	/// <summary>
	/// Returns true only when a reset batch caused a full Rebuild. A null batch, an empty batch,
	/// and a batch passed to ApplyLog all return false.
	/// </summary>
	internal override bool MaintainFromLogs()
	{
		var batch =
			Entries.GetLog(Order == ViewOrder.Preserved);
		if (batch == null)
			return false;

		if (batch.ViewReset)
		{
			Rebuild();
			return true;
		}
		else if (batch.Count == 0)
			return false;
		else
		{
			ApplyLog(batch);
			return false;
		}
	}

	/// <summary>
	/// Rebuilds the source chain first. This view then rebuilds only when its own maintenance is
	/// deferred.
	/// </summary>
	public override void RebuildRecursive()
	{
		Entries.View2.RebuildRecursive();
		if (DeferredMaintenance)
			Rebuild();
	}

	/// <summary>
	/// Updates made through this view go to its source view.
	/// </summary>
	internal override ViewImpl UpdateTarget
	{
		get
		{
			return Entries.View2;
		}
	}

	/// <summary>
	/// Pass-through views hand the bindings to the source. Views that produce new rows initialize
	/// their FunctionView against the source instead.
	/// </summary>
	public override void InitUpdaterProperties(PropertyBinding[] properties)
	{
		if (!ProducesNewRows)
			Entries.View2.InitUpdaterProperties(properties);
		else
			((FunctionView<TSource, TResult>)Transformation).Initialize(Entries.View2, properties);
	}

	public override Func<TResult> CreateNewItem
	{
		get
		{
			// Reuses the source's factory only when rows are passed through and the source already
			// yields TResult. Otherwise the base factory is used.
			if (!ProducesNewRows)
			{
				var typedView = Entries.View2 as ViewImpl<TResult>;
				if (typedView != null)
					return typedView.CreateNewItem;
			}
			return base.CreateNewItem;
		}
	}

	/// <summary>
	/// Validates the source first, then this view.
	/// </summary>
	internal override void ValidateAnyway(bool suppressItemValidation)
	{
		Entries.View2.ValidateAnyway(suppressItemValidation);
		base.ValidateAnyway(suppressItemValidation);
	}

	internal override void TraceSources()
	{
		base.TraceSources();
	}

	public override void OnExpectedToBeLoaded()
	{
		Entries.View2.OnExpectedToBeLoaded();
		base.OnExpectedToBeLoaded();
	}
}
