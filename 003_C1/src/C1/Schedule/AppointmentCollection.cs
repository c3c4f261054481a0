using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;

namespace C1.Schedule
{
	/// <summary>
	/// Represents a collection of <see cref="Appointment"/> objects for a <see cref="C1ScheduleStorage"/> component.
	/// The <see cref="AppointmentCollection"/> is used to access the <see cref="Appointment"/> objects for the <see cref="C1.Schedule.C1ScheduleStorage"/> component.
	/// You can use this collection to add and remove appointments to the <see cref="C1.Schedule.C1ScheduleStorage"/> component.
	/// </summary>
	public class AppointmentCollection : BaseCollection<Appointment>
	{
		#region Appointments

		/// <summary>
		/// Occurs when property RecurrenceState of appointment is changed.
		/// This can happen in such cases:
		/// - pattern for recurring appointment is defined/removed;
		/// - appointment becomes exception (deletion of appointment or change of device timezone may cause this case);
		/// - orphan exception is changed and becomes occurrence.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentRecurrenceStateChanged;

		/// <summary>
		/// Drops every day entry of the appointment and its generated occurrences first, so a
		/// change between recurring and single leaves no stale entries. Occurrences are then
		/// rebuilt for the whole calendar range, and only a non-recurring appointment is added back
		/// as a single day entry.
		/// </summary>
		internal void OnAppointmentRecurrenceStateChanged(object sender, AppointmentEventArgs e)
		{
			var apt = e.Appointment;
			_days.RemoveAppointment(apt, true);
			GetOccurrences(apt, _info.FirstDate, _info.LastTime);
			if (!apt.IsRecurring)
				_days.AddAppointment(apt);
			ProccessChanges(sender, apt);
			if (AppointmentRecurrenceStateChanged != null)
				AppointmentRecurrenceStateChanged(sender, e);
		}

		public event CancelAppointmentEventHandler AppointmentCustomAction;
		/// <summary>
		/// Only forwards the event. Whether it was cancelled is read from e by the caller after the
		/// handlers have run.
		/// </summary>
		internal void OnAppointmentCustomAction(object sender, CancelAppointmentEventArgs e)
		{
			if (AppointmentCustomAction != null)
				AppointmentCustomAction(sender, e);
		}

		/// <summary>
		/// Occurs when a new appointment is added to the collection.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentAdded;

		internal void OnAppointmentAdded(object sender, AppointmentEventArgs e)
		{
			if (AppointmentAdded != null)
				AppointmentAdded(sender, e);
		}

		/// <summary>
		/// Occurs when an appointment is removed from the collection.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentRemoved;

		/// <summary>
		/// The day entries are removed before anything else. When an exception or occurrence is
		/// removed, its parent recurrence is reprocessed instead of the removed item.
		/// </summary>
		internal void OnAppointmentRemoved(object sender, AppointmentEventArgs e)
		{
			Appointment apt = e.Appointment;
			_days.RemoveAppointment(apt);
			if (apt.RecurrenceState == RecurrenceStateEnum.Exception || apt.RecurrenceState == RecurrenceStateEnum.Occurrence)
				ProccessChanges(sender, apt.ParentRecurrence);
			if (AppointmentRemoved != null)
				AppointmentRemoved(sender, e);
		}

		/// <summary>
		/// Occurs when a property of an existing appointment is changed. Also occurs when pattern
		/// for existing recurring appointment is changed.
		/// </summary>
		public event EventHandler<AppointmentEventArgs> AppointmentChanged;

