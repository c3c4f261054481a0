/*
 * Backs a working-time editor dialog for a Gantt view. It loads a default calendar plus clones of
 * the project's custom calendars into Calendars, lets the user edit each calendar's work weeks,
 * per-day working times and exceptions, and writes everything back only in Apply. Selection flows
 * downward: SelectedCalendar picks its first work week and first exception,
 * DayWorkingTimeItemsSource rebuilds the seven day entries and selects Sunday's times, and each
 * selection retargets the two WorkingTimeEditor controls and the move commands' enabled state.
 * Setting SelectedDate recomputes the Header, Footer and five interval strings that preview that
 * day. Apply first validates every calendar and goes to the first invalid item, and only then
 * updates the shared CalendarSource and closes.
 */
using C1.GanttView;
using C1.WPF;
using C1.WPF.GanttView;
using C1.WPF.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalendarException = C1.GanttView.CalendarException;
using WorkWeek = C1.GanttView.WorkWeek;
using CustomCalendar = C1.GanttView.CustomCalendar;
using DayWorkingTimes = C1.GanttView.DayWorkingTimes;
using WorkWeekCollection = C1.GanttView.WorkWeekCollection;
using CalendarExceptionCollection = C1.GanttView.CalendarExceptionCollection;
using DayTimesKind = C1.WPF.GanttView.DayTimesKind;
using ExceptionLimitedBy = C1.WPF.GanttView.ExceptionLimitedBy;

/// <summary>
/// Derives from EditorViewModelBase, which supplies _ganttView, OnPropertyChanged, CloseCommand and
/// the Apply and TryCloseDropDowns members overridden at the end.
/// </summary>
internal class CalendarEditorViewModel : EditorViewModelBase
{
	/// <summary>
	/// The constructor creates all eleven commands once. The move commands' IsEnabled is recomputed
	/// in SelectedWorkWeek and SelectedCalendarException, and the manage command's in
	/// UpdataCalendars.
	/// </summary>
	private RelayCommand _moveWorkWeekUpCommand;
	private RelayCommand _moveWorkWeekDownCommand;
	private RelayCommand _addWorkWeekCommand;
	private RelayCommand _removeWorkWeekCommand;
	private RelayCommand _moveCalendarExceptionUpCommand;
	private RelayCommand _moveCalendarExceptionDownCommand;
	private RelayCommand _addCalendarExceptionCommand;
	private RelayCommand _removeCalendarExceptionCommand;
	private RelayCommand _showNewCalendarDialogCommand;
	private RelayCommand _showManagerCalendarDialogCommand;
	private RelayCommand _showRecurrenceDialogCommand;

	/// <summary>
	/// The selected exception of SelectedCalendar, or null when that calendar has none. The bound
	/// getters fall back to defaults on null, but the setters that dereference it need an exception
	/// to be selected.
	/// </summary>
	private CalendarException _currentException = null;

	/// <summary>
	/// Set by the view through CurrentDayWorkingTimesIndex and read only by SetWeekWorkingTime,
	/// where it decides whether default times are copied into the day.
	/// </summary>
	private int _currentDayWorkingTimesIndex = 0;
	/// <summary>
	/// Preview text for up to five working intervals of SelectedDate. Each is "From-To" in short
	/// time format, or null when the interval is empty or the day is nonworking. ChangeText fills
	/// them together with _header and _footer.
	/// </summary>
	private string _intervalOne;
	private string _intervalTwo;
	private string _intervalThree;
	private string _intervalFour;
	private string _intervalFive;
	private string _header;
	private string _footer;
	private CustomCalendar _currentCalendar;
	private WorkWeek _currentWorkWeek;
	private DayWorkingTimes _currentDayWorkingTimes;

	/// <summary>
	/// Built from the Gantt view. The constructor reads its custom calendars, and Apply writes the
	/// default work week, the exceptions and the custom calendars back into it.
	/// </summary>
	private CalendarSource _proj;
	/// <summary>
	/// Entry 0 is the default calendar, and UpdataCalendars keeps it across reloads. The entries
	/// after it come from calling Clone on each of the source's custom calendars, and Apply puts
	/// them back into _proj.
	/// </summary>
	private BindingList<CustomCalendar> _calendars;

	private int _tabSelectedIndex = 0;
	private DateTime _selectedDay;

	/// <summary>
	/// The view registers these through the write-only setters below. CheckCalendarWorkingTimes
	/// validates through both of them, so both must be assigned before Apply runs.
	/// </summary>
	private WorkingTimeEditor _workWeekWorkingTimeEditor;
	private WorkingTimeEditor _exceptionWorkingTimeEditor;

	public RelayCommand MoveWorkWeekUpCommand { get { return _moveWorkWeekUpCommand; } }
	public RelayCommand MoveWorkWeekDownCommand { get { return _moveWorkWeekDownCommand; } }
	public RelayCommand AddWorkWeekCommand { get { return _addWorkWeekCommand; } }
	public RelayCommand RemoveWorkWeekCommand { get { return _removeWorkWeekCommand; } }
	public RelayCommand MoveCalendarExceptionUpCommand { get { return _moveCalendarExceptionUpCommand; } }
	public RelayCommand MoveCalendarExceptionDownCommand { get { return _moveCalendarExceptionDownCommand; } }
	public RelayCommand AddCalendarExceptionCommand { get { return _addCalendarExceptionCommand; } }
	public RelayCommand RemoveCalendarExceptionCommand { get { return _removeCalendarExceptionCommand; } }
	public RelayCommand ShowNewCalendarDialogCommand { get { return _showNewCalendarDialogCommand; } }
	public RelayCommand ShowManagerCalendarDialogCommand { get { return _showManagerCalendarDialogCommand; } }
	public RelayCommand ShowRecurrenceDialogCommand { get { return _showRecurrenceDialogCommand; } }

	/// <summary>
	/// True for every selection except a DefaultCalendar, which is the one at entry 0.
	/// SelectedCalendar raises this notice each time the calendar changes.
	/// </summary>
	public bool IsNotDefault { get { return !(_currentCalendar is DefaultCalendar); } }

