/*
 * Keeps a current-item cursor over an IList<T> and moves it as the list changes, raising events in
 * the style of ICollectionView. The owner must call OnSourceChanged after each change has been
 * applied to the list, because the handler reads the new Count and indexes. Moves asked for by
 * callers go through TrySetCurrentPosition, which lets CurrentChanging handlers veto them; moves
 * caused by list changes cannot be cancelled. SetCurrent is the only writer of the position, and
 * DeferRefresh holds back CurrentChanged until released.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System;
using C1.LiveLinq;
using C1.LiveLinq.Utils;

internal class CollectionCurrencyManager<T> : INotifyPropertyChanged {
    protected IList<T> Source;
    /// <summary>
    /// Remembers the item that was current when it was removed, so that if a matching item is added
    /// back, the cursor returns to it; it is cleared once used or when a caller moves the cursor.
    /// </summary>
    private T updateItem;
    public event CurrentChangingEventHandler CurrentChanging;
    public event EventHandler CurrentChanged;
    /// <summary>
    /// While disableTriggers is set, CurrentChanged is held back and needTrigger records that one
    /// is owed.
    /// </summary>
    private bool disableTriggers;
    private bool needTrigger;
    /// <summary>
    /// -1 means before the first item; a value equal to Count means after the last.
    /// </summary>
    private int currentPosition = -1;
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The list and the move to a position, under the names that derived managers use.
    /// </summary>
    protected IList<T> _list {
        get { return Source; }
    }

    protected bool MoveCurrentPositionTo(int position) {
        return TrySetCurrentPosition(position);
    }

    public CollectionCurrencyManager(IList<T> sourceList) {
        Source = sourceList;
    }

    internal void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e) {
        // An empty list always ends with the cursor before first, whatever the change was.
        if (Source.Count == 0) {
            CurrentPosition = -1;
            return;
        }

        if (IsCurrentAfterLast || IsCurrentBeforeFirst) {
            // There's no valid current item regardless of source changes
            return;
        }

        switch (e.Action) {
            case NotifyCollectionChangedAction.Add:
                Func<object, bool> hasSameSource = x => x.HasSameSourceAs(this.updateItem);
                // An added item for which HasSameSourceAs holds against the remembered item
                // becomes current, and the memory is cleared. Otherwise an insertion at or before
                // the cursor pushes it along: current 4 with 2 items inserted at 4 becomes 6.
                if (updateItem != null && e.NewItems.Cast<object>().Any(hasSameSource)) {
                    SetCurrent(Source.Cast<object>().IndexOf(hasSameSource), true);
                    updateItem = default(T);
                } else if (e.NewStartingIndex <= CurrentPosition) {
                    CurrentPosition += e.NewItems.Count;
                }

                break;

            case NotifyCollectionChangedAction.Remove:
                int startIndex = e.OldStartingIndex;
                int endIndex = e.OldStartingIndex + e.OldItems.Count - 1;
                // If the current item was among those removed, it is remembered and the cursor
                // lands on the removal start, clamped to the new last index: current 3 with items
                // 2..4 removed goes to 2, or to Count - 1 if that is smaller. A removal wholly
                // before the cursor shifts it back: current 5 with 2 items removed at 1 becomes 3.
                if (CurrentPosition >= startIndex && CurrentPosition <= endIndex) {
                    this.updateItem = e.OldItems.Cast<T>().ElementAtOrDefault(CurrentPosition - startIndex);
                    SetCurrent(Math.Min(e.OldStartingIndex, Source.Count - 1), true);
                } else if (endIndex < CurrentPosition) {
                    CurrentPosition -= e.OldItems.Count;
                }

                break;

            case NotifyCollectionChangedAction.Move:
                int movedItemStartIndex = e.OldStartingIndex;
                // Falls back to NewItems when OldItems is null.
                var movedItems = e.OldItems ?? e.NewItems;
                int movedItemEndIndex = e.OldStartingIndex + movedItems.Count - 1;
                int moveToIndex = e.NewStartingIndex;
                // There are three cases. The cursor inside the moved block travels with it: block
                // 2..3 moved to 6 takes current 3 to 7. A block from before the cursor that lands
                // at or past it pulls the cursor back: 1 item moved from 1 to 5 takes current 3 to
                // 2. A block from after the cursor that lands at or before it pushes the cursor
                // on: 1 item moved from 6 to 2 takes current 3 to 4.
                if (CurrentPosition >= movedItemStartIndex && CurrentPosition <= movedItemEndIndex) {
                    CurrentPosition += e.NewStartingIndex - e.OldStartingIndex;
                } else if (movedItemEndIndex < CurrentPosition && moveToIndex + movedItems.Count - 1 >= CurrentPosition) {
                    CurrentPosition -= movedItems.Count;
                } else if (movedItemEndIndex > CurrentPosition && moveToIndex <= CurrentPosition) {
                    CurrentPosition += movedItems.Count;
                }

                break;

            case NotifyCollectionChangedAction.Reset:
                // After a reset the cursor goes to the first item and CurrentChanged is forced,
                // since the old position says nothing about the new content.
                SetCurrent(Source.Count > 0 ? 0 : -1, true);
                break;
        }
    }

    public int CurrentPosition {
        get { return this.currentPosition; }

        // Setting the position directly skips CurrentChanging and the range checks in
        // TrySetCurrentPosition.
        set { SetCurrent(value); }
    }

    // forceChanged currentItem trigger
    private void SetCurrent(int newPosition, bool forceChanged = false) {
        // The old item is read before the position changes. CurrentChanged fires when forced or
        // when the item differs by reference, and the CurrentPosition notice fires only when the
        // index really changed.
        var oldItem = CurrentItem;
        if (this.currentPosition != newPosition) {
            this.currentPosition = newPosition;
            OnPropertyChanged("CurrentPosition");
        }           

        if (forceChanged || oldItem != CurrentItem) {
            OnCurrentChanged();
        }
    }

    private bool EnsureCanChangeCurrent() {
        // The args are cancelable; any handler that sets Cancel vetoes the move.
        var args = new CurrentChangingEventArgs(true);
        OnCurrentChanging(args);
        return !args.Cancel;
    }

    public bool TrySetCurrentPosition(int position) {
        // Asking for the current position again does nothing and raises no events. On an empty
        // list only -1 is accepted; otherwise the range is -1 through Count inclusive, so Count
        // puts the cursor after the last item.
        if (CurrentPosition != position) {
            if (Source.Count == 0 && position != -1) {
                return false;
            }

            if (position < -1 || position > Source.Count) {
                return false;
            }

            // A vetoed move leaves the position as it was; an accepted one drops the remembered
            // removed item and always raises CurrentChanged.
            if (EnsureCanChangeCurrent()) {
                updateItem = default(T);
                SetCurrent(position, true);
            }
        }

        // Reports whether the cursor now rests on an item, so it is false after moving to -1 or
        // Count even though the move happened.
        return IsCurrentInView;
    }

    public object CurrentItem {
        get { return CurrentPosition >= 0 && CurrentPosition < Source.Count ? Source[CurrentPosition] : null; }
    }

    bool IsCurrentInView {
        get { return CurrentPosition >= 0 && CurrentPosition < Source.Count; }
    }

    internal virtual void OnCurrentChanging(CurrentChangingEventArgs args) {
        var handler = CurrentChanging;
        if (handler != null) {
            handler(this, args);
        }
    }

    internal virtual void OnCurrentChanged() {
        if (disableTriggers) {
            needTrigger = true;
            return;
        }

        var handler = CurrentChanged;
        if (handler != null) {
            // Walks a snapshot of the handlers but re-reads the event before each call. A handler
            // removed by an earlier one is skipped, and the loop stops once none are left; the
            // CurrentItem notice is raised afterwards either way.
            foreach (EventHandler handle in handler.GetInvocationList()) {
                handler = CurrentChanged;
                if (handler == null) {
                    break;
                }

                if (handler.GetInvocationList().Contains(handle)) {
                    handle(this, EventArgs.Empty);
                }
            }
        }

        OnPropertyChanged("CurrentItem");
    }

    internal System.IDisposable DeferRefresh() {
        // The flag is a single bool, so a Release from any handle ends the deferral for all of
        // them. Release clears the flag and raises one CurrentChanged if any were held back.
        disableTriggers = true;
        return Disposable.Create(Release);
    }

    public bool IsCurrentAfterLast {
        get {
            // This and IsCurrentBeforeFirst are both true on an empty list.
            return Source.Count == 0 || !(CurrentPosition < Source.Count);
        }
    }

    public bool IsCurrentBeforeFirst {
        get {
            return Source.Count == 0 || CurrentPosition < 0;
        }
    }

    public virtual bool MoveCurrentTo(object item) {
        // An item not in the list gives index -1, which moves the cursor before the first item;
        // the cast throws if the item is not a T.
        int newPosition = Source.IndexOf((T)item);
        return TrySetCurrentPosition(newPosition);
    }

    public bool MoveCurrentToFirst() {
        return TrySetCurrentPosition(0);
    }

    public bool MoveCurrentToLast() {
        // On an empty list this asks for -1.
        return TrySetCurrentPosition(Source.Count - 1);
    }

    public bool MoveCurrentToNext() {
        // From the last item this asks for Count, which is accepted and leaves the cursor after
        // the last item, returning false.
        return TrySetCurrentPosition(CurrentPosition + 1);
    }

    public bool MoveCurrentToPrevious() {
        return TrySetCurrentPosition(CurrentPosition - 1);
    }

    private void OnPropertyChanged(string propertyName) {
        if (PropertyChanged != null) {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private void Release() {
        disableTriggers = false;
        if (needTrigger) {
            needTrigger = false;
            OnCurrentChanged();
        }
    }
}