		internal void OnAppointmentChanged(object sender, AppointmentEventArgs e)
		{
			Appointment apt = e.Appointment;
			// These flags are read before any rebuild, so the code below can tell when the
			// appointment has stopped being a pattern or an exception.
			bool wasPattern = apt.IsPattern;
			bool wasException = apt.IsException;
			if (apt.IsRecurring)
			{
				_days.RemoveAppointment(apt, true);
				// Marking the pattern dirty makes the next occurrence generation recompute it
				// instead of reusing old results.
				apt.GetRecurrencePattern().SetDirty();
				GetOccurrences(apt, _info.FirstDate, _info.LastTime);
			}
			else
				_days.ChangeAppointment(apt);

			// A change to an exception or occurrence is reported against its parent recurrence,
			// because the parent owns the series.
			Appointment changedRecord;
			if (apt.RecurrenceState == RecurrenceStateEnum.Exception || apt.RecurrenceState == RecurrenceStateEnum.Occurrence)
				changedRecord = apt.ParentRecurrence;
			else
				changedRecord = apt;
			if (wasPattern && !apt.IsPattern)
			{
				// When a pattern is removed, its remaining exceptions in the calendar range lose
				// their parent. Each one is taken out of the days and processed as a deletion.
				var exceptions = changedRecord.GetRecurrencePattern().GetOccurrences(_info.FirstDate, _info.LastTime, true);
				foreach (var exception in exceptions)
				{
					_days.RemoveAppointment(exception);
					ProccessDeletion(sender, exception);
				}
				ProccessChanges(sender, changedRecord, true);
			}
			else if (wasException && !apt.IsException)
				ProccessChanges(sender, changedRecord.ParentRecurrence, true);
			else
				ProccessChanges(sender, changedRecord);

			if (AppointmentChanged != null)
				AppointmentChanged(sender, e);
		}

		#endregion //Appointments

		#region ctor

		/// <summary>
		/// The owner must be an AppointmentStorage whose ScheduleStorage is a C1ScheduleStorage;
		/// the casts throw otherwise. The day collection is taken from that storage and shared with
		/// it.
		/// </summary>
		internal AppointmentCollection(object owner,
			ReminderCollection reminders,
			StatusCollection statuses, LabelCollection labels, CategoryCollection categories, ResourceCollection resources, ContactCollection contacts, ContactCollection owners,
			CalendarInfo info, ActionCollection actions)
			: base(owner)
		{
			_days = ((C1ScheduleStorage)((AppointmentStorage)owner).ScheduleStorage).Days;
			_actions = actions;
			_reminders = reminders;
			_statuses = statuses;
			_labels = labels;
			_categories = categories;
			_resources = resources;
			_contacts = contacts;
			_owners = owners;
			_info = info;
			_enableEvents = true;
		}

		#endregion //ctor

		#region object model

		bool _enableEvents;

		/// <summary>
		/// Returns the <see cref="AppointmentStorage"/> object that owns this collection.
		/// </summary>
		public AppointmentStorage ParentStorage
		{
			get { return OwnerInternal as AppointmentStorage; }
		}
		ActionCollection _actions;
		/// <summary>
		/// Returns the collection of appointment actions.
		/// </summary>
		public ActionCollection Actions
		{
			get { return _actions; }
		}
		StatusCollection _statuses;
		/// <summary>
		/// Returns the collection of appointment statuses.
		/// </summary>
		public StatusCollection Statuses
		{
			get { return _statuses; }
		}
		ContactCollection _contacts;
		/// <summary>
		/// Returns the collection of appointment contacts.
		/// </summary>
		public ContactCollection Contacts
		{
			get { return _contacts; }
		}
		ContactCollection _owners;
		/// <summary>
		/// Returns the collection of appointment owners.
		/// </summary>
		public ContactCollection Owners
		{
			get { return _owners; }
		}
		ReminderCollection _reminders;
		/// <summary>
		/// Returns the collection of appointment reminders.
		/// </summary>
		public ReminderCollection Reminders
		{
			get { return _reminders; }
		}
		LabelCollection _labels;
		/// <summary>
		/// Returns the collection of appointment labels.
		/// </summary>
		public LabelCollection Labels
		{
			get { return _labels; }
		}
		CategoryCollection _categories;
		/// <summary>
		/// Returns the collection of appointment categories.
		/// </summary>
		public CategoryCollection Categories
		{
			get { return _categories; }
		}
		ResourceCollection _resources;
		/// <summary>
		/// Returns the collection of appointment resources.
		/// </summary>
		public ResourceCollection Resources
		{
			get { return _resources; }
		}
		CalendarInfo _info;
		/// <summary>
		/// Returns the <see cref="CalendarInfo"/> object that contains information about
		/// visible and working hours, scroll times and so on.
		/// </summary>
		public CalendarInfo CalendarInfo
		{
			get { return _info; }
		}
		DayCollection _days;
		/// <summary>
		/// Gets <see cref="DayCollection"/> of <see cref="DayInfo"/> objects that contain (or can contain) appointments in this collection.
		/// </summary>
		public DayCollection Days
		{
			get { return _days; }
		}

