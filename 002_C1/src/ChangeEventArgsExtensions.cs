/*
 * Translates LiveLinq source-change events into ListChangedEventArgs and
 * NotifyCollectionChangedEventArgs, the two standard .NET list notification shapes. It also
 * rebuilds collection-change arguments with their items passed through a converter. Ordinals carry
 * over as the event index, and a change type outside the handled cases throws.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using C1.LiveLinq;

internal static class ChangeEventArgsExtensions
{
    internal static ListChangedEventArgs ToListChangedArgs<T>(this SourceChangeEventArgs<T> args)
    {
        switch (args.ChangeType)
        {
            case SourceChangeType.Add:
                return new ListChangedEventArgs(ListChangedType.ItemAdded, args.Ordinal);
            case SourceChangeType.Modify:
                return new ListChangedEventArgs(ListChangedType.ItemChanged, args.Ordinal);
            case SourceChangeType.Remove:
                return new ListChangedEventArgs(ListChangedType.ItemDeleted, args.Ordinal);
            case SourceChangeType.Reset:
                // Reset carries no position, so the index is -1.
                return new ListChangedEventArgs(ListChangedType.Reset, -1);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Modify has no counterpart here and yields null, so callers must test for null before raising
    /// the event.
    /// </summary>
    internal static NotifyCollectionChangedEventArgs ToNotifyArgs<T>(this SourceChangeEventArgs<T> args)
    {
        switch (args.ChangeType)
        {
            case SourceChangeType.Add:
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, args.Item, args.Ordinal);
            case SourceChangeType.Modify:
                return null;
            case SourceChangeType.Remove:
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, args.Item, args.Ordinal);
            case SourceChangeType.Reset:
                return new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset);
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Rebuilds args with each old and new item mapped by converter, keeping the original indices.
    /// The converted items are materialized into lists because these event constructors take IList.
    /// Reset and any other action return the same args object.
    /// </summary>
    internal static NotifyCollectionChangedEventArgs ConvertItems(NotifyCollectionChangedEventArgs args, Func<object, object> converter)
    {
        Func<IList, IEnumerable<object>> convertSequence = items => items.Cast<object>().Select(converter);
        Func<IList, IList> convertList = items => convertSequence(items).ToList();
        switch (args.Action)
        {
            case NotifyCollectionChangedAction.Add:
                return new NotifyCollectionChangedEventArgs(args.Action, convertList(args.NewItems), args.NewStartingIndex);
            case NotifyCollectionChangedAction.Move:
                return new NotifyCollectionChangedEventArgs(args.Action, convertList(args.NewItems), args.NewStartingIndex, args.OldStartingIndex);
            case NotifyCollectionChangedAction.Remove:
                return new NotifyCollectionChangedEventArgs(args.Action, convertList(args.OldItems), args.OldStartingIndex);
            case NotifyCollectionChangedAction.Replace:
                return new NotifyCollectionChangedEventArgs(args.Action, convertList(args.NewItems), convertList(args.OldItems), args.NewStartingIndex);
            default:
                return args;
        }
    }
}
