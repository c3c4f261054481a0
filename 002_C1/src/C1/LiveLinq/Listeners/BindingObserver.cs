/*
 * Turns a WPF Binding into change callbacks. The binding is attached to the observer's own Value
 * dependency property, the property's change callback raises Changed, and the Subscribe helpers
 * build a Binding from a source and path, create the observer and attach a handler that receives
 * either the new value cast to T or no argument. Disposing clears the binding and stops further
 * notifications; the caller holds the returned observer and must dispose it to end the
 * subscription.
 */
using System;
using System.Windows;
using System.Windows.Data;


namespace C1.LiveLinq.Listeners
{
    class BindingObserver : DependencyObject, IDisposable
    {
        /// <summary>
        /// The change callback is static, so OnChanged recovers the instance from the sender.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(object), typeof(BindingObserver),
            new PropertyMetadata(OnChanged));

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Starting with an empty handler lets OnChanged invoke Changed without a null check.
        /// </summary>
        public event EventHandler Changed = (sender, args) => { };

        public BindingObserver(Binding binding)
        {
            // Any change raised while this runs reaches only the empty default handler, because
            // Subscribe attaches its callback after construction.
            BindingOperations.SetBinding(this, ValueProperty, binding);
        }

        private bool _disposed = false;

        public void Dispose()
        {
            // The flag is set before ClearValue so the change caused by removing the binding is
            // not reported to subscribers.
            _disposed = true;
            ClearValue(ValueProperty);
        }

        private static void OnChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var observer = sender as BindingObserver;
            if (observer != null && !observer._disposed)
            {
                observer.Changed(observer, EventArgs.Empty);
            }
        }

        public static BindingObserver Subscribe<T>(DependencyObject source, string propertyPath,
            Action<T> onNext)
        {
            return Subscribe(new Binding(propertyPath) { Source = source }, onNext);
        }

        public static BindingObserver Subscribe<T>(Binding binding, Action<T> onNext)
        {
            BindingObserver observer = new BindingObserver(binding);
            // Value is read at notification time and cast directly, so T must fit whatever the
            // binding produces.
            observer.Changed += (sender, args) => onNext((T)observer.Value);
            return observer;
        }

        public static BindingObserver Subscribe(DependencyObject source, string propertyPath,
            Action onChanged)
        {
            return Subscribe(new Binding(propertyPath) { Source = source }, onChanged);
        }

        public static BindingObserver Subscribe(Binding binding, Action onChanged)
        {
            BindingObserver observer = new BindingObserver(binding);
            observer.Changed += (sender, args) => onChanged();
            return observer;
        }
    }
}