	/// <summary>
	/// Reads and writes the selected calendar directly, so a calendar must be selected. ChangeText
	/// also uses this value to choose between the default calendar's first exception and the
	/// selected exception.
	/// </summary>
	public bool HonorDefaultExceptions
	{
		get { return _currentCalendar.HonorDefaultExceptions; }
		set
		{
			_currentCalendar.HonorDefaultExceptions = value;
			OnPropertyChanged("HonorDefaultExceptions");
		}
	}

	/// <summary>
	/// Returns the localized label, with "*" appended when WorkingTimeHelper.HasRecurrence reports
	/// a pattern on the selected exception. SelectedCalendarException raises this property so the
	/// marker follows the selection.
	/// </summary>
	public string RecurrencePatternButtonContent
	{
		get
		{
			var baseString = C1Localizer.GetString("C1.WPF.GanttView.4", "Common", "Button_RecurrencePattern", "Recurrence Pattern...");
			if (!(_currentException is null) && WorkingTimeHelper.HasRecurrence(_currentException.RecurrencePattern)) { return baseString + "*"; }
			return baseString;
		}
	}

	/// <summary>
	/// Every assignment, even of the same date, reruns ChangeText, so the preview describes the new
	/// day against the current calendar, work week and exception.
	/// </summary>
	public DateTime SelectedDate
	{
		get { return _selectedDay; }
		set
		{
			_selectedDay = value;
			ChangeText();
			OnPropertyChanged("SelectedDate");
		}
	}

	/// <summary>
	/// Raises a notice only on a real change. UpdateCustomCalendarWorkWeek sets it to 1 and
	/// UpdateCustomCalendarException sets it to 2 when validation fails.
	/// </summary>
	public int TabSelectedIndex
	{
		get { return _tabSelectedIndex; }
		set
		{
			if (_tabSelectedIndex != value)
			{
				_tabSelectedIndex = value;
				OnPropertyChanged("TabSelectedIndex");
			}
		}
	}

	public string Header
	{
		get
		{
			return _header;
		}
		set
		{
			_header = value;
			OnPropertyChanged("Header");
		}
	}

	public string Footer
	{
		get
		{
			return _footer;
		}
		set
		{
			_footer = value;
			OnPropertyChanged("Footer");
		}
	}

	public string IntervalOne
	{
		get
		{
			return _intervalOne;
		}
		set
		{
			_intervalOne = value;
			OnPropertyChanged("IntervalOne");
		}
	}

	public string IntervalTwo
	{
		get
		{
			return _intervalTwo;
		}
		set
		{
			_intervalTwo = value;
			OnPropertyChanged("IntervalTwo");
		}
	}

	public string IntervalThree
	{
		get
		{
			return _intervalThree;
		}
		set
		{
			_intervalThree = value;
			OnPropertyChanged("IntervalThree");
		}
	}

	public string IntervalFour
	{
		get
		{
			return _intervalFour;
		}
		set
		{
			_intervalFour = value;
			OnPropertyChanged("IntervalFour");
		}
	}

	public string IntervalFive
	{
		get
		{
			return _intervalFive;
		}
		set
		{
			_intervalFive = value;
			OnPropertyChanged("IntervalFive");
		}
	}

	/// <summary>
	/// Null is ignored, so this setter never clears the selection. Selecting a calendar resets the
	/// work week and the exception to the first of each, or to null when a list is empty. A caller
	/// that needs a particular week or exception must therefore set it after this setter runs.
	/// </summary>
	public CustomCalendar SelectedCalendar
	{
		get { return _currentCalendar; }
		set
		{
			if (value != null)
			{
				_currentCalendar = value;
				SelectedWorkWeek = _currentCalendar.WorkWeeks.Count > 0 ? _currentCalendar.WorkWeeks[0] : null;
				SelectedCalendarException = _currentCalendar.CalendarExceptions.Count > 0 ? _currentCalendar.CalendarExceptions[0] : null;

				OnPropertyChanged("CurrentWorkWeeks");
				OnPropertyChanged("CurrentCalendarExceptions");
				OnPropertyChanged("SelectedCalendar");
				OnPropertyChanged("IsNotDefault");
				OnPropertyChanged("HonorDefaultExceptions");
			}
		}
	}

	/// <summary>
	/// Write-only hook. The editor is pointed at the current day's times at once, and the
	/// CurrentDayWorkingTimes setter keeps it in step afterwards.
	/// </summary>
	public WorkingTimeEditor WeekWorkingTimesEditor
	{
		set
		{
			_workWeekWorkingTimeEditor = value;
			_workWeekWorkingTimeEditor.WorkingTimes = _currentDayWorkingTimes;
		}
	}

	/// <summary>
	/// Write-only hook. The editor is pointed at the selected exception at once, and the
	/// SelectedCalendarException setter keeps it in step afterwards.
	/// </summary>
	public WorkingTimeEditor ExceptionWorkingTimesEditor
	{
		set
		{
			_exceptionWorkingTimeEditor = value;
			_exceptionWorkingTimeEditor.WorkingTimes = _currentException;
		}
	}

	/// <summary>
	/// The value is only stored. It takes effect the next time SetWeekWorkingTime runs, which is on
	/// a later change to CurrentDayWorkingTimes or UseDefaultWorkingTimes. A value set after a day
	/// is selected is therefore not applied to that day.
	/// </summary>
	public int CurrentDayWorkingTimesIndex
	{
		set
		{
			_currentDayWorkingTimesIndex = value;
		}
	}

	public string CurrentWorkWeekName
	{
		get
		{
			if (_currentWorkWeek == null)
			{
				return null;
			}
			return _currentWorkWeek.Name;
		}
		set
		{
			// Renaming keeps the week in its place. For a week at index 2, the week is renamed,
			// removed and reinserted at 2, then selected again, which refreshes the name, the
			// dates, the day list and the move-command states. A week must be selected.
			int index = CurrentWorkWeeks.IndexOf(_currentWorkWeek);
			_currentWorkWeek.Name = value;
			var workweek = _currentWorkWeek;
			CurrentWorkWeeks.Remove(_currentWorkWeek);
			CurrentWorkWeeks.Insert(index, workweek);
			SelectedWorkWeek = workweek;
		}
	}

