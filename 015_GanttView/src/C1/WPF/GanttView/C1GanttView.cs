/*
 * Holds the public and internal surface of the WPF Gantt control: settings that forward to the
 * inner `_project` and `_schedule` objects, the chart zoom factor, change events, toolbar command
 * dispatch and the sync of grid and chart rows. The zoom setter reads the top tier from
 * `Timescale` and picks a preset from the whole part of the value. It blends toward the next
 * preset by the fractional part and writes units, count, format and min width onto the top tier
 * and then onto every smaller tier. While the control is loading, an assigned zoom is only stored
 * in `_loadingZoomFactor`. Row filtering runs three passes over the grid rows: first each task's
 * own `Visible` flag, then a bottom-up rule for summary rows when a filter is active, then hiding
 * of progress-line rows. The `_loading` and `_updateCount` state, read through `IsUpdating`,
 * decides whether the zoom events are raised.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;
using C1.GanttView;
using C1.WPF.Localization;
using C1.WPF.Schedule;
using C1.WPF.FlexGrid;
namespace C1.WPF.GanttView
{
    public partial class C1GanttView : Control, IDisposable
    {
        #region Private members
        /// <summary>
        /// Gets a value indicating whether old zoom factor should be preserved on assignment
        /// if the new zoom factor falls outside the defined range.
        /// </summary>
        private bool CanPreserveZoomFactorOnAssignment()
        {
            // True only after a zoom has been applied and the stored factor is not negative; a
            // negative `_zoomFactor` is the marker the getter treats as "not yet known".
            return _zoomApplied && _zoomFactor >= 0;
        }
        #endregion //Private members

        #region PublicProperties

        /// <summary>
        /// The valid range is 0 to 11. The whole part selects a preset scale and the fraction
        /// blends toward the next preset, so 3.4 means preset 3 plus 40 percent of the step to
        /// preset 4.
        /// </summary>
        [C1Category("Appearance"),
        RefreshProperties(RefreshProperties.All)
        ]
        public double ChartViewZoomFactor
        {
            get
            {
                // A negative stored factor means no zoom has been worked out yet, so the first
                // chart layout is run before the field is read and returned.
                if (_zoomFactor < 0)
                {
                    Chart_ExecuteFirstLayout();
                }

                return _zoomFactor;
            }
            set
            {
                // At design time an out-of-range value throws with a localized message. At run
                // time it is clamped instead, so 12.5 becomes 11 and -1 becomes 0.
                if (value < 0 || value > 11)
                {
                    if (IsDesignTime)
                    {
                        TimescaleHelper.ThrowArgumentOutOfRange("ChartViewZoomFactor", C1Localizer.GetString("C1.WPF.GanttView.4", "DesignStrings", "ZoomFactorOutOfRange", "The value must be between 0 and 11, inclusively. It will be adjusted at run-time."));
                    }
                    else
                    {
                        if (value > 11)
                            value = 11;
                        else if (value < 0)
                            value = 0;
                    }
                }
                // Assigning the current value returns early, so no tiers are rewritten and neither
                // zoom event fires.
                if (_zoomFactor == value)
                    return;
                // While the control is loading, nothing touches the timescale; the value is only
                // kept in `_loadingZoomFactor`.
                if (!_loading)
                {
                    // Without a top tier the setter leaves `_zoomFactor` unchanged and raises no
                    // event. It returns before the "before" event, so handlers never see a
                    // "before" event without its matching "after" event.
                    ScaleTier tier = Timescale.GetTopTier();
                    if (tier == null)
                    {
                        return;
                    }
                    // Both zoom events are skipped while loading or inside an update batch. The
                    // same `IsUpdating` test guards the "after" event below, so the two stay
                    // paired.
                    if (!IsUpdating)
                        fireUBeforeZoom();
                    // Marks that tier properties are being rewritten by the zoom itself; the flag
                    // is cleared once every tier has been updated.
                    _rewritingTiers = true;
                    // The preset index is the floor of the value, for example 3.4 gives 3 and 11
                    // gives 11. The preset arrays indexed with it must therefore hold at least
                    // twelve entries.
                    int presetIndex = (int)Math.Floor(value);
                    TimescaleLevel[] presets = TimescaleHelper.GetPresetScaleTiers(Timescale.GetTierLevel(tier), CultureInfo);
                    // get the current scale
                    TimescaleLevel option = presets[presetIndex];
                    // Smallest width the top tier's label format needs. It serves as the threshold
                    // for switching to the next preset and as the target when raising the count.
                    double minWidth = TimescaleHelper.GetMinTierWidth(option.Format, this, CultureInfo);

                    // At the last preset there is no next one, so the current preset is reused and
                    // the blend step below adds nothing.
                    TimescaleLevel nextOption = presetIndex < presets.Length - 1 ? presets[presetIndex + 1] : option;


                    // Unit widths of the next preset and of the current preset. The fraction of
                    // the value interpolates linearly between them.
                    double minUnitWidth = TimescaleHelper.GetUnitWidth(nextOption.Units, nextOption.Count, nextOption.Format, this, CultureInfo);
                    double minUnitWidthRun = TimescaleHelper.GetUnitWidth(option.Units, option.Count, option.Format, this, CultureInfo);
                    // For example, with 10 for the current preset, 20 for the next and a value of
                    // 3.4, the blended width is 10 + 0.4 × 10 = 14.
                    double runUnitWidth = minUnitWidthRun + (value - Math.Floor(value)) * (minUnitWidth - minUnitWidthRun);

                    // The tier width is the blended width times the number of days in one tier
                    // unit, truncated to an int. For example, 14 × 7 days for a one-week unit
                    // gives 98.
                    int newMinWidth = (int)(runUnitWidth * TimescaleHelper.GetUnitSpan(option.Units, option.Count).TotalDays);
                    // If the width exceeds twice the format's minimum, the top tier moves on to
                    // the next preset and `presetIndex` advances with it. With a minimum of 40, a
                    // width of 98 > 80 switches.
                    if (newMinWidth > 2 * minWidth)
                    {
                        option = nextOption;
                        presetIndex++;
                        minWidth = TimescaleHelper.GetMinTierWidth(option.Format, this, CultureInfo);
                        newMinWidth = (int)(runUnitWidth * TimescaleHelper.GetUnitSpan(option.Units, option.Count).TotalDays);
                        // After switching, the unit count grows until the tier reaches its minimum
                        // width, capped at 50. With a blended width of 14, a one-day unit and a
                        // minimum of 30, counts 1, 2 and 3 give 14, 28 and 42, stopping at 3.
                        while (newMinWidth < minWidth && option.Count < 50)
                        {
                            option.Count++;
                            newMinWidth = (int)(runUnitWidth * TimescaleHelper.GetUnitSpan(option.Units, option.Count).TotalDays);
                        }
                    }

                    // The chosen preset and width are written onto the live top tier only after
                    // the final preset and count are settled.
                    tier.Units = option.Units;
                    tier.Count = option.Count;
                    tier.Format = option.Format;
                    tier.MinWidth = newMinWidth;

                    // Width of the rewritten top tier in the chart. It bounds every smaller tier
                    // below, so no lower-tier unit is wider than a top-tier unit unless the count
                    // cap is hit.
                    double chartWidth = Chart.ComputeTierWidth(tier);

                    ScaleTier smallerTier;
                    // Walks from the top tier down through each smaller tier until `GetSmaller`
                    // returns null. Each tier takes the preset at the same, possibly advanced,
                    // index from the presets of its own level.
                    for (smallerTier = Timescale.GetSmaller(tier); smallerTier != null; smallerTier = Timescale.GetSmaller(smallerTier))
                    {
                        presets = TimescaleHelper.GetPresetScaleTiers(Timescale.GetTierLevel(smallerTier), CultureInfo);
                        option = presets[presetIndex];
                        smallerTier.Units = option.Units;
                        smallerTier.Count = option.Count;
                        smallerTier.Format = option.Format;
                        smallerTier.MinWidth = TimescaleHelper.GetMinTierWidth(option.Format, this, CultureInfo);

                        // Widens the smaller tier's unit count until its chart width fits within
                        // the top tier's width. It stops at 50 so the loop always ends.
                        while (Chart.ComputeTierWidth(smallerTier) > chartWidth && smallerTier.Count < 50)
                            smallerTier.Count++;
                    }
                    // Clears the rewrite marker and records the new factor. It also sets
                    // `_zoomApplied`, which `CanPreserveZoomFactorOnAssignment` requires, and
                    // clears any pending zoom.
                    _rewritingTiers = false;
                    _zoomFactor = value;
                    _zoomApplied = true;
                    _zoomPending = false;
                    // Chart gradations are refreshed only after all tiers carry their final
                    // settings, so a refresh never sees a half-updated timescale.
                    UpdateChartViewGradations(true);
                    if (!IsUpdating)
                        fireUZoom();
                }
                else
                {
                    // During loading only the requested factor is stored, and the current
                    // `_zoomFactor` is left as it is.
                    _loadingZoomFactor = value;
                }
            }
        }

        /// <summary>
        /// Event is raised after ZoomFactor property value is changed
        /// </summary>
        [C1Category("Behavior")]
        public event EventHandler ZoomFactorChanged
        {
            // The event is backed by a private delegate field that `OnZoomFactorChanged` invokes;
            // the accessors only combine and remove handlers on that field.
            add { _zoomFactorChanged += value; }
            remove { _zoomFactorChanged -= value; }
        }

        /// <summary>
        /// Occurs after ZoomFactor property value is changed.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnZoomFactorChanged(EventArgs e)
        {
            // The delegate field is null when no handler is attached, so the check avoids calling
            // a null delegate.
            if (_zoomFactorChanged != null)
            {
                _zoomFactorChanged(this, e);
            }
        }

        /// <summary>
        /// Raised by the zoom setter after the tiers are rewritten, and only outside loading and
        /// update batches.
        /// </summary>
        void fireUZoom()
        {
            OnZoomFactorChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Event is raised before ZoomFactor property value is changed
        /// </summary>
        [C1Category("Behavior")]
        public event EventHandler BeforeZoomFactorChange
        {
            // Backed by its own delegate field, separate from the "after" event, so handlers can
            // subscribe to either one alone.
            add { _beforeZoomFactorChange += value; }
            remove { _beforeZoomFactorChange -= value; }
        }

        /// <summary>
        /// Occurs before ZoomFactor property value is changed.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnBeforeZoomFactorChange(EventArgs e)
        {
            if (_beforeZoomFactorChange != null)
            {
                _beforeZoomFactorChange(this, e);
            }
        }

        /// <summary>
        /// Raised before any tier is changed, so handlers still see the old timescale settings.
        /// </summary>
        void fireUBeforeZoom()
        {
            OnBeforeZoomFactorChange(System.EventArgs.Empty);
        }

        /// <summary>
        /// Occurs when the selected task index changes.
        /// </summary>
        [C1Category("Behavior")]
        [C1Description("C1GanttView.SelectedIndexChanged", "Occurs when the selected task index changes.")]
        public event EventHandler SelectedIndexChanged
        {
            add { _selectedIndexChanged += value; }
            remove { _selectedIndexChanged -= value; }
        }

        /// <summary>
        /// Occurs when selected index changed.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            if (_selectedIndexChanged != null)
            {
                _selectedIndexChanged(this, e);
            }
        }

        /// <summary>
        /// Refreshes the task command state before raising the event, so handlers see commands that
        /// already match the new selection.
        /// </summary>
        void fireSelectedIndexChanged()
        {
            UpdateTaskCommandsState();
            OnSelectedIndexChanged(System.EventArgs.Empty);
        }
        #endregion

        #region IDataBindingProviding members

        /// <summary>
        /// Gets the collection of bind properties providing bind expressions 
        /// for properties not directly exposed in component.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [C1Category("Data")]
        public NestedPropertySetterCollection NestedSetters
        {
            // Returns the field directly; the collection is never replaced through this property.
            get { return this._nestedSetters; }
        }

        /// <summary>
        /// Gets the C1GanttViewStorage object with information about the component settings
        /// necessary to connect to data source and fill the control with data.
        /// </summary>
        [C1Category("Data")]
        [C1Description("C1GanttView.DataStorage", "The C1GanttViewStorage object.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public C1GanttViewStorage DataStorage
        {
            get { return this._dataStorage; }
        }

        #endregion

        #region Project Properties

        /// <summary>
        /// Gets the collection of tasks associated with the component. 
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.Tasks", "The collection of tasks.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public TaskCollection Tasks
        {
            get
            {
                // Project properties forward straight to `_project`, so any validation or side
                // effect of a change lives there.
                return _project.Tasks;
            }
        }

        /// <summary>
        /// Gets the collection of resources associated with the component. 
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.Resources", "The collection of resources.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ResourceCollection TaskResources
        {
            get
            {
                return _project.Resources;
            }
        }

        /// <summary>
        /// Gets or sets the project summary.
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.ProjectSummary", "The project summary.")]
        public Task ProjectSummary
        {
            get
            {
                return _project.ProjectSummary;
            }
            set
            {
                _project.ProjectSummary = value;
            }
        }

        /// <summary>
        /// Specifies whether the project is scheduled from its start date or from its finish date.
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.ScheduleFrom", "Indicates whether the project is scheduled from its start date or from its finish date.")]
        [DefaultValue(ScheduleFrom.ProjectStartDate)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public ScheduleFrom ScheduleFrom
        {
            get
            {
                return _project.ScheduleFrom;
            }
            set
            {
                _project.ScheduleFrom = value;
            }
        }

        /// <summary>
        /// Specifies the project start date.
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.StartDate", "Specifies the start date of the project.")]
        public DateTime StartDate
        {
            get
            {
                return _project.StartDate;
            }
            set
            {
                // At design time an out-of-range start date falls back to today instead of
                // throwing, so the designer can still load the control. At run time the exception
                // reaches the caller.
                if (IsDesignTime)
                {
                    try
                    {
                        _project.StartDate = value;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
						_project.StartDate = DateTime.Today;
                    }
                }
                else
                {
                    _project.StartDate = value;
                }
            }
        }

        /// <summary>
        /// Specifies the project finish date.
        /// </summary>
        [C1Category("Project")]
        [C1Description("C1GanttView.FinishDate", "Specifies the finish date of the project.")]
        public DateTime FinishDate
        {
            get
            {
                return _project.FinishDate;
            }
            set
            {
                // Same rule as for the start date: a design-time `ArgumentOutOfRangeException`
                // becomes today's date, and at run time it propagates.
                if (IsDesignTime)
                {
                    try
                    {
                        _project.FinishDate = value;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
						_project.FinishDate = DateTime.Today;
                    }
                }
                else
                {
                    _project.FinishDate = value;
                }
            }
        }

        #endregion

        #region Schedule Properties

        /// <summary>
        /// Specifies the format string for date values on the grid view.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.GridDateFormat", "Specifies the format string for date values on the grid view.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string GridDateFormat
        {
            // Schedule properties forward to `_schedule` with no checks here; range rules and
            // change handling belong to that object.
            get { return _schedule.GridDateFormat; }
            set { _schedule.GridDateFormat = value; }
        }

        /// <summary>
        /// Specifies the format string for date values on the chart view.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.ChartDateFormat", "Specifies the format string for date values on the chart view.")]
        [DefaultValue("")]
        [Localizable(true)]
        public string ChartDateFormat
        {
            get { return _schedule.ChartDateFormat; }
            set { _schedule.ChartDateFormat = value; }
        }

        /// <summary>
        /// Gets or sets the first month of the fiscal year.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.FirstMonthOfFY", "The first month of the fiscal year.")]
        [DefaultValue(FirstMonthOfFY.January)]
        [Localizable(true)]
        public FirstMonthOfFY FirstMonthOfFY
        {
            get { return _schedule.FirstMonthOfFY; }
            set { _schedule.FirstMonthOfFY = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating if the fiscal year starts in the same calendar year.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.UseStartingYearForFY", "Indicates if the fiscal year starts in the same calendar year.")]
        [DefaultValue(false)]
        [Localizable(true)]
        public bool UseStartingYearForFY
        {
            get { return _schedule.UseStartingYearForFY; }
            set { _schedule.UseStartingYearForFY = value; }
        }

        /// <summary>
        /// Occurs when value of CultureInfo property is changed.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.CultureInfoChanged", "Occurs when the value of the CultureInfo property changes.")]
        public event EventHandler CultureInfoChanged
        {
            add { _cultureInfoChanged += value; }
            remove { _cultureInfoChanged -= value; }
        }

        /// <summary>
        /// Occurs when CultureInfo property value changed.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnCultureInfoChanged(EventArgs e)
        {
            if (_cultureInfoChanged != null)
            {
                _cultureInfoChanged(this, e);
            }
        }

        /// <summary>
        /// Internal entry point that raises `CultureInfoChanged` with empty arguments for code
        /// outside this part of the class.
        /// </summary>
        internal void RaiseCultureInfoChanged()
        {
            OnCultureInfoChanged(System.EventArgs.Empty);
        }

        /// <summary>
        /// Gets the settings of the default work week.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.DefaultWorkWeek", "Specifies the default work week.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(WorkWeekConverter))]
        public BaseWorkWeek DefaultWorkWeek
        {
            get { return _schedule.DefaultWorkWeek; }
        }

        /// <summary>
        /// Gets or sets a value indicating current culture settings overriding the selected culture settings.
        /// </summary>
        [C1Category("Schedule")]
        [DefaultValue(true)]
        [Localizable(true)]
        [C1Description("C1GanttView.UserCultureOverride", "If true, current user regional settings override the selected culture.")]
        public bool UserCultureOverride
        {
            get { return _schedule.UserCultureOverride; }
            set { _schedule.UserCultureOverride = value; }
        }

        /// <summary>
        /// Gets a collection of custom calendars supported by the component.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.CustomCalendars", "The collection of calendars that identify working times.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CustomCalendarCollection CustomCalendars
        {
            get { return _schedule.CustomCalendars; }
        }

        /// <summary>
        /// Gets the calendar exceptions associated with the default work week.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.CalendarExceptions", "The collection of default calendar exceptions.")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public CalendarExceptionCollection CalendarExceptions
        {
            get { return _schedule.CalendarExceptions; }
        }

        /// <summary>
        /// Specifies the default days off work.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.DefaultDaysOff", "Specifies the default days off work.")]
        [DefaultValue(WeekDays.Weekends)]
        public WeekDays DefaultDaysOff
        {
            get
            {
                return _schedule.DefaultDaysOff;
            }
            set
            {
                _schedule.DefaultDaysOff = value;
            }
        }

        /// <summary>
        /// Specifies the number of working days in a month.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.DaysPerMonth", "Specifies the number of working days in a month.")]
        [DefaultValue(20)]
        public int DaysPerMonth
        {
            get { return _schedule.DaysPerMonth; }
            set
            {
                _schedule.DaysPerMonth = value;
            }
        }

        /// <summary>
        /// Specifies the default day working times.
        /// This property defines the default day working times when a particular day does not has specific times. 
        /// </summary>
        [C1Description("C1GanttView.DefaultWorkingTimes", "Specifies the default day working times.")]
        [C1Category("Schedule")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [TypeConverter(typeof(WorkingTimesConverter))]
        public WorkingTimes DefaultWorkingTimes
        {
            get { return _schedule.DefaultWorkingTimes; }
        }
        /// <summary>
        /// Gets or sets the first working day of the week.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.FirstDayOfWeek", "The first working day of the week.")]
        [DefaultValue(DayofWeek.Default)]
        [Localizable(true)]
        public DayofWeek FirstDayOfWeek
        {
            get { return _schedule.FirstDayOfWeek; }
            set { _schedule.FirstDayOfWeek = value; }
        }

        /// <summary>
        /// Specifies the number of work hours per day.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.HoursPerDay", "Specifies the number of work hours per day.")]
        [DefaultValue(8.0)]
        public double HoursPerDay
        {
            get { return _schedule.HoursPerDay; }
            set { _schedule.HoursPerDay = value; }
        }

        /// <summary>
        /// Specifies the number of work hours per week.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.HoursPerWeek", "Specifies the number of work hours per week.")]
        [DefaultValue(40.0)]
        public double HoursPerWeek
        {
            get { return _schedule.HoursPerWeek; }
            set { _schedule.HoursPerWeek = value; }
        }

        /// <summary>
        /// Gets or sets the culture ID used by the component.
        /// </summary>
        [C1Category("Schedule")]
        [C1Description("C1GanttView.Culture", "Specifies the culture ID used by the component.")]
        [DefaultValue(0)]
        [TypeConverter(typeof(CultureConverter))]
        [Localizable(true)]
        public int Culture
        {
            // The integer culture ID maps onto `_schedule.CultureCode`. `CultureInfo` below is
            // read from the same schedule object, so both always reflect one setting.
            get { return _schedule.CultureCode; }
            set
            { _schedule.CultureCode = value; }
        } //-- Culture

        /// <summary>
        /// Gets the CultureInfo object corresponding to the Culture of the Gantt View control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CultureInfo CultureInfo
        {
            get
            {
                // Used by the zoom setter for preset lists and width measurements, so a culture
                // change affects the widths computed on the next zoom.
                return _schedule.CultureInfo;
            }
        }
        #endregion

        #region Layout Properties

        /// <summary>
        /// Gets or sets a value indicating whether all bar heights will be adapted according to C1GantView Font.
        /// </summary>
        /// <remarks>
        /// If set to true, the bar height is computed according to current C1GantView Font.
        /// </remarks>
        [C1Category("Layout")]
        [C1Description("C1GanttView.BarHeightAdaptive", "Gets or sets whether all bar heights will be adapted according to C1GantView Font.")]
        [DefaultValue(false)]
        public bool AdaptiveBarHeight
        {
            get { return _adaptiveBarHeight; }
            set
            {
                // Bar heights are only recomputed when the flag actually changes; repeating the
                // same value does nothing.
                if (_adaptiveBarHeight != value)
                {
                    _adaptiveBarHeight = value;
                    updateBarHeight(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets the height of main bars.
        /// </summary>
        [C1Category("Layout")]
        [DefaultValue(11.0)]
        public double BarHeight
        {
            get
            {
                // When adaptive, the stored `_barHeight` is ignored and the height is measured
                // from the current font on each read.
                if (this.AdaptiveBarHeight)
                {
                    return MeasureBarHeight(this.FontFamily, this.FontSize, this.FontWeight);
                }
                return _barHeight;
            }
            set
            {
                // The setter still stores `_barHeight` while adaptive mode is on; that stored
                // value is what the getter returns once adaptive mode is turned off.
                if (_barHeight != value)
                {
                    _barHeight = value;
                    updateBarHeight(true);
                }
            }
        }

        #endregion

        #region Options

        /// <summary>
        /// Gets the C1GanttView.Options property.
        /// </summary>
        [C1Category("Appearance")]
        [C1Description("C1GanttView.Options", "Gets C1GanttView options.")]
        [TypeConverter(typeof(Options.OptionsConverter))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [XmlElement(ElementName = "options")]
        public Options Options
        {
            get { return _options; }
        }

        #endregion  //Options

        #region Appearance Properties
        [C1Category("Appearance")]
        [DefaultValue(true)]
        public bool ShowLinks
        {
            get { return _showLinks; }
            set
            {
                if (_showLinks != value)
                {
                    _showLinks = value;
                    // Links are redrawn only when the flag changes value.
                    UpdateLinks();
                }
            }
        }
        #endregion //

        #region Internal Properties
        /// <summary>
        /// Internal state flags are plain field wrappers with no side effects; other parts of the
        /// control set and read them to coordinate sorting, grouping, filtering and selection.
        /// </summary>
        internal bool IsSortApplied
        {
            get { return _sortApplied; }
            set { _sortApplied = value; }
        }
        internal bool IsGroupApplied
        {
            get { return _groupApplied; }
            set { _groupApplied = value; }
        }
        internal bool Sorting => _sorting;
        internal bool IsLoading
        {
            // Read-only view of `_loading`. Header sync is skipped while it is set, and
            // `IsUpdating` includes it.
            get { return _loading; }
        }
        internal bool IsFilterPending
        {
            get { return _filterPending; }
            set { _filterPending = value; }
        }
        internal bool IsUpdatingSelection
        {
            get { return _updatingSelection; }
            set { _updatingSelection = value; }
        }
        internal bool IsDesignTime
        {
            // Evaluated on every access rather than cached.
            get { return PlatformIndependent.IsInDesignMode(this); }
        }
        internal GridView Grid
        {
            get { return this._elementGridView; }
        }

        internal GanttChartView Chart
        {
            get { return this._elementGanttChartView; }
        }
        internal int PendingRowIndex
        {
            get { return _pendingRowIndex; }
            set { _pendingRowIndex = value; }
        }

        /// <summary>
        /// Created lazily on first access. Because creation happens only while the field is null,
        /// `SelectedTaskChanged` is subscribed exactly once.
        /// </summary>
        internal RowHeightSync LayoutHelper
        {
            get
            {
                if (_layoutHelper == null)
                {
                    _layoutHelper = new RowHeightSync(this);
                    _layoutHelper.SelectedTaskChanged += OnSelectedTaskChanged;
                }
                return _layoutHelper;
            }
        }

        internal double DefaultHeaderHeight
        {
            get
            {
                // Minimum header row height. `SyncHeaderRowHeights` never sets a header shorter
                // than this.
                return 24.0;
            }
        }

        internal Brush BarBrush
        {
            get { return this._barBrush; }
        }
        internal ProjectSettings ProjectLayout
        {
            get { return this._project.ProjectLayout; }
        }
        #endregion //Internal Properties

        #region Interface implementation

        #region Toolbar Button Click

        /// <summary>
        /// Causes the GanttView's MainToolbar's command for the given button to be invoked.
        /// </summary>
        public void ClickButton(CommandButton button)
        {
            // Without a main toolbar nothing happens. Otherwise each listed button runs one
            // command of the toolbar's view model with this control as the parameter, and enum
            // values with no case do nothing.
            if(_elementMainToolBar!=null)
            {
                ToolBarViewModel _toolbarViewModel = _elementMainToolBar.DataContext as ToolBarViewModel;
                switch (button)
                {
                    case CommandButton.LoadFromXml:
                        _toolbarViewModel.LoadCommand.Execute(this);
                        break;
                    case CommandButton.SaveAsXml:
                        _toolbarViewModel.SaveCommand.Execute(this);
                        break;
                    case CommandButton.GridColumns:
                        _toolbarViewModel.ShowGridColumnsDialogCommand.Execute(this);
                        break;
                    case CommandButton.MoveTaskUp:
                        _toolbarViewModel.MoveTaskUpCommand.Execute(this);
                        break;
                    case CommandButton.MoveTaskDown:
                        _toolbarViewModel.MoveTaskDownCommand.Execute(this);
                        break;
                    case CommandButton.TaskInfo:
                        _toolbarViewModel.ShowTaskInfoDialogCommand.Execute(this);
                        break;
                    case CommandButton.AddTask:
                        _toolbarViewModel.AddTaskCommand.Execute(this);
                        break;
                    case CommandButton.AddBlankRow:
                        _toolbarViewModel.AddBlankRowCommand.Execute(this);
                        break;
                    case CommandButton.DeleteTask:
                        _toolbarViewModel.DeleteTaskCommand.Execute(this);
                        break;
                    case CommandButton.ProjectInfo:
                        _toolbarViewModel.ShowProjectInfoDialogCommand.Execute(this);
                        break;
                    case CommandButton.WorkingTime:
                        _toolbarViewModel.ShowWorkingTimeDialogCommand.Execute(this);
                        break;
                    case CommandButton.Resources:
                        _toolbarViewModel.ShowResourceDialogCommand.Execute(this);
                        break;
                    case CommandButton.Timescale:
                        _toolbarViewModel.ShowTimescaleDialogCommand.Execute(this);
                        break;
                    case CommandButton.BarStyles:
                        _toolbarViewModel.ShowBarStylesDialogCommand.Execute(this);
                        break;
                    case CommandButton.ProgressLines:
                        _toolbarViewModel.ShowProgressLineDialogCommand.Execute(this);
                        break;
                    case CommandButton.ScrollToTask:
                        _toolbarViewModel.ScrollToTaskCommand.Execute(this);
                        break;
                    case CommandButton.Zoom:
                        _toolbarViewModel.ShowZoomDialogCommand.Execute(this);
                        break;
                    case CommandButton.ZoomEntireProject:
                        _toolbarViewModel.ZoomEntireProjectCommand.Execute(this);
                        break;
                    case CommandButton.ZoomSelectedTask:
                        _toolbarViewModel.ZoomSelectedTaskCommand.Execute(this);
                        break;
                    case CommandButton.ZoomIn:
                        _toolbarViewModel.ZoomInCommand.Execute(this);
                        break;
                    case CommandButton.ZoomOut:
                        _toolbarViewModel.ZoomOutCommand.Execute(this);
                        break;
                    case CommandButton.Print:
                        _toolbarViewModel.PrintCommand.Execute(this);
                        break;
                    case CommandButton.AddSummaryTask:
                        _toolbarViewModel.AddSummaryTask.Execute(this);
                        break;
                    case CommandButton.Outdent:
                        _toolbarViewModel.OutdentTaskCommand.Execute(this);
                        break;
                    case CommandButton.Indent:
                        _toolbarViewModel.IndentTaskCommand.Execute(this);
                        break;
                    case CommandButton.ShowProjectSummary:
                        _toolbarViewModel.ShowProjectSummary.Execute(this);
                        break;
                    case CommandButton.Group:
                        _toolbarViewModel.ShowGroupByCommand.Execute(this);
                        break;
                    case CommandButton.NoFilter:
                        _toolbarViewModel.NoFilterCommand.Execute(this);
                        break;
                    case CommandButton.CompletedTasksFilter:
                        _toolbarViewModel.FilterByCompletedTasksCommand.Execute(this);
                        break;
                    case CommandButton.DateRangeFilter:
                        _toolbarViewModel.FilterByDateRangeCommand.Execute(this);
                        break;
                    case CommandButton.IncompleteTasksFilter:
                        _toolbarViewModel.FilterByIncompleteTasksCommand.Execute(this);
                        break;
                    case CommandButton.LateTasksFilter:
                        _toolbarViewModel.FilterByLateTasksCommand.Execute(this);
                        break;
                    case CommandButton.MilestonesFilter:
                        _toolbarViewModel.FilterByMilestoneTasksCommand.Execute(this);
                        break;
                    case CommandButton.SummaryTasksFilter:
                        _toolbarViewModel.FilterBySummaryTasksCommand.Execute(this);
                        break;
                    case CommandButton.TasksWithDurationOnlyFilter:
                        _toolbarViewModel.FilterByDurationOnlyTasksCommand.Execute(this);
                        break;
                    case CommandButton.UsingResourceFilter:
                        _toolbarViewModel.FilterByUsingResourceCommand.Execute(this);
                        break;
                    case CommandButton.AdvancedFilter:
                        _toolbarViewModel.ShowAdvancedFilterCommand.Execute(this);
                        break;
                    case CommandButton.MoreFilters:
                        _toolbarViewModel.ShowMoreFiltersCommand.Execute(this);
                        break;
                    case CommandButton.ShowRelatedSummaryTasks:
                        _toolbarViewModel.ShowRelatedSummaryRowsCommand.Execute(this);
                        break;
                    case CommandButton.SortByName:
                        _toolbarViewModel.SortByNameCommand.Execute(this);
                        break;
                    case CommandButton.SortByStartDate:
                        _toolbarViewModel.SortByStartCommand.Execute(this);
                        break;
                    case CommandButton.SortByFinishDate:
                        _toolbarViewModel.SortByFinishCommand.Execute(this);
                        break;
                    case CommandButton.SortByDuration:
                        _toolbarViewModel.SortByDurationCommand.Execute(this);
                        break;
                    case CommandButton.RemoveSort:
                        _toolbarViewModel.NoSortCommand.Execute(this);
                        break;
                    case CommandButton.SortBy:
                        _toolbarViewModel.ShowSortDialogCommand.Execute(this);
                        break;
                    case CommandButton.Undo:
                        _toolbarViewModel.UndoCommand.Execute(this);
                        break;
                    case CommandButton.Redo:
                        _toolbarViewModel.RedoCommand.Execute(this);
                        break;
                    case CommandButton.FieldStyles:
                        _toolbarViewModel.ShowFieldStylesDialogCommand.Execute(this);
                        break;
                    case CommandButton.Import:
                        _toolbarViewModel.ImportCommand.Execute(this);
                        break;
                    case CommandButton.Export:
                        _toolbarViewModel.ExportCommand.Execute(this);
                        break;
                }
            }
        }
        #endregion

        #region Undo/Redo
        /// <summary>
        /// Clears UndoStack and RedoStack.
        /// </summary>
        public void ClearUndoRedo()
        {
            // Both stacks are emptied first, then the toolbar's undo and redo commands are marked
            // as not executable so the buttons match the empty stacks.
            UndoStack.Clear();
            RedoStack.Clear();
            if (_elementMainToolBar != null)
            {
                ToolBarViewModel _toolbarViewModel = _elementMainToolBar.DataContext as ToolBarViewModel;
                if (_toolbarViewModel != null)
                {
                    (_toolbarViewModel.RedoCommand as RelayCommand).CanExecuteb = false;
                    (_toolbarViewModel.UndoCommand as RelayCommand).CanExecuteb = false;
                }
            }
        }


        #endregion //Undo/Redo

        #endregion //Interface implementation

        #region Internal methods
        /// <summary>
        /// Synchronizes the column header heights of the grid and the chart.
        /// </summary>
        internal void SyncHeaders()
        {
            // Kept as a thin alias so callers can request a header sync without knowing the
            // row-height details.
            SyncHeaderRowHeights();
        }
        /// <summary>
        /// Sets the header row height of the grid and the chart. Does nothing while loading.
        /// </summary>
        internal void SyncHeaderRowHeights()
        {
            if (!IsLoading)
            {
                // The shared height is the larger of the chart's computed header height and 24.
                // For example, 18 gives 24 and 40 gives 40. Row 0 of both headers gets the same
                // value so the grid and chart headers line up.
                double headerHeight = Math.Max(_elementGanttChartView.UpdateVisibilityAndHeight(), DefaultHeaderHeight);
                _elementGanttChartView.ColumnHeaders.Rows[0].Height = headerHeight;
                _elementGridView.ColumnHeaders.Rows[0].Height = headerHeight;
            }
        }
        internal double MeasureBarHeight(FontFamily font, double emSize, FontWeight weight)
        {
            // Measures an empty `TextBlock` with unlimited space, once with default font settings
            // and once with the given font. This yields the line height for each.
            Size standardSize = new Size(double.PositiveInfinity, double.PositiveInfinity);
            TextBlock measure = new TextBlock();
            measure.Measure(standardSize);
            double sizeStandard = measure.DesiredSize.Height;
            measure.FontFamily = font;
            measure.FontSize = emSize;
            measure.FontWeight = weight;
            measure.Measure(standardSize);
            // The base height of 11 is scaled by the ratio of the two line heights. For example, a
            // default height of 16 and a given-font height of 24 give 24 / 16 × 11 = 16.5.
            return (measure.DesiredSize.Height / sizeStandard) * 11.0;
        }
        internal bool IsUpdating
        {
            // True while loading or while `_updateCount` is non-zero. Zoom events are suppressed
            // whenever it is true.
            get { return _loading || (_updateCount != 0); }
        }

        internal void ApplyRowVisibilityFilter()
        {
            // First pass: each row takes its task's own `Visible` flag. Rows whose data item is
            // not a `BaseTask` are left untouched.
            RowCollection rows = _elementGridView.Rows;
            for (int i = 0; i < rows.Count; i++)
            {
                BaseTask task = rows[i].DataItem as BaseTask;
                if (task != null)
                    ShowRow(i, task.Visible);
            }
            FilterDefinition definition = this.FilterDefinition;
            // The second pass runs only when a filter is active. It walks from the last row up, so
            // where subtasks sit below their summary, a nested summary's row is settled before its
            // parent reads it.
            if (definition.CurrentFilter != null)
            {   /* filter rows not forced to be visible */
                for (int row = rows.Count - 1; row >= 0; --row)
                {
                    Row rw = rows[row];
                    BaseTask task = rw.DataItem as BaseTask;
                    if (task != null)
                    {
                        bool visible = rw.Visible;
                        // "Show Related Summary Tasks"
                        if (task.Summary && task.Subtasks.Count > 0) // task is a summary task
                        {
                            // A summary row is reconsidered when its task failed the filter or is
                            // a `SummaryTask2`. Such a row is shown only if at least one child
                            // task or child row is visible, and then only when related summary
                            // rows are requested or the task is a `SummaryTask2` or `BlankTask`.
                            // Otherwise the row is hidden.
                            if (!task.Visible || task is SummaryTask2)
                            {   /* summary task does not match filter or is an explicitly visible summary task */
                                bool overrideFilter = false;
                                if (definition.ShowRelatedSummaryRows || task is SummaryTask2 || task is BlankTask)
                                {
                                    foreach (BaseTask child in task.Subtasks)
                                    {
                                        // Child rows are looked up by task, and the visibility of
                                        // a child's row counts as much as the child task's own
                                        // flag.
                                        int childRow = GetTaskRow(child);
                                        if (child.Visible || rows[childRow].Visible)
                                        {
                                            overrideFilter = true;
                                            break;
                                        }
                                    }
                                }
                                visible = overrideFilter;
                            }
                        }
                        // Rows that are not reconsidered summaries get back the visibility they
                        // already had from the first pass.
                        ShowRow(row, visible);
                    }
                }
            }

            /*  hide progress lines and its content */
            for (int row = 0; row < rows.Count; ++row)
            {
                Row rw = rows[row];
                BaseTask task = rw.DataItem as BaseTask;
                if (task != null && rw.Visible)
                {
                    ShowRow(row, !task.IsProgressLine);
                }
            }
        }
        #endregion //Internal methods
    }

}
