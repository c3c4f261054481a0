using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace C1.WPF.Schedule
{
    /// <summary>
    /// The scheduler control: it shows the appointments of its <see cref="C1ScheduleStorage"/>.
    /// </summary>
    public partial class C1Scheduler
    {
        static C1Scheduler()
        {
            // No fixed height: the all-day area sizes to its content until a height is set.
            defaultAllDayAreaHeight = double.NaN;
            AllDayAreaHeightProperty = DependencyProperty.Register("AllDayAreaHeight", typeof(double), typeof(C1Scheduler),
                new FrameworkPropertyMetadata(defaultAllDayAreaHeight, FrameworkPropertyMetadataOptions.AffectsMeasure));
        }

        /// <summary>
        /// Creates a scheduler with its own storage; the licence is checked first.
        /// </summary>
        public C1Scheduler()
        {
            C1.Util.Licensing.ProviderInfo.Validate(typeof(C1Scheduler), this);
            dataStorage = new C1ScheduleStorage(this);
            appointments = dataStorage.AppointmentStorage.Appointments;
            boldedDateList = new DateList();
            visibleDateList = new DateList();
            nestedSetters = new NestedPropertySetterCollection();
            activeReminders = new ObservableCollection<C1.Schedule.Reminder>();
            activeRemindersReadOnly = new ReadOnlyObservableCollection<C1.Schedule.Reminder>(activeReminders);
        }

        /// <summary>
        /// Gets the storage of the scheduler's data.
        /// </summary>
        public C1ScheduleStorage DataStorage
        {
            get { return dataStorage; }
        }

        /// <summary>
        /// Gets the property setters given as the scheduler's XAML content.
        /// </summary>
        public NestedPropertySetterCollection NestedSetters
        {
            get { return nestedSetters; }
        }

        /// <summary>
        /// Releases the storage, which unhooks it from the system clock events.
        /// </summary>
        public void Dispose()
        {
            if (isDisposed || isDisposing)
                return;
            isDisposing = true;
            dataStorage.Dispose();
            isDisposed = true;
            isDisposing = false;
        }

        /// <summary>
        /// The scheduler is registered with no weak event manager, so no event is handled here.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            return false;
        }
    }
}
