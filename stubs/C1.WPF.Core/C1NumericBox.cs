// Stand-in for the shared controls library's numeric editor (C1.WPF.C1NumericBox, PropertyChangedEventArgs<T>):
// a text box that holds a double Value, parsed from the text when it is committed.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace C1.WPF
{
    /// <summary>
    /// Event data with the old and the new value of a property.
    /// </summary>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        /// <summary>Gets or sets the value before the change.</summary>
        public T OldValue { get; set; }

        /// <summary>Gets or sets the value after the change.</summary>
        public T NewValue { get; set; }
    }

    /// <summary>
    /// An editor of a number.
    /// </summary>
    public class C1NumericBox : TextBox
    {
        /// <summary>Identifies the <see cref="Value"/> dependency property.</summary>
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(double), typeof(C1NumericBox),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnValueChanged));

        /// <summary>
        /// Initializes an editor showing zero.
        /// </summary>
        public C1NumericBox()
        {
            Text = Value.ToString(CultureInfo.CurrentCulture);
        }

        /// <summary>Gets or sets the number.</summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>Fires when <see cref="Value"/> changes.</summary>
        public event EventHandler<PropertyChangedEventArgs<double>> ValueChanged;

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = (C1NumericBox)d;
            box.Text = ((double)e.NewValue).ToString(CultureInfo.CurrentCulture);
            if (box.ValueChanged != null)
                box.ValueChanged(box, new PropertyChangedEventArgs<double> { OldValue = (double)e.OldValue, NewValue = (double)e.NewValue });
        }

        /// <summary>
        /// Commits the text when the editor loses focus.
        /// </summary>
        protected override void OnLostFocus(RoutedEventArgs e)
        {
            Commit();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Commits the text on Enter.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
                Commit();
            base.OnKeyDown(e);
        }

        void Commit()
        {
            double value;
            if (double.TryParse(Text, NumberStyles.Any, CultureInfo.CurrentCulture, out value))
                Value = value;
            else
                Text = Value.ToString(CultureInfo.CurrentCulture);
        }
    }
}