		#endregion //object model

		#region methods

		/// <summary>
		/// Creates a new appointment using a default start date/time and default duration
		/// and initializes dates based on the current time. Please note: in case
        /// when no start date/time is specified then DateTime.Now is used.
		/// </summary>
		/// <returns>New <see cref="Appointment"/> object.</returns>
		public Appointment Add()
		{
			Appointment apt
				= new Appointment();
			Add(apt);
			return apt;
		}

		/// <summary>
		/// Creates a new appointment with the specified start and end time.
		/// </summary>
		/// <param name="start">The start date and time of the new appointment.</param>
		/// <param name="end">The end date and time of the new appointment.</param>
		/// <returns>"New <see cref="Appointment"/> object.</returns>
		public Appointment Add(DateTime start, DateTime end)
		{
			Appointment apt
				= new Appointment(start, end);
			Add(apt);
			return apt;
		}

		/// <summary>
		/// Creates a new appointment with the specified start time and duration.
		/// </summary>
		/// <param name="start">The start date and time of the new appointment.</param>
		/// <param name="duration">The duration of the new appointment.</param>
		/// <returns>"New <see cref="Appointment"/> object.</returns>
		public Appointment Add(DateTime start, TimeSpan duration)
		{
			Appointment apt
				= new Appointment(start, duration);
			Add(apt);
			return apt;
		}

		/// <summary>
		/// Creates a new appointment with the specified start and end time and subject.
		/// </summary>
		/// <param name="start">The start date and time of the new appointment.</param>
		/// <param name="end">The end date and time of the new appointment.</param>
		/// <param name="subject">The subject of the new appointment.</param>
		/// <returns>"New <see cref="Appointment"/> object.</returns>
		public Appointment Add(DateTime start, DateTime end, string subject)
		{
			Appointment apt
				= new Appointment(start, end, subject);
			Add(apt);
			return apt;
		}

		/// <summary>
		/// Creates a new appointment with the specified start time and duration and subject.
		/// </summary>
		/// <param name="start">The start date and time of the new appointment.</param>
		/// <param name="duration">The duration of the new appointment.</param>
		/// <param name="subject">The subject of the new appointment.</param>
		/// <returns>"New <see cref="Appointment"/> object.</returns>
		public Appointment Add(DateTime start, TimeSpan duration, string subject)
		{
			Appointment apt
				= new Appointment(start, duration, subject);
			Add(apt);
			return apt;
		}

		// Get occurrence by pattern and start date
		internal static Appointment GetOccurrence(Appointment pattern, DateTime startDate, CalendarInfo info)
		{
			if (!pattern.IsRecurring)
				return null;
			RecurrencePattern patt = pattern.GetRecurrencePattern();
			return patt.GetOccurrence(startDate, info);
		}

		/// <summary>
		/// Returns all appointment occurrences in the specified time period.
		/// Includes both realised and physical (from <see cref="C1ScheduleStorage.DataSource"/>) appointments.
		/// </summary>
		/// <param name="start">The start of the time period.</param>
		/// <param name="end">The end of the time period.</param>
		/// <returns>The collection of all appointment occurrences for the specified time period.</returns>
		public AppointmentList GetOccurrences(DateTime start, DateTime end)
		{
			AppointmentList list = new AppointmentList(this);
			for (int i = 0; i < Count; i++)
				GetOccurences(ref list, Items[i], start, end);
			return list;
		}