	public WorkWeek SelectedWorkWeek
	{
		get { return _currentWorkWeek; }
		set
		{
			_currentWorkWeek = value;
			// The index sets the move commands. With three weeks, index 0 allows only down, index
			// 2 only up, and index 1 both. A week not in the list gives -1, which disables up.
			int curIndex = SelectedCalendar.WorkWeeks.IndexOf(value);
			_moveWorkWeekUpCommand.IsEnabled = curIndex > 0;
			_moveWorkWeekDownCommand.IsEnabled = curIndex < CurrentWorkWeeks.Count - 1;

			OnPropertyChanged("SelectedWorkWeek");
			OnPropertyChanged("CurrentWorkWeekName");
			OnPropertyChanged("WorkWeekFinishDate");
			OnPropertyChanged("WorkWeekStartDate");
			// When a binding reads DayWorkingTimeItemsSource after this notice, GetWorkDays also
			// replaces CurrentDayWorkingTimes with the new week's Sunday times.
			OnPropertyChanged("DayWorkingTimeItemsSource");
		}
	}

	public DateTime WorkWeekStartDate
	{
		get
		{
			// Today is shown when no week is selected. The setter below needs a selected week.
			if (_currentWorkWeek == null)
			{
				return DateTime.Today;
			}
			return _currentWorkWeek.StartDate;
		}
		set
		{
			// Keeps start no later than finish by moving the finish first. A start set two days
			// after the current finish drags the finish to that same day, so the range becomes one
			// day.
			if (value > _currentWorkWeek.FinishDate)
			{
				_currentWorkWeek.FinishDate = value;
				OnPropertyChanged("WorkWeekFinishDate");
			}

			_currentWorkWeek.StartDate = value;
			OnPropertyChanged("WorkWeekStartDate");
		}
	}

	public DateTime WorkWeekFinishDate
	{
		get
		{
			if (_currentWorkWeek == null)
			{
				return DateTime.Today;
			}
			return _currentWorkWeek.FinishDate;
		}
		set
		{
			// Mirrors the start setter. A finish earlier than the start pulls the start back to
			// it.
			if (value < _currentWorkWeek.StartDate)
			{
				_currentWorkWeek.StartDate = value;
				OnPropertyChanged("WorkWeekStartDate");
			}

			_currentWorkWeek.FinishDate = value;
			OnPropertyChanged("WorkWeekFinishDate");
		}
	}

	public bool UseDefaultWorkingTimes
	{
		get
		{
			// The three day-kind flags act as one choice over DayTimesKind. Each setter stores its
			// own kind whatever value is assigned, then notifies the other two flags. With no
			// current day, all three getters report false.
			if (_currentDayWorkingTimes == null)
			{
				return false;
			}
			return _currentDayWorkingTimes.DayTimesKind.Equals(DayTimesKind.UseDefaultTimes);
		}
		set
		{
			// Unlike its two siblings, this setter also runs SetWeekWorkingTime, so the day's
			// intervals are filled at once for the default kind.
			_currentDayWorkingTimes.DayTimesKind = DayTimesKind.UseDefaultTimes;
			SetWeekWorkingTime();
			OnPropertyChanged("NonworkingWeekTimes");
			OnPropertyChanged("SpecificWeekTimes");
		}
	}

	public bool NonworkingWeekTimes
	{
		get
		{
			if (_currentDayWorkingTimes == null)
			{
				return false;
			}
			return _currentDayWorkingTimes.DayTimesKind.Equals(DayTimesKind.NonworkingTime);
		}
		set
		{
			_currentDayWorkingTimes.DayTimesKind = DayTimesKind.NonworkingTime;
			OnPropertyChanged("SpecificWeekTimes");
			OnPropertyChanged("UseDefaultWorkingTimes");
		}
	}

	public bool SpecificWeekTimes
	{
		get
		{
			if (_currentDayWorkingTimes == null)
			{
				return false;
			}
			return _currentDayWorkingTimes.DayTimesKind.Equals(DayTimesKind.SpecificTimes);
		}
		set
		{
			_currentDayWorkingTimes.DayTimesKind = DayTimesKind.SpecificTimes;
			OnPropertyChanged("NonworkingWeekTimes");
			OnPropertyChanged("UseDefaultWorkingTimes");
		}
	}

	public DayWorkingTimes CurrentDayWorkingTimes
	{
		get { return _currentDayWorkingTimes; }
		set
		{
			// SetWeekWorkingTime runs first, so a day already of kind UseDefaultTimes has its
			// intervals refreshed before the editor shows it.
			_currentDayWorkingTimes = value;
			SetWeekWorkingTime();
			// The editor is still unregistered during the constructor's first selection, so this
			// null check is needed.
			if (_workWeekWorkingTimeEditor != null)
			{
				_workWeekWorkingTimeEditor.WorkingTimes = _currentDayWorkingTimes;
			}
			OnPropertyChanged("CurrentDayWorkingTimes");
			OnPropertyChanged("UseDefaultWorkingTimes");
			OnPropertyChanged("NonworkingWeekTimes");
			OnPropertyChanged("SpecificWeekTimes");
		}
	}

	public WorkWeekCollection CurrentWorkWeeks
	{
		// Both collection properties read from SelectedCalendar and need a selected calendar. The
		// constructor provides one through UpdataCalendars.
		get
		{
			return SelectedCalendar.WorkWeeks;
		}
	}

	public List<DayWorkingTimesItem> DayWorkingTimeItemsSource
	{
		// Builds a new list on every read. The read also replaces CurrentDayWorkingTimes with
		// Sunday's times.
		get
		{
			return GetWorkDays();
		}
	}

