/*
 * Translates live-collection change notices into the forms data binding expects. It raises
 * property-changed notices for the indexer and Count, and builds ListChanged events from
 * INotifyCollectionChanged arguments. It also turns property descriptors into ItemPropertyInfo
 * lists and copies a Binding's settings into a fresh Binding. PreserveCurrentItem gives an
 * ICollectionView a disposable scope that puts the current item back after the view is changed.
 */
namespace C1.LiveLinq {
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Collections.ObjectModel;
    using System.Windows.Data;
    using System.Globalization;
    using C1.LiveLinq.Utils;
    using System;
    internal static class BindingHelper {
        /// <summary>
        /// Cached event arguments shared by every raise; "Item[]" is the name binding engines watch
        /// for indexer changes.
        /// </summary>
        private static readonly PropertyChangedEventArgs itemsChanged = new PropertyChangedEventArgs("Item[]");
        private static readonly PropertyChangedEventArgs countChanged = new PropertyChangedEventArgs("Count");

        public static void RaiseNotifyPropertyChanged(PropertyChangedEventHandler handler, object sender, SourceChangeType changeType) {
            if (handler == null) {
                return;
            }
            
            // The indexer notice goes out for every change type; Count is skipped only for Modify,
            // since an edit in place leaves the number of items the same.
            handler(sender, itemsChanged);
            if (changeType != SourceChangeType.Modify) {
                handler(sender, countChanged);
            }
        }

        public static void RaiseNotifyPropertyChanged<T>(PropertyChangedEventHandler handler, object sender, SourceChangeEventArgs<T> e) {
            RaiseNotifyPropertyChanged(handler, sender, e.ChangeType);
        }

        public static void RaiseListChanged(ListChangedEventHandler handler, object sender, NotifyCollectionChangedEventArgs e) {
            if (handler == null) {
                return;
            }

            switch (e.Action) {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Replace:
                    // Add and Replace raise one event per new item at consecutive indices: adding
                    // 2 items at index 3 gives ItemAdded 3, then ItemAdded 4.
                    int index = e.NewStartingIndex;
                    var itemChangeType = e.Action == NotifyCollectionChangedAction.Add
                        ? ListChangedType.ItemAdded
                        : ListChangedType.ItemChanged;
                    foreach (object item in e.NewItems) {
                        handler(sender, new ListChangedEventArgs(itemChangeType, index++));
                    }

                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Every deletion reports the same OldStartingIndex, because each removal
                    // shifts the later items down by one: removing 3 items at index 2 raises
                    // ItemDeleted 2 three times.
                    foreach (object item in e.OldItems) {
                        handler(
                            sender, new ListChangedEventArgs(ListChangedType.ItemDeleted, e.OldStartingIndex));
                    }

                    break;

                case NotifyCollectionChangedAction.Move:
                    // Both indices advance together, so moving 2 items from 1 to 5 raises
                    // ItemMoved (5, 1) and then (6, 2).
                    int newIndex = e.NewStartingIndex;
                    int oldIndex = e.OldStartingIndex;
                    foreach (object item in e.NewItems) {
                        handler(sender, new ListChangedEventArgs(ListChangedType.ItemMoved, newIndex++, oldIndex++));
                    }

                    break;

                // Reset, and any other action, becomes a single Reset event with index -1.
                default:
                    handler(sender, new ListChangedEventArgs(ListChangedType.Reset, -1));
                    break;
            }
        }

        internal static ReadOnlyCollection<ItemPropertyInfo> ToItemPropertyInfos(PropertyDescriptorCollection propertyDescriptors) {
            // Each descriptor keeps its name and type and is also stored as the descriptor of the
            // new ItemPropertyInfo; the result is a read-only wrapper over a new list.
            return propertyDescriptors.Cast<PropertyDescriptor>().Select(
                p => new ItemPropertyInfo(p.Name, p.PropertyType, p)).ToList().AsReadOnly();
        }

        internal static Binding CloneBinding(Binding binding) {
            // Only the path string and the settings copied below carry over to the new Binding; a
            // null path gives a Binding with no path.
            Binding newBinding = binding.Path == null
                                     ? new Binding()
                                     : new Binding(binding.Path.Path);
            newBinding.Mode = binding.Mode;
            newBinding.Converter = binding.Converter;
            // A null culture is replaced by the current culture, so the clone always has a
            // converter culture.
            newBinding.ConverterCulture = binding.ConverterCulture ?? CultureInfo.CurrentCulture;
            newBinding.ConverterParameter = binding.ConverterParameter;
            newBinding.NotifyOnValidationError = binding.NotifyOnValidationError;
            // Source is assigned only when the original has one, leaving the clone's Source at its
            // default otherwise.
            if (binding.Source != null) {
                newBinding.Source = binding.Source;
            }

            newBinding.ValidatesOnExceptions = binding.ValidatesOnExceptions;
            newBinding.ValidatesOnDataErrors = binding.ValidatesOnDataErrors;
            newBinding.UpdateSourceTrigger = binding.UpdateSourceTrigger;
            return newBinding;
        }

        // returns IDisposable for collective binging with WPF ICollectionView
        internal static IDisposable PreserveCurrentItem(this ICollectionView view) {
            // With no current item there is nothing to restore, so an empty handle is returned.
            if (view.IsCurrentAfterLast || view.IsCurrentBeforeFirst) {
                return Disposable.Empty;
            }

            object currentItem = view.CurrentItem;
            int currentPosition = view.CurrentPosition;
            return Disposable.Create(
                () => {
                    // When the action runs, the saved item is sought first; if it was null or can
                    // no longer be found, the saved position is used instead, so the cursor
                    // returns to the same index.
                    if (currentItem == null || !view.MoveCurrentTo(currentItem)) {
                        view.MoveCurrentToPosition(currentPosition);
                    }
                });
        }
    }
}