		/// <summary>
		/// Gets all appointments that attend the specified group and are private or not.
		/// The same as GetOccurrences(start, end) + check for group membership + check for private.
		/// Includes both realised and physical (from <see cref="C1ScheduleStorage.DataSource"/>) appointments.
		/// </summary>
		/// <param name="groupOwner">The object that defines period of separation of groups of appointments (group options are set for it).</param>
		/// <param name="groupBy">The object that defines the feature, according to which the grouping of appointments is performed.</param>
		/// <param name="start">The start of the time period.</param>
		/// <param name="end">The end of the time period.</param>
		/// <param name="includePrivateAppointments">A value indicating whether to include private appointments or not.</param>
		/// <returns>The collection of appointment occurrences that attend to the specified group.</returns>
		public AppointmentList GetOccurrences(BaseObject groupOwner, string groupBy, DateTime start, DateTime end, bool includePrivateAppointments)
		{
			AppointmentList list = new AppointmentList(this);
			for (int i = 0; i < Count; i++)
				GetOccurences(ref list, Items[i], start, end);
			if (!includePrivateAppointments)
				for (int i = list.Count - 1; i >= 0; i--)
					if (list[i].Private)
						list.RemoveAt(i);
			// groupBy must not be null, because Trim is called on it. A blank or whitespace value
			// skips group filtering.
			groupBy = groupBy.Trim();
			if (!string.IsNullOrEmpty(groupBy))
				for (int i = list.Count - 1; i >= 0; i--)
				{
					if (!list[i].IsGroupMember(groupOwner, groupBy))
						list.RemoveAt(i);
				}
			return list;
		}

		/// <summary>
		/// Returns all occurrences of the given appointment in the specified time period.
		/// </summary>
		/// <param name="appointment">The appointment whose occurrences should be returned.</param>
		/// <param name="start">The start of the time period.</param>
		/// <param name="end">The end of the time period.</param>
		/// <returns>The collection of all occurrences of the given appointment for the specified time period.</returns>
		public AppointmentList GetOccurrences(Appointment appointment, DateTime start, DateTime end)
		{
			AppointmentList list = new AppointmentList(this);
			GetOccurences(ref list, appointment, start, end);
			return list;
		}

		// Used in GetOccurrences, RefreshData(full) and in RefreshData(start, end).
		private void GetOccurences(ref AppointmentList list, Appointment appointment, DateTime start, DateTime end)
		{
			if (appointment.IsRecurring)
			{
				RecurrencePattern patt = appointment.GetRecurrencePattern();
				DateTime s = patt.PatternStartDate;
				// getting start date of appointments needed to retrieve occurrences in the time period [start, end]
				if (s < start)
				{
					// The walk starts early enough to catch occurrences that begin before start
					// but are still running inside it. For example, with a 2-hour duration and
					// start on the 10th at 00:00, the walk begins on the 3rd.
					s = start.Subtract(appointment.Duration).AddDays(-6).Date; // extra 6 days for non-whole-day appointments
				}
				// if an exception has been moved backward to the past, we should calculate
				// appointments from the beginning of this exception
				foreach (Appointment ex in patt.Exceptions)
				{
					if (ex.Start < s)
						s = ex.Start.Date;
				}

				if (!patt.NoEndDate)
				{
					// calculating real end date/time of recurring event
					// Past the pattern end, the walk stops at the last day of the pattern, or at
					// the latest exception start if one was moved later, plus one day.
					if (end > patt.PatternEndDate.Date.AddDays(1))
					{
						end = patt.PatternEndDate;
						// if an exception has been moved forward to the future, use its start for calculations
						foreach (Appointment ex in patt.Exceptions)
						{
							if (ex.Start > end)
								end = ex.Start;
						}
						end = end.Date.AddDays(1);
					}
				}
				// When start and end fall on the same instant, one minute is added so the loop
				// runs at least once.
				end = s == end ? s.AddMinutes(1) : end;
				// enumerating of appointments by local dates
				while (s < end)
				{
					Appointment cur = AppointmentCollection.GetOccurrence(appointment, s, _info);
					if (cur != null)
					{
						// A zero-length appointment does not overlap any range, so it is kept only
						// when it starts exactly at start.
						if ((cur.Start < end && cur.End > start)
							|| (cur.Duration.Ticks == 0L && cur.Start == start))
							list.AddSorted(cur);
					}
					s = s.AddDays(1);
				}
			}
			else
			{
				// A single appointment is clipped to the first calendar date. Its reminder and
				// action are registered as a side effect of being in range.
				if (start < _info.FirstDate)
					start = _info.FirstDate;

				if (appointment.Start < end && appointment.End > start
					|| (appointment.Duration.Ticks == 0L && appointment.Start == start))
				{
					list.AddSorted(appointment);
					// add reminder
					if (appointment.Reminder != null)
						_reminders.Add(appointment.Reminder);
					// add action
					if (appointment.Action != null)
						_actions.Add(appointment.Action);
				}
			}
		}