	public bool IsLimitedByNumber
	{
		get
		{
			if (_currentException == null)
				return false;

			return _currentException.LimitedBy.Equals(ExceptionLimitedBy.NumberOfOccurrences);
		}
		// The two limit flags are complements over LimitedBy. Assigning false here stores
		// FinishDate, and the paired flag is notified so it redraws.
		set
		{
			_currentException.LimitedBy = value ? ExceptionLimitedBy.NumberOfOccurrences
				: ExceptionLimitedBy.FinishDate;

			OnPropertyChanged("IsLimitedByDate");
		}
	}

	public bool IsLimitedByDate
	{
		get
		{
			if (_currentException == null)
				return false;
			return _currentException.LimitedBy.Equals(ExceptionLimitedBy.FinishDate);
		}
		set
		{
			_currentException.LimitedBy = value ? ExceptionLimitedBy.FinishDate
				 : ExceptionLimitedBy.NumberOfOccurrences;
			OnPropertyChanged("IsLimitedByNumber");
		}
	}

	public bool IsWorkDay
	{
		get
		{
			if (_currentException == null)
				return false;

			return _currentException.Workday;
		}
		// IsWorkDay and IsNonWorking are complements of the one Workday field. Each setter
		// notifies the other, and both setters need a selected exception.
		set
		{
			_currentException.Workday = value;
			OnPropertyChanged("IsNonWorking");
		}
	}

	public bool IsNonWorking
	{
		get
		{
			if (_currentException == null)
				return false;

			return !_currentException.Workday;
		}
		set
		{
			_currentException.Workday = !value;
			OnPropertyChanged("IsWorkDay");
		}
	}

	public string CurrentCalendarExceptionName
	{
		get
		{
			if (_currentException == null)
			{
				return null;
			}

			return _currentException.Name;
		}
		set
		{
			// Uses the same remove-and-reinsert-at-the-same-index pattern as CurrentWorkWeekName,
			// so the exception keeps its position and is then reselected.
			int index = CurrentCalendarExceptions.IndexOf(_currentException);
			_currentException.Name = value;
			var exception = _currentException;
			CurrentCalendarExceptions.Remove(_currentException);
			CurrentCalendarExceptions.Insert(index, exception);
			SelectedCalendarException = exception;
		}
	}

	public CalendarException SelectedCalendarException
	{
		get { return _currentException; }
		set
		{
			_currentException = value;
			// Uses the same enabling rule as the work weeks. With two exceptions, index 0 enables
			// only down and index 1 enables only up.
			int curIndex = SelectedCalendar.CalendarExceptions.IndexOf(value);
			_moveCalendarExceptionUpCommand.IsEnabled = curIndex > 0;
			_moveCalendarExceptionDownCommand.IsEnabled = curIndex < CurrentCalendarExceptions.Count - 1;

			// The exception editor is not yet registered when the constructor makes its first
			// selection, so this null check is needed.
			if (_exceptionWorkingTimeEditor != null)
			{
				_exceptionWorkingTimeEditor.WorkingTimes = _currentException;
			}
			OnPropertyChanged("CurrentCalendarExceptionName");
			OnPropertyChanged("IsLimitedByNumber");
			OnPropertyChanged("IsLimitedByDate");
			OnPropertyChanged("IsNonWorking");
			OnPropertyChanged("IsWorkDay");
			OnPropertyChanged("RecurrencePatternButtonContent");
			OnPropertyChanged("SelectedCalendarException");
			OnPropertyChanged("ExceptionStartDate");
		}
	}

	public DateTime ExceptionStartDate
	{
		get
		{
			if (_currentException == null)
			{
				return DateTime.Today;
			}
			return _currentException.StartDate;
		}
		set
		{
			// Moves the finish forward when the new start is later than it, so the range never
			// inverts.
			if (value > _currentException.FinishDate)
			{
				_currentException.FinishDate = value;
				OnPropertyChanged("ExceptionFinishDate");
			}

			_currentException.StartDate = value;
			OnPropertyChanged("ExceptionStartDate");
		}
	}

	public DateTime ExceptionFinishDate
	{
		get
		{
			if (_currentException == null)
			{
				return DateTime.Today;
			}
			return _currentException.FinishDate;
		}
		set
		{
			// Pulls the start back when the new finish is earlier than it.
			if (value < _currentException.StartDate)
			{
				_currentException.StartDate = value;
				OnPropertyChanged("ExceptionStartDate");
			}

			_currentException.FinishDate = value;
			OnPropertyChanged("ExceptionFinishDate");
		}
	}

	public CalendarExceptionCollection CurrentCalendarExceptions
	{
		get
		{
			return SelectedCalendar.CalendarExceptions;
		}
	}

	public BindingList<CustomCalendar> Calendars { get { return _calendars; } }

	public CalendarEditorViewModel(C1GanttView ganttView, DateTime min, DateTime max) : base(ganttView)
	{
		// The commands must exist before UpdataCalendars runs, because the selection setters it
		// triggers write the move commands' IsEnabled.
		_moveWorkWeekUpCommand = new RelayCommand(MoveWorkWeekUp);
		_moveWorkWeekDownCommand = new RelayCommand(MoveWorkWeekDown);
		_addWorkWeekCommand = new RelayCommand(AddWorkWeek);
		_removeWorkWeekCommand = new RelayCommand(RemoveWorkWeek);
		_moveCalendarExceptionUpCommand = new RelayCommand(MoveCalendarExceptionUp);
		_moveCalendarExceptionDownCommand = new RelayCommand(MoveCalendarExceptionDown);
		_addCalendarExceptionCommand = new RelayCommand(AddCalendarException);
		_removeCalendarExceptionCommand = new RelayCommand(RemoveCalendarException);
		_showNewCalendarDialogCommand = new RelayCommand(ShowNewCalendarDialog);
		_showManagerCalendarDialogCommand = new RelayCommand(ShowManagerCalendarDialog);
		_showRecurrenceDialogCommand = new RelayCommand(ShowRecurrenceDialog);
		_proj = new CalendarSource(ganttView);
		_calendars = new BindingList<CustomCalendar>();

		// Loads the calendars and selects the last one before any date is set. ChangeText needs
		// _calendars[0] and a current calendar.
		UpdataCalendars();

		// Today is used when it lies within [min, max] inclusive. Otherwise max is used, so with
		// min and max both in the past the preview opens on max.
		if (DateTime.Today <= max && DateTime.Today >= min)
		{
			SelectedDate = DateTime.Today;
		}
		else
		{
			SelectedDate = max;
		}
	}

