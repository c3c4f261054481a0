/*
 * Supplies one-way WPF binding converters for media-player displays, a two-way converter between
 * TimeSpan and seconds, a control that renders a DataTemplate and hands it the control's own
 * DataContext, and a RangeBase slider that jumps to the point that is tapped or dragged. The
 * slider keeps a pending value, _possibleValue, that drag gestures update live. That value is
 * written to Value only when a tap or a drag completes, so Value changes once per gesture.
 * UpdateParts turns the pending value into star widths for two template columns, so the filled
 * part of the track follows the pointer. The slider's visual state follows IsEnabled, IsMouseOver
 * and ForceMouseOver.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Globalization;

namespace C1.WPF.MediaPlayer
{
	public class HoursMinutesSecondsConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed TimeSpan; unboxing anything else throws
			// InvalidCastException.
			var ts = (TimeSpan)value;
			// Hours come from Math.Floor(TotalHours) rather than Hours, so spans longer than a day
			// keep counting up: 1 day 2 h 3 min 4 s gives TotalHours 26.05 and formats as
			// "26:03:04".
			return string.Format(CultureInfo.CurrentCulture, "{0:00}:{1:00}:{2:00}", Math.Floor(ts.TotalHours), ts.Minutes, ts.Seconds);
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// One-way only; a two-way binding that writes back through this converter throws.
			throw new NotSupportedException();
		}
	}

	public class ToVisibilityConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed bool; Collapsed removes the element from layout instead of
			// only hiding it.
			return (bool)value ? Visibility.Visible : Visibility.Collapsed;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class InverseToVisibilityConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Mirror of ToVisibilityConverter: true collapses the element and false shows it.
			return (bool)value ? Visibility.Collapsed : Visibility.Visible;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class InverseToOpacityConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// true gives 0 (fully transparent) and false gives 1. Unlike Collapsed, the element
			// keeps its place in layout.
			return (bool)value ? 0d : 1d;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class FallbackConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only null is replaced by ConverterParameter; any other value, including an empty
			// string, passes through unchanged.
			return value ?? parameter;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class TemplateControl : UserControl
	{
		/// <summary>
		/// The constructor binds this private property to the control's own DataContext, so it
		/// always holds the current data object for the template.
		/// </summary>
		private static readonly DependencyProperty MyPropertyProperty =
			DependencyProperty.Register("MyProperty", typeof(object), typeof(TemplateControl), null);

		private object MyProperty
		{
			get { return GetValue(MyPropertyProperty); }
			set { SetValue(MyPropertyProperty, value); }
		}

		public static readonly DependencyProperty DataTemplateProperty =
					DependencyProperty.Register("DataTemplate", typeof(DataTemplate), typeof(TemplateControl),
					new PropertyMetadata(new PropertyChangedCallback(DataTemplateChanged))
					);
        public DataTemplate DataTemplate
		{
			get { return (DataTemplate)GetValue(DataTemplateProperty); }
			set { SetValue(DataTemplateProperty, value); }
		}

		public TemplateControl()
		{
			var contentPresenter = new ContentPresenter();
			Content = contentPresenter;
			// A Binding with no Path and no Source binds to the DataContext itself.
			BindingOperations.SetBinding(this, MyPropertyProperty, new Binding());
			// LayoutUpdated is raised after every layout pass, so the template root's DataContext
			// is set again each time the layout changes, including after the template is replaced.
			LayoutUpdated += (s, e) =>
			{
				if (VisualTreeHelper.GetChildrenCount(contentPresenter) > 0)
				{
					// The element built from the DataTemplate is the presenter's first visual
					// child; if it is not a FrameworkElement, nothing is assigned.
					var imageView = VisualTreeHelper.GetChild(contentPresenter, 0) as FrameworkElement;
                    if (imageView != null)
                    {
                        imageView.DataContext = MyProperty;
                    }
				}
			};
		}

		/// <summary>
		/// A null template is ignored, so clearing DataTemplate leaves the previous template in
		/// place. The cast to ContentPresenter depends on the constructor having set Content.
		/// </summary>
		static void DataTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var template = (DataTemplate)e.NewValue;
			if (template != null)
				((ContentPresenter)((TemplateControl)d).Content).ContentTemplate = template;
        }
	}

    /// <summary>
    /// Defines a slider that moves its value to the clicked or dragged point.
    /// </summary>
    [TemplatePart(Name = FullColumnDefinitionElementName, Type = typeof(System.Windows.Controls.ColumnDefinition))]
    [TemplatePart(Name = EmptyColumnDefinitionElementName, Type = typeof(System.Windows.Controls.ColumnDefinition))]
    [TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
    [TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
    public class C1MoveToPointSlider : RangeBase
    {
        /// <summary>
        /// Initializes static members of the <see cref="C1MoveToPointSlider"/> class.
        /// </summary>
        static C1MoveToPointSlider()
        {
            // A change to ForceMouseOver refreshes the visual state through
            // OnForceMouseOverPropertyChanged.
            ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1MoveToPointSlider),
                new PropertyMetadata(OnForceMouseOverPropertyChanged));
            // Makes WPF look up the theme style keyed by this type instead of by RangeBase.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1MoveToPointSlider), new FrameworkPropertyMetadata(typeof(C1MoveToPointSlider)));
        }

        /// <summary>
        /// Gates IsMouseOverChanged. It starts true, so the event is raised.
        /// </summary>
        private bool _initBehav = true;
        /// <summary>
        /// The value the fill shows. During a drag it runs ahead of Value; a tap or drag completion
        /// copies it into Value.
        /// </summary>
        private double _possibleValue;
        /// <summary>
        /// True from DragStarted to DragCompleted. While it is set, OnValueChanged leaves
        /// _possibleValue alone, so Value changes coming from bindings do not pull the fill away
        /// from the pointer.
        /// </summary>
        private bool _isDrag;
        /// <summary>
        /// Reset to false when a required template part is missing.
        /// </summary>
        internal bool _isLoaded;
        internal System.Windows.Controls.ColumnDefinition _elementFullColumnDefinition;
        internal const string FullColumnDefinitionElementName = "FullColumnDefinition";
        internal System.Windows.Controls.ColumnDefinition _elementEmptyColumnDefinition;
        internal const string EmptyColumnDefinitionElementName = "EmptyColumnDefinition";

        /// <summary>
        /// Initializes a new instance of the <see cref="C1MoveToPointSlider"/> class.
        /// </summary>
        public C1MoveToPointSlider()
        {
            Loaded += OnLoaded;
            IsEnabledChanged += OnIsEnabledChanged;
            // Gesture handlers are attached in the constructor, before any template is applied.
            InitBehaviors();
        }

        /// <summary>
        /// An event that lets you know when parts of a template has been applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Collects errors from both part lookups. A non-empty result means the template is
            // rejected.
            string errorMessage = string.Empty;

            base.OnApplyTemplate();
            _isLoaded = true;

            _elementFullColumnDefinition = GetTemplateChild<System.Windows.Controls.ColumnDefinition>(FullColumnDefinitionElementName, true, ref errorMessage);

            _elementEmptyColumnDefinition = GetTemplateChild<System.Windows.Controls.ColumnDefinition>(EmptyColumnDefinitionElementName, true, ref errorMessage);

            if (!string.IsNullOrEmpty(errorMessage))
            {
                // Without a template the method returns quietly. In design mode a missing part is
                // tolerated. At run time it throws.
                _isLoaded = false;
                if (Template == null)
                {
                    return;
                }

                if (!PlatformIndependent.IsInDesignMode(this))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1MoveToPointSlider.\nDetails: {0}", errorMessage));
                }
            }
            else
            {
                // The state is snapped without transitions because the template has only just been
                // applied.
                ChangeVisualStateCommon(false);
                UpdateParts();
            }
        }

        /// <summary>
        /// Handles the change in the core's state based on value changes.
        /// </summary>
        /// <param name="oldMinimum">Old minimum value.</param>
        /// <param name="newMinimum">New minimum value.</param>
        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            UpdateParts();
        }

        /// <summary>
        /// Handles the change in the core's state based on value changes.
        /// </summary>
        /// <param name="oldMaximum">Old maximum value.</param>
        /// <param name="newMaximum">New maximum value.</param>
        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            UpdateParts();
        }

        /// <summary>
        /// Handles the change in the core's state based on value changes.
        /// </summary>
        /// <param name="oldValue">Old core's state.</param>
        /// <param name="newValue">New core's state.</param>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);
            if (!_isDrag)
            {
                _possibleValue = newValue;
            }

            UpdateParts();
        }

        private void InitBehaviors()
        {
            // Both axes are tracked, but GetValue reads only the X position.
            var drag = new C1DragHelper(this, C1DragHelperMode.Vertical | C1DragHelperMode.Horizontal, 1.0, true, false, false, false);
            drag.DragStarted += DragStartedHandler;
            drag.DragDelta += DragDeltaHandler;
            drag.DragCompleted += DragCompletedHandler;

            var tap = new C1TapHelper(this, false);
            tap.Tapped += TapHandler;
        }

        /// <summary>
        /// The column widths are star values in proportion to the value range. With Minimum 0,
        /// Maximum 100 and a pending value of 30, the widths are 30* and 70*, so 30% of the track
        /// is filled. When Minimum equals Maximum, empty is forced to 1.
        /// </summary>
        private void UpdateParts()
        {
            if (_elementFullColumnDefinition != null)
            {
                _elementFullColumnDefinition.Width = new GridLength(_possibleValue - Minimum, GridUnitType.Star);
            }

            var empty = Minimum == Maximum ? 1.0 : Maximum - _possibleValue;
            if (_elementEmptyColumnDefinition != null)
            {
                _elementEmptyColumnDefinition.Width = new GridLength(empty, GridUnitType.Star);
            }
        }

        /// <summary>
        /// A tap moves the value in one step: compute the value under the pointer, then commit it.
        /// </summary>
        private void TapHandler(object sender, C1TappedEventArgs e)
        {
            GetValue(e);
            Value = _possibleValue;
        }

        private void DragStartedHandler(object sender, C1DragStartedEventArgs e)
        {
            _isDrag = true;
        }

        private void DragDeltaHandler(object sender, C1DragDeltaEventArgs e)
        {
            // Only the fill moves while dragging; Value stays unchanged until DragCompletedHandler
            // runs.
            GetValue(e);
            UpdateParts();
        }

        private void DragCompletedHandler(object sender, C1DragCompletedEventArgs e)
        {
            _isDrag = false;
            // The drag commits its last pending value, which raises OnValueChanged once for the
            // whole gesture.
            Value = _possibleValue;
        }

        /// <summary>
        /// Maps the pointer's X position linearly across ActualWidth onto the range. With Minimum
        /// 0, Maximum 200 and a width of 400, X = 100 gives 50. Out-of-bounds pointers are clamped:
        /// X = -20 gives -10, which becomes Minimum.
        /// </summary>
        private void GetValue(C1InputEventArgs e)
        {
            var p = e.GetPosition(this);
            _possibleValue = Minimum + (Maximum - Minimum) * p.X / ActualWidth;
            _possibleValue = _possibleValue > Maximum ? Maximum : _possibleValue;
            _possibleValue = _possibleValue < Minimum ? Minimum : _possibleValue;
        }

        #region ChangeVisualState

        /// <summary>
        /// Changes the control's visual state(s).
        /// </summary>
        /// <param name="useTransitions">
        /// True to use transitions when updating the visual state, false to
        /// snap directly to the new visual state.
        /// </param>
        protected void ChangeVisualStateCommon(bool useTransitions)
        {
            // Disabled takes priority over hover. ForceMouseOver shows the MouseOver state even
            // when the pointer is elsewhere.
            if (IsEnabled)
            {
                if (!IsMouseOver && !ForceMouseOver)
                {
                    VisualStateHelper.GoToState(this, "Normal", useTransitions);
                }
                else
                {
                    VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
                }
            }
            else
            {
                VisualStateHelper.GoToState(this, "Disabled", useTransitions);
            }
        }

        /// <summary>
        /// Occurs when the IsMouseOver value has been changed.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;

        private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var con = d as C1MoveToPointSlider;

            // Fire the IsMouseOverChanged event before changing the visual state since
            // people handling this event may want to know a changing mouse over state
            // before new visual states are activated.
            if (con.IsMouseOverChanged != null && con._initBehav)
            {
                con.IsMouseOverChanged(con, new PropertyChangedEventArgs<bool>()
                {
                    OldValue = (bool)e.OldValue,
                    NewValue = (bool)e.NewValue
                });
            }

            // The state change uses transitions because this runs in response to live pointer
            // movement.
            con.ChangeVisualStateCommon(true);
        }

        /// <summary>
        /// Internal, so other code in this assembly can hold the hover look, for example while a
        /// related element is active.
        /// </summary>
        internal static readonly DependencyProperty ForceMouseOverProperty;
        internal bool ForceMouseOver
        {
            get { return (bool)GetValue(ForceMouseOverProperty); }
            set { SetValue(ForceMouseOverProperty, value); }
        }

        private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as C1MoveToPointSlider).ChangeVisualStateCommon(true);
        }
        #endregion

        #region GetTempleatePart

        /// <summary>
        /// Looks up a named part. The verification helper reports problems through message, and the
        /// `as` cast returns null when the part has the wrong type.
        /// </summary>
        private T GetTemplateChild<T>(string name, bool required, ref string message) where T : class
        {
            var element = GetTemplateChild(name);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", name, element, required, ref message);
            return element as T;
        }

        /// <summary>
        /// Searches only fe's own Resources dictionary, not inherited resources.
        /// </summary>
        private static T GetResource<T>(FrameworkElement fe, string name, bool required, ref string message) where T : class
        {
            var resource = fe.Resources[name];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", name, resource, required, ref message);
            return resource as T;
        }

        /// <summary>
        /// Shortcut for the common case of fetching a Storyboard.
        /// </summary>
        private static System.Windows.Media.Animation.Storyboard GetResource(FrameworkElement fe, string name, bool required, ref string message)
        {
            return GetResource<System.Windows.Media.Animation.Storyboard>(fe, name, required, ref message);
        }
        #endregion

        #region System behavior

        /// <summary>
        /// The handler of the <see cref="OnPropertyChanged"/> event that lets you know when a control state property has been altered.
        /// </summary>
        /// <param name="e">Event arguments sent through from the system to indicate the change.</param>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            // IsMouseOverProperty belongs to UIElement and has no callback here, so its changes
            // are caught in this override and routed to OnIsMouseOverPropertyChanged.
            if (e.Property == IsMouseOverProperty)
            {
                OnIsMouseOverPropertyChanged(this, e);
                return;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The state is snapped without transitions because the control is only now shown.
            ChangeVisualStateCommon(false);
        }

        private void OnIsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ChangeVisualStateCommon(true);
        }
        #endregion
    }

    /// <summary>
    /// Two-way: it exposes a TimeSpan as a double number of seconds, for example so it can bind to
    /// a slider's Value.
    /// </summary>
    public class TimeSpanConverter : IValueConverter
	{
		object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ((TimeSpan)value).TotalSeconds;
		}
		object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Expects a boxed double. For example, 90.5 becomes 00:01:30.5.
			return TimeSpan.FromSeconds((double)value);
		}
	}
}