		/// <summary>
		/// Refreshes data contained in C1.Schedule library: lists of reminders and occurrences of appointments.
		/// </summary>
		/// <param name="full">A value indicating full update (including data source) or quick update (not including data source).</param>
		public void RefreshData(bool full)
		{
			// EndUpdate in the finally block always pairs with BeginUpdate, even if regeneration
			// throws.
			try
			{
				_days.BeginUpdate();
				// A full refresh also empties the actions and reminders and rebuilds the days. A
				// quick refresh only clears the appointments from the existing days.
				if (full)
				{
					// remove all reminders
					_actions.Clear();
					_reminders.Clear();
					// remove all occurrences
					_days.Clear();
					_days.FillDayCollection();
				}
				else
				{
					// remove all occurrences
					_days.ClearAppointments();
				}

				// enumerating all "physical" appointments
				DateTime start = _info.FirstDate;
				DateTime end = _info.LastTime;
				for (int i = 0; i < Count; i++)
				{
					Appointment apt = Items[i];
					if (apt.IsRecurring)
						apt.GetRecurrencePattern().SetDirty(); // force update of all exceptions' properties
					else
						_days.AddAppointment(apt);
					GetOccurrences(apt, start, end);
				}
			}
			finally
			{
				_days.EndUpdate();
			}
		}

		/// <summary>
		/// Refreshes data in specified time period: lists of reminders and occurrences of appointments.
		/// Call this method in C1ScheduleStorage_RefreshingCalendar event handler.
		/// </summary>
		/// <param name="start">The start of the time period.</param>
		/// <param name="end">The end of the time period.</param>
		public void RefreshData(DateTime start, DateTime end)
		{
			try
			{
				_days.BeginUpdate();
				// removing out-of-date DayInfo objects
				_days.FillDayCollection(start, end);
				// regenerating appointments in time period [start, end], including DayInfo objects
				for (int i = 0; i < Count; i++)
				{
					Appointment apt = Items[i];
					if (apt.IsRecurring)
					{
						RecurrencePattern patt = apt.GetRecurrencePattern();
						// A series is rebuilt when its pattern starts inside the period. A pattern
						// with a fixed end date that finished before start, and whose Occurrences
						// is zero, is skipped unless one of its exceptions overlaps the period.
						bool update = patt.PatternStartDate >= start && patt.PatternStartDate < end;
						if (!patt.NoEndDate && patt.Occurrences == 0 && patt.PatternEndDate < start)
							update = false;
						if (!update)
						{
							foreach (Appointment ex in patt.Exceptions)
							{
								if (ex.Start < end && ex.End >= start)
								{
									update = true;
									break;
								}
							}
						}
						if (update)
						{
							_days.RemoveAppointment(apt, true);
							apt.GetRecurrencePattern().SetDirty();
							// A recurring series is regenerated over the whole calendar range, not
							// only [start, end].
							GetOccurrences(apt, _info.FirstDate, _info.LastTime);
						}
					}
					else
					{
						// check should be not apt.Start >= start && apt.Start < end but apt.Start < end && apt.End >= start,
						// otherwise if apt.Start < start && apt.End >= start in Timeline in Year view appt will be updated only for month containing start analog Start.
						if (apt.Start < end && apt.End >= start)
						{
							_days.AddAppointment(apt);
							GetOccurrences(apt, start, end);
						}
					}
				}
			}
			finally
			{
				_days.EndUpdate();
			}
		}