	internal void UpdataCalendars()
	{
		// On first load, a new DefaultCalendar becomes entry 0. On a reload, the existing entry 0
		// is kept and re-added after the list is cleared, followed by one clone of each source
		// custom calendar.
		CustomCalendar calendar = _calendars.Count > 0 ? _calendars[0] : new DefaultCalendar(_ganttView);
		if (_calendars.Count > 0)
		{
			_calendars.Clear();
		}
		_calendars.Add(calendar);
		foreach (CustomCalendar item in _proj.CustomCalendars)
		{
			_calendars.Add((CustomCalendar)((ICloneable)item).Clone());
		}
		// Selects the last entry, which is the default calendar when there are no custom
		// calendars.
		SelectedCalendar = _calendars[_calendars.Count - 1];
		// Enabled only when at least one custom calendar exists, that is when Count is greater
		// than 1.
		_showManagerCalendarDialogCommand.IsEnabled = _calendars.Count > 1;
	}

	private void ChangeText()
	{
		// Relies on entry 0 being the DefaultCalendar that UpdataCalendars places there.
		DefaultCalendar calendar = _calendars[0] as DefaultCalendar;
		CalendarException defaultException = calendar.CalendarExceptions.Count > 0 ? calendar.CalendarExceptions[0] : null;
		// When the current calendar honors default exceptions, only the default calendar's first
		// exception is tested. Otherwise the selected exception is tested.
		CalendarException ex = _currentCalendar.HonorDefaultExceptions ? defaultException : _currentException;
		if (ex != null)
		{
			bool inException = true;
			// With FinishDate, the day counts as inside when start <= day <= finish, inclusive at
			// both ends. Otherwise the span is start plus NumberOfOccurrences days. For example, a
			// start on the 10th with 3 occurrences covers the 10th through the 13th.
			if (ex.LimitedBy.Equals(ExceptionLimitedBy.FinishDate))
			{
				inException = (_selectedDay >= ex.StartDate && _selectedDay <= ex.FinishDate);
			}
			else
			{
				inException = (_selectedDay >= ex.StartDate && _selectedDay <= ex.StartDate.AddDays(ex.NumberOfOccurrences));
			}
			// Inside the exception, the footer names the calendar and the exception, the header
			// states working times or nonworking by ex.Workday, and intervals are shown only for a
			// workday.
			if (inException)
			{
				Footer = string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Text_CalendarExceptionFormat", "'{0}' calendar, '{1}' exception."), _currentCalendar.Name, ex.Name);
				Header = ex.Workday ? string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Text_WorkingTimesFor", "Working times for {0}:"), _selectedDay.ToLongDateString())
					: string.Format(C1Localizer.GetString("WorkingTimeDialog", "Text_NonworkingTimesHeader", "{0:D} is nonworking."), _selectedDay.ToLongDateString());

				// An interval from 8:00 to 12:00 renders as the two short time strings joined by
				// "-", with the clock format following the current culture. An empty interval
				// gives null.
				IntervalOne = ex.Workday ? (ex.Interval_1.Empty ? null : ex.Interval_1.From.ToShortTimeString() + "-" + ex.Interval_1.To.ToShortTimeString()) : null;
				IntervalTwo = ex.Workday ? (ex.Interval_2.Empty ? null : ex.Interval_2.From.ToShortTimeString() + "-" + ex.Interval_2.To.ToShortTimeString()) : null;
				IntervalThree = ex.Workday ? (ex.Interval_3.Empty ? null : ex.Interval_3.From.ToShortTimeString() + "-" + ex.Interval_3.To.ToShortTimeString()) : null;
				IntervalFour = ex.Workday ? (ex.Interval_4.Empty ? null : ex.Interval_4.From.ToShortTimeString() + "-" + ex.Interval_4.To.ToShortTimeString()) : null;
				IntervalFive = ex.Workday ? (ex.Interval_5.Empty ? null : ex.Interval_5.From.ToShortTimeString() + "-" + ex.Interval_5.To.ToShortTimeString()) : null;
				return;
			}
		}
		// Falls back to the work week. DayOfWeek is cast to int, with Sunday as 0, to pick that
		// day's times.
		if (_currentWorkWeek != null)
		{
			var workings = WorkingTimeHelper.GetTimes(_currentWorkWeek, (int)_selectedDay.DayOfWeek);
			var weekDays = WorkingTimeHelper.ToWeekDays((int)_selectedDay.DayOfWeek);
			bool isWorking = true;
			switch (workings.DayTimesKind)
			{
				case DayTimesKind.NonworkingTime:
					isWorking = false;
					break;
				case DayTimesKind.UseDefaultTimes:
					// With default times, the day is working unless every bit of weekDays is also
					// set in the view's DefaultDaysOff.
					isWorking = (_ganttView.DefaultDaysOff & weekDays) != weekDays;
					break;
				case DayTimesKind.SpecificTimes:
					isWorking = workings.IsWorkingTime();
					break;
			}
			Footer = string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Text_CalendarWorkWeekFormat", "'{0}' calendar, '{1}' work week."), _currentCalendar.Name, _currentWorkWeek.Name);
			Header = isWorking ? string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Text_WorkingTimesFor", "Working times for {0}:"), _selectedDay.ToLongDateString())
				: string.Format(C1Localizer.GetString("WorkingTimeDialog", "Text_NonworkingTimesHeader", "{0:D} is nonworking."), _selectedDay.ToLongDateString());

			// The intervals come from the week's own entry even for UseDefaultTimes, where
			// SetWeekWorkingTime may have filled them from the defaults.
			IntervalOne = isWorking ? (workings.Interval_1.Empty ? null : workings.Interval_1.From.ToShortTimeString() + "-" + workings.Interval_1.To.ToShortTimeString()) : null;
			IntervalTwo = isWorking ? (workings.Interval_2.Empty ? null : workings.Interval_2.From.ToShortTimeString() + "-" + workings.Interval_2.To.ToShortTimeString()) : null;
			IntervalThree = isWorking ? (workings.Interval_3.Empty ? null : workings.Interval_3.From.ToShortTimeString() + "-" + workings.Interval_3.To.ToShortTimeString()) : null;
			IntervalFour = isWorking ? (workings.Interval_4.Empty ? null : workings.Interval_4.From.ToShortTimeString() + "-" + workings.Interval_4.To.ToShortTimeString()) : null;
			IntervalFive = isWorking ? (workings.Interval_5.Empty ? null : workings.Interval_5.From.ToShortTimeString() + "-" + workings.Interval_5.To.ToShortTimeString()) : null;
			return;
		}
		// When there is neither an exception nor a work week, only the calendar name and the date
		// are shown, and all intervals are cleared.
		Footer = _currentCalendar.Name;
		Header = _selectedDay.ToLongDateString();
		IntervalOne = null;
		IntervalTwo = null;
		IntervalThree = null;
		IntervalFour = null;
		IntervalFive = null;
		return;
	}

