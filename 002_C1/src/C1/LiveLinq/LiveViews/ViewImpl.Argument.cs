/*
 * Holds a unary view's source argument and its update-target flag, and makes copies of both. The
 * plain copy keeps the same source view, one copy points at a new source view, and one copy
 * carries the source's destroyed order.
 */
#pragma warning disable


using C1.LiveLinq.LiveViews;

namespace C1.LiveLinq.LiveViews
{
	internal struct UnaryViewArguments<TSource>
	{
		internal ViewArgument<TSource> Source;
		internal bool IsUpdateTarget;

		/// <summary>
		/// Copies the flag and clones the argument, so the copy and the original can each get their
		/// own owner later.
		/// </summary>
		internal UnaryViewArguments<TSource> Clone()
		{
			var clonedArgs = new UnaryViewArguments<TSource>();
			clonedArgs.IsUpdateTarget = IsUpdateTarget;
			clonedArgs.Source = Source.Clone();

			return clonedArgs;
		}

		internal UnaryViewArguments<TSource> Clone(ViewImpl<TSource> newSource)
		{
			var clonedArgs = new UnaryViewArguments<TSource>();
			clonedArgs.IsUpdateTarget = IsUpdateTarget;
			clonedArgs.Source = Source.CloneFor(newSource);
			return clonedArgs;
		}

		/// <summary>
		/// The new argument wraps View2.DestroyOrder() of the source, not the source view itself.
		/// </summary>
		internal UnaryViewArguments<TSource> DestroyOrder()
		{
			return new UnaryViewArguments<TSource>
			{
				Source = Source.CreateDestroyOrder(),
				IsUpdateTarget = IsUpdateTarget
			};
		}
	}
}