		/// <summary>
		/// Returns all intersections of the given appointment including appointments from storage
		/// and from data source.
		/// </summary>
		/// <param name="appointment"><see cref="Appointment"/> object that intersections should be returned.</param>
		/// <returns>Collection of all intersections of the given appointment.</returns>
		public AppointmentList GetConflicts(Appointment appointment)
		{
			AppointmentList list, conflicts;
			// The search covers whole days, from midnight of the start date to the midnight after
			// the end date. The appointment itself is skipped; other occurrences with an equal
			// value are skipped as well.
			list = GetOccurrences(appointment.Start.Date, appointment.End.Date.AddDays(1));
			conflicts = new AppointmentList(this);
			for (int i = 0; i < list.Count; i++)
			{
				Appointment cur = list[i];
				if (cur.Equals(appointment))
					continue;
				if (IsConflict(cur, appointment))
					conflicts.Add(cur);
			}
			return conflicts;
		}

		// Determines intersection of two appointments
		private static bool IsConflict(Appointment app1, Appointment app2)
		{
			// Ranges that only touch do not conflict. For example, 9:00–10:00 and 10:00–11:00
			// share only the boundary and return false.
			if (app1.Start >= app2.End || app2.Start >= app1.End)
				return false;
			return true;
		}

		#endregion //methods

		#region BaseCollection overridens

		// Clears collection (removes all reminders as a part of removing all appointments).
		/// <include file='CollectionDocs.xml' path='//Member[@name="ClearItems"]/*'/>
		protected override void ClearItems()
		{
			// Each removal goes through RemoveItem, so the removed event is raised for every
			// appointment.
			_days.ClearAppointments();
			while (Items.Count > 0)
				RemoveItem(0);
		}

		/// <include file='CollectionDocs.xml' path='//Member[@name="RemoveItem"]/*'/>
		protected override void RemoveItem(int index)
		{
			Appointment apt = Items[index];
			// The base removal runs first, so handlers of the removed event see the appointment
			// already gone from the collection.
			base.RemoveItem(index);
			apt.InCollection = false;
			OnAppointmentRemoved(this, new AppointmentEventArgs(apt));
		}

		/// <include file='CollectionDocs.xml' path='//Member[@name="InsertItem"]/*'/>
		protected override void InsertItem(int index, Appointment item)
		{
			item.ParentCollection = this;
			item.InCollection = true;
			// Occurrences are generated before the base insert, so the item is not yet in Items
			// while they are built.
			GetOccurrences(item, _info.FirstDate, _info.LastTime);
			if (!item.IsRecurring)
				_days.AddAppointment(item);
			base.InsertItem(index, item);
			if (_enableEvents)
				OnAppointmentAdded(this, new AppointmentEventArgs(item));
		}

		/// <include file='CollectionDocs.xml' path='//Member[@name="SetItem"]/*'/>
		protected override void SetItem(int index, Appointment item)
		{
			base.SetItem(index, item);
		}

		// Adds a number of items to this collection by adding each item separately.
        // Appointment objects should be initialized here to avoid premature detaching of their reccurences,
        // that have already been added (#140855).
		/// <include file='CollectionDocs.xml' path='//Member[@name="AddRange"]/*'/>
		public override void AddRange(Appointment[] items)
		{
			// The added event is not raised for bulk additions, and the reminders are cleared
			// beforehand. _enableEvents is not restored if base.AddRange throws.
			_enableEvents = false;
			_reminders.Clear();
			base.AddRange(items);
			_enableEvents = true;
		}