	/// <summary>
	/// Acts only on a day of kind UseDefaultTimes. For index 1 through 5, the view's
	/// DefaultWorkingTimes are copied into the day. For any other index, such as 0 or 6, only the
	/// end time of each of the five intervals is set to 23:59:59, with the year-1 date used just to
	/// hold the time.
	/// </summary>
	private void SetWeekWorkingTime()
	{
		if (_currentDayWorkingTimes != null)
		{
			if (_currentDayWorkingTimes.DayTimesKind.Equals(DayTimesKind.UseDefaultTimes))
			{
				if (_currentDayWorkingTimesIndex > 0 && _currentDayWorkingTimesIndex < 6)
				{
					_ganttView.DefaultWorkingTimes.CopyTo(_currentDayWorkingTimes);
					return;
				}
				_currentDayWorkingTimes.Interval_1.To = new DateTime(1, 1, 1, 23, 59, 59);
				_currentDayWorkingTimes.Interval_2.To = new DateTime(1, 1, 1, 23, 59, 59);
				_currentDayWorkingTimes.Interval_3.To = new DateTime(1, 1, 1, 23, 59, 59);
				_currentDayWorkingTimes.Interval_4.To = new DateTime(1, 1, 1, 23, 59, 59);
				_currentDayWorkingTimes.Interval_5.To = new DateTime(1, 1, 1, 23, 59, 59);
			}
		}
	}

	/// <summary>
	/// Gives a new exception 23:59:59 as the end time of all five intervals and leaves the start
	/// times as constructed. Only AddCalendarException calls it.
	/// </summary>
	private void SetExceptionTimes(CalendarException calendarException)
	{
		calendarException.Interval_1.To = new DateTime(1, 1, 1, 23, 59, 59);
		calendarException.Interval_2.To = new DateTime(1, 1, 1, 23, 59, 59);
		calendarException.Interval_3.To = new DateTime(1, 1, 1, 23, 59, 59);
		calendarException.Interval_4.To = new DateTime(1, 1, 1, 23, 59, 59);
		calendarException.Interval_5.To = new DateTime(1, 1, 1, 23, 59, 59);
	}

