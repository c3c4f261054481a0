/*
 * Exposes the single result of an aggregation as a view. Value and the untyped holder interface
 * both read it from the root operation. A change subscription added to the root's change events in
 * the constructor raises a property-changed notification for "Value" on each change.
 */
using System.ComponentModel;
using C1.LiveLinq.Utils;

namespace C1.LiveLinq.LiveViews
{
	public class AggregationView<TSource, TResult> : View<TResult>, IValueHolder, INotifyPropertyChanged
	{
        ChangeSubscription<ChangeRecord<TResult>> _changeSubscription;

        internal AggregationView(AggregationViewBase<TSource, TResult> view) : base(view)
        {
            // One args instance is built here and reused for every notification.
            var valueChangedArgs = new PropertyChangedEventArgs("Value");
            _changeSubscription = new ChangeSubscription<ChangeRecord<TResult>>
            {
                Handler = new ChangeHandler<ChangeRecord<TResult>>(
                    (sender, change) => _propertyChanged(this, valueChangedArgs))
            };
            RootOp.ChangeEvents.Add(_changeSubscription);
        }

		public TResult Value
		{
			get 
			{
				return ((AggregationViewBase<TSource, TResult>)RootOp).Value;
			}
        }

		object IValueHolder.Value
		{
			get { return Value; }
		}

		internal TResult GetValueSafe()
		{
            return ((AggregationViewBase<TSource, TResult>)RootOp).GetValue(false);
		}
    }
}
