/*
 * Declares the WPF scheduler control's static dependency-property, routed-command and routed-event
 * identifiers, its per-instance state fields, and the AllDayAreaHeight CLR wrapper. The class
 * attributes route XAML child content to NestedSetters, tell designers which properties hold
 * Styles that target C1Scheduler, and name two ScrollBar template parts the control template is
 * expected to supply. Read-only properties come as a DependencyPropertyKey paired with a public
 * DependencyProperty, so only code holding the key can set them. Static identifiers are shared by
 * every scheduler, while the instance fields (flags, collections, windows, drag state) belong to a
 * single control.
 */
namespace C1.WPF.Schedule {
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;

    [ContentProperty("NestedSetters")]
    [StyleTypedProperty(Property = "OneDayStyle", StyleTargetType = typeof(C1Scheduler))]
    [StyleTypedProperty(Property = "WorkingWeekStyle", StyleTargetType = typeof(C1Scheduler))]
    [StyleTypedProperty(Property = "WeekStyle", StyleTargetType = typeof(C1Scheduler))]
    [StyleTypedProperty(Property = "MonthStyle", StyleTargetType = typeof(C1Scheduler))]
    [StyleTypedProperty(Property = "TimeLineStyle", StyleTargetType = typeof(C1Scheduler))]
    [TemplatePart(Name = "PART_C1SchedulerScrollBar", Type = typeof(ScrollBar))]
    [TemplatePart(Name = "PART_GroupNavigationScrollBar", Type = typeof(ScrollBar))]
    [LicenseProvider(typeof(C1.Util.Licensing.ProviderInfo))]
    public partial class C1Scheduler : Control, IScheduleHost, IDisposable, ISchedulerOwner, IWeakEventListener {
        /// <summary>
        /// None of these static readonly identifiers has an initializer, so the language allows
        /// them to be assigned only in the type's static constructor, which runs before any
        /// instance is created.
        /// </summary>
        public static readonly DependencyProperty SelectedDateTimeProperty;
        /// <summary>
        /// A private DependencyPropertyKey is the WPF read-only pattern: only this class can call
        /// SetValue with the key, while outside code can still read or bind through the public
        /// identifier on the next line.
        /// </summary>
        private static readonly DependencyPropertyKey selectedDateTimeIntervalPropertyKey;
        public static readonly DependencyProperty SelectedDateTimeIntervalProperty;
        public static readonly DependencyProperty SelectedVisualIntervalProperty;
        public static readonly DependencyProperty SelectedIntervalAppointmentProperty;
        public static readonly DependencyProperty SelectedAppointmentProperty;
        public static readonly DependencyProperty VisualIntervalGroupDescriptionsProperty;
        /// <summary>
        /// Unlike the other keys, this one is internal, so any type in the same assembly can also
        /// set VisibleDates.
        /// </summary>
        internal static readonly DependencyPropertyKey visibleDatesPropertyKey;
        public static readonly DependencyProperty VisibleDatesProperty;
        public static readonly DependencyProperty VisualStartTimeProperty;
        private static readonly DependencyPropertyKey visualEndTimePropertyKey;
        public static readonly DependencyProperty VisualEndTimeProperty;
        public static readonly DependencyProperty VisualIntervalScaleProperty;
        public static readonly DependencyProperty SmallVisualIntervalScaleProperty;
        public static readonly DependencyProperty VisualTimeSpanProperty;
        public static readonly DependencyProperty StartProperty;
        public static readonly DependencyProperty EndProperty;
        /// <summary>
        /// Static and not readonly, so a change to this value is seen by every scheduler instance,
        /// not just one.
        /// </summary>
        private static double defaultAllDayAreaHeight;
        public static readonly DependencyProperty AllDayAreaHeightProperty;
        private static readonly DependencyPropertyKey hasVisibleAppointmentsPropertyKey;
        public static readonly DependencyProperty HasVisibleAppointmentsProperty;
        private static readonly DependencyPropertyKey boldedDatesPropertyKey;
        public static readonly DependencyProperty BoldedDatesProperty;
        private static readonly DependencyPropertyKey activeRemindersPropertyKey;
        public static readonly DependencyProperty ActiveRemindersProperty;
        public static readonly DependencyProperty LargeStartTimeChangeProperty;
        public static readonly DependencyProperty SmallStartTimeChangeProperty;
        /// <summary>
        /// The field has the same name as its type, so inside the class C# resolves ActiveDateTime
        /// to the field or the type depending on how it is used.
        /// </summary>
        public static readonly ActiveDateTime ActiveDateTime;
        /// <summary>
        /// Internal rather than private, so other types in the assembly can read and change this
        /// flag directly.
        /// </summary>
        internal bool isLayoutSuspended;
        private bool isLayoutPending;
        /// <summary>
        /// Routed commands are static, so one command object is shared by all schedulers; WPF
        /// command routing from the command target decides which instance's binding handles an
        /// execution.
        /// </summary>
        public static readonly RoutedCommand DecrementStartTimeSmallCommand;
        public static readonly RoutedCommand DecrementStartTimeLargeCommand;
        public static readonly RoutedCommand IncrementStartTimeSmallCommand;
        public static readonly RoutedCommand IncrementStartTimeLargeCommand;
        public static readonly RoutedCommand SetRelativeStartTimeCommand;
        public static readonly RoutedCommand NavigateToPreviousAppointmentCommand;
        public static readonly RoutedCommand NavigateToNextAppointmentCommand;
        public static readonly RoutedCommand EditAppointmentDialogCommand;
        public static readonly RoutedCommand NewAppointmentDialogCommand;
        public static readonly RoutedCommand EditRecurrenceDialogCommand;
        public static readonly RoutedCommand SelectFromListDialogCommand;
        public static readonly RoutedCommand DeleteAppointmentCommand;
        public static readonly RoutedCommand ChangeStyleCommand;
        public static readonly RoutedCommand ImportCommand;
        public static readonly RoutedCommand ExportCommand;
        public static readonly RoutedCommand DismissCommand;
        public static readonly RoutedCommand SnoozeCommand;
        /// <summary>
        /// Routed event identifiers are shared across instances and let handlers be attached
        /// anywhere along the element route where the event is raised.
        /// </summary>
        public static readonly RoutedEvent BeforeViewChangeEvent;
        public static readonly RoutedEvent StyleChangedEvent;
        public static readonly RoutedEvent UserEditingAppointmentEvent;
        public static readonly RoutedEvent UserClosingAppointmentEvent;
        public static readonly RoutedEvent BeforeAppointmentResizeEvent;
        public static readonly RoutedEvent BeforeAppointmentDropEvent;
        public static readonly RoutedEvent BeforeAppointmentSaveEvent;
        public static readonly RoutedEvent UserAddingAppointmentEvent;
        public static readonly RoutedEvent UserDeletingAppointmentEvent;
        public static readonly RoutedEvent AppointmentAddedEvent;
        public static readonly RoutedEvent AppointmentDeletedEvent;
        public static readonly RoutedEvent AppointmentChangedEvent;
        public static readonly RoutedEvent AppointmentRecurrenceStateChangedEvent;
        public static readonly RoutedEvent AppointmentCustomActionEvent;
        public static readonly RoutedEvent ReminderFireEvent;
        public static readonly RoutedEvent ReminderAddedEvent;
        public static readonly RoutedEvent ReminderChangedEvent;
        public static readonly RoutedEvent ReminderSnoozeEvent;
        public static readonly RoutedEvent ReminderRemovedEvent;
        public static readonly RoutedEvent StartChangedEvent;
        public static readonly RoutedEvent EndChangedEvent;
        public static readonly RoutedEvent SelectedDateTimeChangedEvent;
        public static readonly RoutedEvent SelectedAppointmentChangedEvent;
        /// <summary>
        /// Keeping the delegate in a field means the same instance is available for both
        /// subscribing and unsubscribing.
        /// </summary>
        private C1.Schedule.DataSourceItemSynchronizedEventHandler dataSourceItemSynchronizedHandler;
        private bool isGroupUpdatePending;
        private bool isGroupNavigationPending;
        public static readonly DependencyProperty IsGroupedProperty;
        public static readonly DependencyProperty SelectedGroupItemProperty;
        public static readonly DependencyProperty GroupPageSizeProperty;
        public static readonly DependencyProperty CanNavigateNextGroupProperty;
        public static readonly DependencyProperty CanNavigatePreviousGroupProperty;
        public static readonly DependencyProperty IsTotalGroupItemEnabledProperty;
        public static readonly RoutedCommand NavigateToPreviousGroupCommand;
        public static readonly RoutedCommand NavigateToNextGroupCommand;
        public static readonly RoutedCommand HideGroupCommand;
        /// <summary>
        /// Readonly fixes which list object each field refers to for the life of the control; the
        /// contents of the lists can still change.
        /// </summary>
        private readonly DateList boldedDateList;
        private readonly DateList visibleDateList;
        /// <summary>
        /// These fields hold DependencyProperty identifiers, not Style values, so reading the style
        /// itself needs a GetValue call with the stored identifier.
        /// </summary>
        private DependencyProperty activeStyleProperty;
        private DependencyProperty previousStyleProperty;
        private readonly C1ScheduleStorage dataStorage;
        internal readonly C1.Schedule.AppointmentCollection appointments;
        private readonly NestedPropertySetterCollection nestedSetters;
        private bool isApplyingTemplate;
        private bool isStyleChanging;
        private bool isViewChanging;
        private bool isUpdatingSelection;
        private bool isDisposed;
        /// <summary>
        /// A ReadOnlyObservableCollection is a live view over the collection passed to its
        /// constructor: changes made to that collection show through it and raise its change
        /// notifications, but callers holding only the wrapper cannot add or remove items.
        /// </summary>
        private readonly ObservableCollection<C1.Schedule.Reminder> activeReminders;
        private readonly ReadOnlyObservableCollection<C1.Schedule.Reminder> activeRemindersReadOnly;
        private C1SchedulerViewModel viewModel;
        private EventHandler styleChangedHandler;
        private EventHandler viewChangedHandler;
        private bool isThemeApplied;
        public static readonly DependencyProperty TodayBackgroundProperty;
        public static readonly DependencyProperty CurrentTimeBrushProperty;
        public static readonly DependencyProperty ControlBackgroundProperty;
        public static readonly DependencyProperty ControlForegroundProperty;
        public static readonly DependencyProperty AppointmentForegroundProperty;
        public static readonly DependencyProperty AlternatingBackgroundProperty;
        public static readonly DependencyProperty SelectedBackgroundProperty;
        /// <summary>
        /// The new modifier hides Control.BackgroundProperty; code that names
        /// C1Scheduler.BackgroundProperty gets this identifier, while code that names
        /// Control.BackgroundProperty still gets the inherited one, so the two must not be mixed
        /// up.
        /// </summary>
        public static readonly new DependencyProperty BackgroundProperty;
        /// <summary>
        /// A ComponentResourceKey identifies a resource by a type and an id, which lets the
        /// resource be located across assembly boundaries.
        /// </summary>
        public static readonly ComponentResourceKey DefaultThemeKey;
        public static readonly DependencyProperty RequestedThemeProperty;
        public static readonly DependencyProperty ThemeProperty;
        public static readonly DependencyProperty ViewTypeProperty;
        private bool isViewTypeChanging;
        public static readonly DependencyProperty OneDayStyleProperty;
        public static readonly DependencyProperty WorkingWeekStyleProperty;
        public static readonly DependencyProperty WeekStyleProperty;
        public static readonly DependencyProperty TimeLineStyleProperty;
        public static readonly DependencyProperty MonthStyleProperty;
        public static readonly DependencyProperty VisualIntervalTemplateProperty;
        public static readonly DependencyProperty VisualIntervalPanelProperty;
        public static readonly DependencyProperty IntervalAppointmentTemplateProperty;
        public static readonly DependencyProperty GroupHeaderTemplateProperty;
        public static readonly DependencyProperty EditAppointmentTemplateProperty;
        public static readonly DependencyProperty EditRecurrenceTemplateProperty;
        public static readonly DependencyProperty ShowRemindersTemplateProperty;
        public static readonly DependencyProperty SelectFromListTemplateProperty;
        public static readonly DependencyProperty VisualIntervalGroupStylesProperty;
        public static readonly DependencyProperty ViewStyleSelectorProperty;
        private ScrollBar schedulerScrollBar;
        private ScrollBar groupNavigationScrollBar;
        private bool isScrolling;
        private C1.WPF.C1DragHelper dragHelper;
        /// <summary>
        /// A const is a compile-time value, so it cannot be changed per instance or at run time.
        /// </summary>
        private const double dragThreshold = 20d;
        private C1.WPF.C1DragDirection dragDirection;
        private DateTime dragStartTime;
        public static readonly DependencyProperty SettingsProperty;
        public static readonly DependencyProperty CalendarHelperProperty;
        /// <summary>
        /// A DispatcherOperation is what Dispatcher.BeginInvoke returns; holding it lets code check
        /// its Status or Abort it while it is still queued.
        /// </summary>
        private DispatcherOperation pendingOperation;
        private EventHandler settingsChangedHandler;
        public static readonly DependencyProperty DayViewDayHeaderFormatProperty;
        public static readonly DependencyProperty WeekViewDayHeaderFormatProperty;
        public static readonly DependencyProperty MonthViewDayHeaderMonthFormatProperty;
        public static readonly DependencyProperty MonthViewDayHeaderDayFormatProperty;
        public static readonly DependencyProperty MonthViewHeaderFormatProperty;
        public static readonly DependencyProperty TimeFormatProperty;
        private string defaultPreviousAppointmentText;
        private string defaultNextAppointmentText;
        public static readonly DependencyProperty PreviousAppointmentTextProperty;
        public static readonly DependencyProperty NextAppointmentTextProperty;
        public static readonly DependencyProperty EmptyGroupNameProperty;
        /// <summary>
        /// Comparison&lt;T&gt; delegates return a negative, zero or positive int for less, equal or
        /// greater, which is the form List&lt;T&gt;.Sort accepts.
        /// </summary>
        private Comparison<C1.Schedule.Appointment> appointmentComparison;
        private Comparison<C1.Schedule.Status> statusComparison;
        public static readonly DependencyProperty IsDragDropDisabledProperty;
        public static readonly DependencyProperty IsInPlaceEditingDisabledProperty;
        public static readonly DependencyProperty ShowWorkTimeOnlyProperty;
        public static readonly DependencyProperty ShowNavigationPanelsProperty;
        public static readonly DependencyProperty ShowWeekTabsProperty;
        private C1.WPF.C1Window dialogWindow;
        private Window ownerWindow;
        private Window remindersWindow;
        private const string resourcesUri = "pack://application:,,,/C1.WPF.Schedule.4.6.2;component/Resources/";
        private bool isDisposing;
        private const string appointmentDataFormat = "c1sched_appointment";

        [LayoutCategory("Layout")]
        [PropertyDescription("C1Scheduler.AllDayAreaHeight", "Determines the height of All-Day area in a Day View.")]
        [DefaultValue(true)]
        public double AllDayAreaHeight {
            // XAML and bindings call GetValue and SetValue directly and skip this wrapper, so any
            // validation or side effect must live in the property's metadata callbacks, not in the
            // getter or setter.
            get {
                // GetValue returns object, so the value is unboxed here; the stored value has to
                // be a boxed double, or the cast throws InvalidCastException.
                return (double)GetValue(AllDayAreaHeightProperty);
            }
            set {
                // SetValue runs the property's coercion, validation and change callbacks, and it
                // replaces any local value, which also removes a one-way binding set directly on
                // this property.
                SetValue(AllDayAreaHeightProperty, value);
            }
        }
    }
}