	/// <summary>
	/// Returns seven entries, Sunday through Saturday, the same order DayOfWeek uses. Each pairs a
	/// localized name with the week's times for that day. The list is empty when no week is
	/// selected.
	/// </summary>
	private List<DayWorkingTimesItem> GetWorkDays()
	{
		List<DayWorkingTimesItem> list = new List<DayWorkingTimesItem>();
		if (_currentWorkWeek != null)
		{
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Sunday", "Sunday"), Value = _currentWorkWeek.SundayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Monday", "Monday"), Value = _currentWorkWeek.MondayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Tuesday", "Tuesday"), Value = _currentWorkWeek.TuesdayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Wednesday", "Wednesday"), Value = _currentWorkWeek.WednesdayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Thursday", "Thursday"), Value = _currentWorkWeek.ThursdayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Friday", "Friday"), Value = _currentWorkWeek.FridayTimes });
			list.Add(new DayWorkingTimesItem() { Name = C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "WeekDays_Saturday", "Saturday"), Value = _currentWorkWeek.SaturdayTimes });
		}
		// Side effect: Sunday's times become the current day, or null when there is no week. This
		// runs through the CurrentDayWorkingTimes setter.
		CurrentDayWorkingTimes = _currentWorkWeek != null ? list[0].Value : null;
		return list;
	}

	/// <summary>
	/// On a failed CheckWorkingTimes, goes to the failing item: tab 1, then the calendar, then the
	/// week, then the day. The order matters because selecting the calendar resets the week to its
	/// first one.
	/// </summary>
	private bool UpdateCustomCalendarWorkWeek(CustomCalendar calendar, WorkWeek workWeek, DayWorkingTimes dayWorkingTimes)
	{
		_workWeekWorkingTimeEditor.WorkingTimes = dayWorkingTimes;
		if (!_workWeekWorkingTimeEditor.CheckWorkingTimes())
		{
			TabSelectedIndex = 1;
			SelectedCalendar = calendar;
			SelectedWorkWeek = workWeek;
			CurrentDayWorkingTimes = dayWorkingTimes;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Same pattern for exceptions on tab 2. The calendar is selected first because that resets the
	/// exception, and the failing exception is selected after.
	/// </summary>
	private bool UpdateCustomCalendarException(CustomCalendar calendar, CalendarException calendarException)
	{
		_exceptionWorkingTimeEditor.WorkingTimes = calendarException;
		if (!_exceptionWorkingTimeEditor.CheckWorkingTimes())
		{
			TabSelectedIndex = 2;
			SelectedCalendar = calendar;
			SelectedCalendarException = calendarException;
			return false;
		}
		return true;
	}

	/// <summary>
	/// Walks every calendar in list order, each of its work weeks Sunday through Saturday, and then
	/// its exceptions. Only days of kind SpecificTimes and exceptions marked Workday go through the
	/// editors. The walk stops at the first failure with the dialog showing that item, and returns
	/// true only when none failed.
	/// </summary>
	private bool CheckCalendarWorkingTimes()
	{
		foreach (CustomCalendar calendar in _calendars)
		{
			foreach (WorkWeek work in calendar.WorkWeeks)
			{
				bool valid = true;
				if (work.SundayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.SundayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.MondayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.MondayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.TuesdayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.TuesdayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.WednesdayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.WednesdayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.ThursdayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.ThursdayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.FridayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.FridayTimes);
					if (!valid)
					{
						return valid;
					}
				}
				if (work.SaturdayTimes.DayTimesKind == DayTimesKind.SpecificTimes)
				{
					valid = UpdateCustomCalendarWorkWeek(calendar, work, work.SaturdayTimes);
					if (!valid)
					{
						return valid;
					}
				}
			}
			foreach (var item in calendar.CalendarExceptions)
			{
				if (item.Workday)
				{
					bool valid = UpdateCustomCalendarException(calendar, item);
					if (!valid)
					{
						return valid;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// Needs the matching move command to be enabled, which guarantees a neighbour, since moving up
	/// from index 0 would insert at -1. Moving index 1 up removes the week and reinserts it at 0.
	/// </summary>
	private void MoveWorkWeek(bool isUp)
	{
		int index = CurrentWorkWeeks.IndexOf(SelectedWorkWeek);
		WorkWeek workWeek = SelectedWorkWeek;
		CurrentWorkWeeks.RemoveAt(index);
		index = isUp ? index - 1 : index + 1;
		CurrentWorkWeeks.Insert(index, workWeek);
		SelectedWorkWeek = workWeek;
		OnPropertyChanged("CurrentWorkWeeks");
	}

	private void MoveWorkWeekUp()
	{
		MoveWorkWeek(true);
	}

	private void MoveWorkWeekDown()
	{
		MoveWorkWeek(false);
	}

	/// <summary>
	/// A new week gets an unused name, the default work week's schedule, and the view's default
	/// times on Monday through Friday. Sunday and Saturday keep whatever the schedule copy or the
	/// constructor gave them. The new week is selected at once.
	/// </summary>
	private void AddWorkWeek()
	{
		WorkWeek workWeek = new WorkWeek();
		workWeek.Name = CurrentWorkWeeks.GetUnusedName();
		_proj._defaultWorkWeek.CopyScheduleTo(workWeek);
		_ganttView.DefaultWorkingTimes.CopyTo(workWeek.MondayTimes);
		_ganttView.DefaultWorkingTimes.CopyTo(workWeek.TuesdayTimes);
		_ganttView.DefaultWorkingTimes.CopyTo(workWeek.WednesdayTimes);
		_ganttView.DefaultWorkingTimes.CopyTo(workWeek.ThursdayTimes);
		_ganttView.DefaultWorkingTimes.CopyTo(workWeek.FridayTimes);
		CurrentWorkWeeks.Add(workWeek);
		SelectedWorkWeek = workWeek;
		OnPropertyChanged("CurrentWorkWeeks");
	}

	private void RemoveWorkWeek()
	{
		// Selection falls back to the previous item. Removing index 2 selects the item now at 1,
		// and removing index 0 selects the item that moved into 0. An emptied list gives null. A
		// week must be selected.
		int index = CurrentWorkWeeks.IndexOf(SelectedWorkWeek);
		int preIndex = index - 1 < 0 ? 0 : index - 1;
		CurrentWorkWeeks.Remove(SelectedWorkWeek);
		SelectedWorkWeek = CurrentWorkWeeks.Count < 1 ? null : CurrentWorkWeeks[preIndex];
		OnPropertyChanged("CurrentWorkWeeks");
	}

	/// <summary>
	/// Same index rules as MoveWorkWeek, relying on the exception move commands' enabled state to
	/// stay in range.
	/// </summary>
	private void MoveCalendarException(bool isUp)
	{
		int index = CurrentCalendarExceptions.IndexOf(SelectedCalendarException);
		CalendarException exception = SelectedCalendarException;
		CurrentCalendarExceptions.RemoveAt(index);
		index = isUp ? index - 1 : index + 1;
		CurrentCalendarExceptions.Insert(index, exception);
		SelectedCalendarException = exception;
		OnPropertyChanged("CurrentCalendarExceptions");
	}

	private void MoveCalendarExceptionUp()
	{
		MoveCalendarException(true);
	}

	private void MoveCalendarExceptionDown()
	{
		MoveCalendarException(false);
	}

	/// <summary>
	/// A new exception gets an unused name and full-day interval end times, is appended, and is
	/// selected.
	/// </summary>
	private void AddCalendarException()
	{
		CalendarException exception = new CalendarException();
		exception.Name = CurrentCalendarExceptions.GetUnusedName();
		SetExceptionTimes(exception);
		CurrentCalendarExceptions.Add(exception);
		SelectedCalendarException = exception;
		OnPropertyChanged("CurrentCalendarExceptions");
	}

	/// <summary>
	/// Uses the same fallback-to-previous selection as RemoveWorkWeek.
	/// </summary>
	private void RemoveCalendarException()
	{
		int index = CurrentCalendarExceptions.IndexOf(SelectedCalendarException);
		int preIndex = index - 1 < 0 ? 0 : index - 1;
		CurrentCalendarExceptions.Remove(SelectedCalendarException);
		SelectedCalendarException = CurrentCalendarExceptions.Count < 1 ? null : CurrentCalendarExceptions[preIndex];
		OnPropertyChanged("CurrentCalendarExceptions");
	}

	/// <summary>
	/// obj is the options control from the view. It is passed on as a WorkingTimeOptions, and the
	/// cast yields null for any other type.
	/// </summary>
	private void ShowNewCalendarDialog(object obj)
	{
		string title = C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_CreateNewCalendar", "Create New Calendar");
		_ganttView.CreateDialog(title, new Size(320, 220), obj as WorkingTimeOptions, new CreateNewCalendarEditor(_proj.CustomCalendars));
	}

	private void ShowManagerCalendarDialog(object obj)
	{
		string title = C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_ManagerCalendar", "Manage Custom Calendars");
		_ganttView.CreateDialog(title, new Size(300, 300), obj as WorkingTimeOptions, new ManagerCalendarsEditor(_ganttView, _proj.CustomCalendars));
	}

	/// <summary>
	/// Needs a selected exception. Its name titles the dialog, and its RecurrencePattern is handed
	/// to the recurrence editor.
	/// </summary>
	private void ShowRecurrenceDialog(object obj)
	{
		string title = string.Format(C1Localizer.GetString("C1.WPF.GanttView.4", "Resources", "Title_Recurrence", "'{0}' Recurrence Pattern"), _currentException.Name);
		_ganttView.CreateDialog(title, new Size(450, 370), obj as WorkingTimeOptions, new RecurrenceEditor(_ganttView, _currentException.RecurrencePattern));
	}

	internal override void Apply(object obj)
	{
		// Relies on entry 0 being the DefaultCalendar.
		DefaultCalendar calendar = _calendars[0] as DefaultCalendar;
		// Rejects the dialog when the default calendar's first work week has no working time on
		// any of its seven days. A warning is shown, nothing is saved, and the dialog stays open.
		if (calendar.WorkWeeks.Count > 0 && !calendar.WorkWeeks[0].SundayTimes.HasWorkingTime() && !calendar.WorkWeeks[0].MondayTimes.HasWorkingTime() && !calendar.WorkWeeks[0].TuesdayTimes.HasWorkingTime()
			&& !calendar.WorkWeeks[0].WednesdayTimes.HasWorkingTime() && !calendar.WorkWeeks[0].ThursdayTimes.HasWorkingTime() && !calendar.WorkWeeks[0].FridayTimes.HasWorkingTime() && !calendar.WorkWeeks[0].SaturdayTimes.HasWorkingTime())
		{
			MessageBox.Show(C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Error_IncorrectWorkingTimeError", "You should select at least one working day."),
				C1Localizer.GetString("C1.WPF.GanttView.4", "WorkingTimeDialog", "Title_CalendarWeekTimes", "Calendar Week Working Times"), MessageBoxButton.OK, MessageBoxImage.Warning);
			return;
		}
		// When this check fails, CheckCalendarWorkingTimes has already gone to the failing item,
		// and nothing is written.
		if (CheckCalendarWorkingTimes())
		{
			if (calendar.WorkWeeks.Count > 0)
			{
				// The default calendar's first week becomes the source's default work week, day by
				// day and then schedule.
				calendar.WorkWeeks[0].FridayTimes.CopyTo(_proj._defaultWorkWeek.FridayTimes);
				calendar.WorkWeeks[0].MondayTimes.CopyTo(_proj._defaultWorkWeek.MondayTimes);
				calendar.WorkWeeks[0].SaturdayTimes.CopyTo(_proj._defaultWorkWeek.SaturdayTimes);
				calendar.WorkWeeks[0].SundayTimes.CopyTo(_proj._defaultWorkWeek.SundayTimes);
				calendar.WorkWeeks[0].ThursdayTimes.CopyTo(_proj._defaultWorkWeek.ThursdayTimes);
				calendar.WorkWeeks[0].TuesdayTimes.CopyTo(_proj._defaultWorkWeek.TuesdayTimes);
				calendar.WorkWeeks[0].WednesdayTimes.CopyTo(_proj._defaultWorkWeek.WednesdayTimes);
				_proj._defaultWorkWeek.SetSchedule(calendar.WorkWeeks[0].Schedule);
			}
			// Built from the view before the save action runs, and passed with _proj to
			// CalendarSaveAction.
			CalendarSource oldSource = new CalendarSource(_ganttView);
			// The default calendar's exceptions replace the source's exception list in order.
			_proj.Exceptions.Clear();
			foreach (var item in calendar.CalendarExceptions)
			{
				_proj.Exceptions.Add(item);
			}
			// Every non-default entry of Calendars, in list order, replaces the source's custom
			// calendars.
			_proj.CustomCalendars.Clear();
			foreach (var item in _calendars)
			{
				if (!(item is DefaultCalendar))
				{
					_proj.CustomCalendars.Add(item);
				}
			}
			new CalendarSaveAction(_ganttView, oldSource, _proj).Execute();

			// Closes only after the save action has run.
			CloseCommand.Execute(obj);
		}
	}

	/// <summary>
	/// Closes at most one open drop-down per call. It closes the first open date picker if there is
	/// one, otherwise the first open combo box, and returns false. It returns true only when
	/// nothing was open. The control must be a WorkingTimeOptions.
	/// </summary>
	internal override bool TryCloseDropDowns(UserControl control)
	{
		WorkingTimeOptions options = control as WorkingTimeOptions;
		IEnumerable<C1.WPF.DateTimeEditors.C1DatePicker> pickers = options.GetChildren<C1.WPF.DateTimeEditors.C1DatePicker>()
						.Where(item => item.IsDropDownOpen);
		IEnumerable<C1ComboBox> comboBoxes = options.GetChildren<C1ComboBox>()
						.Where(item => item.IsDropDownOpen);

		foreach (var item in pickers)
		{
			item.IsDropDownOpen = false;
			return false;
		}
		foreach (var item in comboBoxes)
		{
			item.IsDropDownOpen = false;
			return false;
		}
		return true;
	}
}
