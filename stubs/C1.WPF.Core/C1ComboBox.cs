// Stand-in for the shared controls library's combo box (C1.WPF.C1ComboBox): a WPF ComboBox, holding only what
// the Gantt dialogs (015) call (IsDropDownOpen comes from the base), and the item converter and committed-selection
// event of 014's zoom box.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// A drop-down list.
    /// </summary>
    public class C1ComboBox : ComboBox
    {
        TypeConverter _itemConverter;
        bool _committing;

        /// <summary>
        /// Gets or sets the converter between items and their text: ConvertTo gives the text shown for an item, and
        /// ConvertFrom turns text typed into an editable box back into an item.
        /// </summary>
        public TypeConverter ItemConverter
        {
            get { return _itemConverter; }
            set
            {
                _itemConverter = value;
                var text = new FrameworkElementFactory(typeof(TextBlock));
                text.SetBinding(TextBlock.TextProperty, new Binding { Converter = new ItemTextConverter(this) });
                ItemTemplate = value != null ? new DataTemplate { VisualTree = text } : null;
            }
        }

        /// <summary>
        /// Occurs when the user commits a selection: picks an item, or types text and presses Enter or leaves the box.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<object>> SelectionCommitted;

        /// <summary>
        /// Raises <see cref="SelectionCommitted"/> for a selection made in the list.
        /// </summary>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            // An editable box shows the selected item as the item converter writes it.
            if (_itemConverter != null && IsEditable && SelectedItem != null)
                Text = Convert.ToString(_itemConverter.ConvertTo(null, CultureInfo.CurrentCulture, SelectedItem, typeof(string)));
            if (!_committing && (IsDropDownOpen || IsKeyboardFocusWithin))
                OnSelectionCommitted(e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null);
        }

        /// <summary>
        /// Enter commits typed text.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Return && IsEditable)
                CommitText();
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Leaving the box commits typed text.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (IsEditable && !IsKeyboardFocusWithin)
                CommitText();
        }

        void CommitText()
        {
            if (_itemConverter == null)
                return;
            object old = SelectedItem;
            _committing = true;
            try
            {
                // An item that is not in the list leaves the selection as it was.
                SelectedItem = _itemConverter.ConvertFrom(null, CultureInfo.CurrentCulture, Text);
            }
            finally
            {
                _committing = false;
            }
            OnSelectionCommitted(old);
        }

        void OnSelectionCommitted(object old)
        {
            var handler = SelectionCommitted;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs<object> { OldValue = old, NewValue = SelectedItem });
        }

        /// <summary>
        /// Shows each item as the text the item converter gives.
        /// </summary>
        class ItemTextConverter : IValueConverter
        {
            readonly C1ComboBox _owner;

            public ItemTextConverter(C1ComboBox owner)
            {
                _owner = owner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _owner._itemConverter != null ? _owner._itemConverter.ConvertTo(null, culture, value, typeof(string)) : value;
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _owner._itemConverter != null ? _owner._itemConverter.ConvertFrom(null, culture, value) : value;
            }
        }
    }
}