		#endregion //BaseCollection overridens
	}

	/// <summary>
	/// Represents a typed collection of appointments.
	/// </summary>
	[Serializable]
	public class AppointmentList : System.Collections.ObjectModel.Collection<Appointment>
	{
		[NonSerialized]
		private Collection<Appointment> _owner;
		[NonSerialized]
		private List<Appointment> _items;
		[NonSerialized]
		private IComparer<Appointment> _comparer = HashCodeAppointmentComparer.Instance;

		///<summary>
		/// Initializes new instance of <see cref="AppointmentList"/>.
		///</summary>
		///<param name="owner"></param>
		public AppointmentList(AppointmentCollection owner)
		{
			_owner = owner;
			// The base Collection created with the parameterless constructor holds a List, so this
			// cast exposes its Sort and BinarySearch.
			_items = (List<Appointment>)Items;
		}

		internal Collection<Appointment> SourceCollection
		{
			get { return _owner; }
			set { _owner = value; }
		}

		///<summary>
		/// Sorts the elements in the entire <see cref="AppointmentList"/> using the default comparer.
		///</summary>
		public void Sort()
		{
			_items.Sort(Comparer);
		}
		///<summary>
		/// Sorts the elements in the entire <see cref="AppointmentList"/> using the specified <see cref="Comparison{T}"/>.
		///</summary>
		///<param name="comparison">The <see cref="Comparison{T}"/> to use when comparing elements.</param>
		public void Sort(Comparison<Appointment> comparison)
		{
			_items.Sort(comparison);
		}
		///<summary>
		/// Sorts the elements in the entire <see cref="AppointmentList"/> using the specified comparer.
		///</summary>
		///<param name="comparer">The <see cref="IComparer{T}"/> implementation to use when comparing elements, or <c>null</c> to use the default comparer.</param>
		public void Sort(IComparer<Appointment> comparer)
		{
			_items.Sort(comparer ?? Comparer);
		}
		///<summary>
		/// Sorts the elements in a range of elements in <see cref="AppointmentList"/> using the specified comparer.
		///</summary>
		///<param name="index">The zero-based starting index of the range to sort.</param>
		///<param name="count">The length of the range to sort.</param>
		///<param name="comparer">The <see cref="IComparer{T}"/> implementation to use when comparing elements, or <c>null</c> to use the default comparer.</param>
		public void Sort(int index, int count, IComparer<Appointment> comparer)
		{
			_items.Sort(index, count, comparer ?? Comparer);
		}

		internal AppointmentList Copy()
		{
			AppointmentList list = new AppointmentList((AppointmentCollection)_owner);
			for (int i = 0; i < Count; i++)
			{
				list.Add(Items[i]);
			}
			return list;
		}

		internal void SortWithComparer()
		{
			_items.Sort(_comparer);
		}

		/// <summary>
		/// The list must stay sorted by _comparer for the binary search to work. An item whose hash
		/// code equals one already present is not inserted, even if it is a different appointment.
		/// </summary>
		internal void AddSorted(Appointment a)
		{
			int ind = _items.BinarySearch(a, _comparer);
			if (ind < 0)
			{
				ind = ~ind;
				_items.Insert(ind, a);
			}
		}

		[NonSerialized]
		private static AppointmentComparer Comparer = AppointmentComparer.Default;
	}
}

internal class HashCodeAppointmentComparer : System.Collections.Generic.Comparer<C1.Schedule.Appointment>
{
	private static HashCodeAppointmentComparer _default;
	public static HashCodeAppointmentComparer Instance
	{
		get { return _default ?? (_default = new HashCodeAppointmentComparer()); }
	}

	public override int Compare(C1.Schedule.Appointment a, C1.Schedule.Appointment b)
	{
		// Orders by hash code only, to give fast lookup and duplicate detection. It has nothing to
		// do with time.
		return a.GetHashCode().CompareTo(b.GetHashCode());
	}
}
