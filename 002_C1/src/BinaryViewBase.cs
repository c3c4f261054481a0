/*
 * Base for two-input live views whose inputs and output all have element type T. Before the base
 * constructor runs, PrepareArguments replaces the second input when HasRowsOf reports it holds
 * rows of the first view. Row and item property sets are the joins of both inputs' sets. Delete,
 * clear and deleted-state support require both inputs, while updater properties and the update
 * target come from the first input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq;
using C1.LiveLinq.LiveViews;
using C1.LiveLinq.Optimization.LogicalOperators;

internal abstract class BinaryViewBase<T> : BinaryViewImpl<T, T, T>
{
	protected ViewImpl<T> firstView;
	protected ViewImpl<T> secondView;

	private static ViewState2<T, T> PrepareArguments(ViewState2<T, T> args)
	{
		ViewImpl<T> second = args.secondArg.View;
		if (!second.HasRowsOf(args.firstArg.View))
			return args;

		// A second view with the default operator type is cloned. Any other view is wrapped in an
		// identity projection instead.
		if (second.OpType == default(OperatorType))
		{
			args.secondArg = second.Clone().ToArg();
		}
		else
		{
			var unaryArgs = new UnaryViewArguments<T> { Source = second.ToArg(), IsUpdateTarget = args.secondArg.IsUpdateTarget };
			ViewImpl<T> projection;
			// Hidden views get an ordered projection that carries over the second view's Order.
			// Other views get an unordered one.
			if (second.Type != Visibility.Hidden)
				projection = new UnorderedProjectionView<T, T>(unaryArgs, IdentityViewHolder<T>.Instance);
			else
				projection = new OrderedProjectionView<T, T>(unaryArgs, IdentityViewHolder<T>.Instance, second.Order);
			args.secondArg = projection.ToArg();
		}
		return args;
	}

	protected BinaryViewBase(ViewState2<T, T> args)
		:
		base(PrepareArguments(args))
	{
		firstView = args.firstArg.View;
		secondView = args.secondArg.View;
	}

	public override bool IsDeletedStateAvailable
	{
		get { return FirstArg.View.IsDeletedStateAvailable && SecondArg.View.IsDeletedStateAvailable; }
	}

	internal override bool ProducesNewRows
	{
		get { return false; }
	}

	/// <summary>
	/// Reports true when either input holds rows of the given view.
	/// </summary>
	protected override bool HasRowsOfCore(ViewImpl<T> viewEnumeratedByOuter)
	{
		return FirstArg.View.HasRowsOf(viewEnumeratedByOuter)
				|| SecondArg.View.HasRowsOf(viewEnumeratedByOuter);
	}

	internal override bool AllowsBothSides
	{
		get { return true; }
	}

	/// <summary>
	/// Performs an inner equi-join, so a property that appears on only one side is left out of the
	/// result.
	/// </summary>
	private IEnumerable<TItem> Join<TItem, TKey>(PropertyDescriptorCollection first, PropertyDescriptorCollection second, Func<TItem, TKey> keySelector, Func<TItem, TItem, TItem> resultSelector)
	{
		return first.Cast<TItem>().Join(second.Cast<TItem>(), keySelector, keySelector, resultSelector);
	}

	protected override TypedDescriptorCollection CreateRowPropertyCollection()
	{
		// Row properties are matched by descriptor. The flag passed to WithVisibility is true when
		// either side's property is read-only.
		return new TypedDescriptorCollection(Join<IPropertyDescriptorInfo, PropertyDescriptor>(FirstArg.View.Properties, SecondArg.View.Properties,
			a => a.Descriptor,
			(a, b) => a.WithVisibility(a.IsReadOnly || b.IsReadOnly)).Cast<ViewRowPropertyDescriptor>().ToArray());
	}

	protected override PropertyDescriptorCollection CreateItemPropertyCollection()
	{
		// Item properties are matched by name, and the first input's descriptor is kept.
		var result = Join<PropertyDescriptor, string>(FirstArg.View.ItemProperties, SecondArg.View.ItemProperties,
			a => a.Name,
			(a, b) => a);
		return new PropertyDescriptorCollection(result.ToArray());
	}

	public override bool ItemsAreEnhanced
	{
		get { return FirstArg.View.ItemsAreEnhanced && SecondArg.View.ItemsAreEnhanced; }
	}

	public override void InitUpdaterProperties(PropertyBinding[] properties)
	{
		FirstArg.View.InitUpdaterProperties(properties);
	}

	public override Func<T> CreateNewItem
	{
		// Uses the first input's factory and falls back to the second's when it is null.
		get { return FirstArg.View.CreateNewItem ?? SecondArg.View.CreateNewItem; }
	}

	internal override ViewImpl UpdateTarget
	{
		get { return FirstArg.View; }
	}

	public override bool CanDelete
	{
		get { return FirstArg.View.CanDelete && SecondArg.View.CanDelete; }
	}

	public override void Delete(ViewRow row)
	{
		// Routes the delete to the first input whose log holds the row. If neither input holds it,
		// nothing happens.
		if (FirstArg.View.HasRowsOf(row.InnerLog))
			FirstArg.View.Delete(row);
		else if (SecondArg.View.HasRowsOf(row.InnerLog))
			SecondArg.View.Delete(row);
	}

	public override bool CanClear
	{
		get { return FirstArg.View.CanClear && SecondArg.View.CanClear; }
	}

	public override void Clear()
	{
		// Clears the first input, then the second.
		FirstArg.View.Clear();
		SecondArg.View.Clear();
	}
}
