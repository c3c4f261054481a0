using System;
using System.Collections.Generic;

namespace C1.Schedule
{
	/// <summary>
	/// One day of the calendar and the appointments (single ones and generated occurrences) that
	/// fall on it.
	/// </summary>
	public class DayInfo
	{
		private readonly DateTime _date;
		private readonly List<Appointment> _appointments = new List<Appointment>();

		internal DayInfo(DateTime date)
		{
			_date = date.Date;
		}

		/// <summary>
		/// Gets the date.
		/// </summary>
		public DateTime Date
		{
			get { return _date; }
		}

		/// <summary>
		/// Gets the appointments of the day, in order of their start.
		/// </summary>
		public IList<Appointment> Appointments
		{
			get { return _appointments.AsReadOnly(); }
		}

		internal void Add(Appointment apt)
		{
			if (_appointments.Contains(apt))
				return;
			int i = 0;
			while (i < _appointments.Count && _appointments[i].Start <= apt.Start)
				i++;
			_appointments.Insert(i, apt);
		}

		internal bool Remove(Appointment apt)
		{
			return _appointments.Remove(apt);
		}

		internal int RemoveAll(Predicate<Appointment> match)
		{
			return _appointments.RemoveAll(match);
		}

		internal void Clear()
		{
			_appointments.Clear();
		}
	}

	/// <summary>
	/// The days of a storage's calendar range with their appointments. Days are made when an
	/// appointment first falls on them, or by <see cref="FillDayCollection(DateTime, DateTime)"/>.
	/// </summary>
	public class DayCollection
	{
		private readonly C1ScheduleStorage _storage;
		private readonly SortedDictionary<DateTime, DayInfo> _days = new SortedDictionary<DateTime, DayInfo>();
		private int _updateLevel;
		private bool _changed;

		internal DayCollection(C1ScheduleStorage storage)
		{
			_storage = storage;
		}

		/// <summary>
		/// Occurs when the appointments of the days have changed, once per update batch.
		/// </summary>
		public event EventHandler Changed;

		/// <summary>
		/// Gets the number of days made.
		/// </summary>
		public int Count
		{
			get { return _days.Count; }
		}

		/// <summary>
		/// Gets the day of the given date, or null when no day has been made for it.
		/// </summary>
		public DayInfo this[DateTime date]
		{
			get
			{
				DayInfo day;
				_days.TryGetValue(date.Date, out day);
				return day;
			}
		}

		/// <summary>
		/// Starts a batch of changes; <see cref="Changed"/> is raised once at the matching <see cref="EndUpdate"/>.
		/// </summary>
		public void BeginUpdate()
		{
			_updateLevel++;
		}

		/// <summary>
		/// Ends a batch of changes.
		/// </summary>
		public void EndUpdate()
		{
			if (_updateLevel > 0)
				_updateLevel--;
			if (_updateLevel == 0 && _changed)
				OnChanged();
		}

		private void OnChanged()
		{
			if (_updateLevel > 0)
			{
				_changed = true;
				return;
			}
			_changed = false;
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private DayInfo GetOrCreate(DateTime date)
		{
			DayInfo day;
			if (!_days.TryGetValue(date, out day))
			{
				day = new DayInfo(date);
				_days.Add(date, day);
			}
			return day;
		}

		/// <summary>
		/// Adds the appointment to every day of the calendar range it falls on.
		/// </summary>
		internal void AddAppointment(Appointment apt)
		{
			CalendarInfo info = _storage.Info;
			DateTime first = apt.Start.Date;
			// An appointment ending at midnight does not fall on the day it ends on.
			DateTime last = apt.End > apt.Start ? apt.End.AddTicks(-1).Date : first;
			if (first < info.FirstDate)
				first = info.FirstDate;
			if (last > info.LastDate)
				last = info.LastDate;
			for (DateTime d = first; d <= last; d = d.AddDays(1))
				GetOrCreate(d).Add(apt);
			OnChanged();
		}

		/// <summary>
		/// Removes the appointment from every day.
		/// </summary>
		internal void RemoveAppointment(Appointment apt)
		{
			RemoveAppointment(apt, false);
		}

		/// <summary>
		/// Removes the appointment from every day; with <paramref name="withOccurrences"/> its
		/// generated occurrences and exceptions go too.
		/// </summary>
		internal void RemoveAppointment(Appointment apt, bool withOccurrences)
		{
			foreach (DayInfo day in _days.Values)
			{
				if (withOccurrences)
					day.RemoveAll(a => a == apt || a.ParentRecurrence == apt);
				else
					day.Remove(apt);
			}
			OnChanged();
		}

		/// <summary>
		/// Moves the appointment to the days it falls on now.
		/// </summary>
		internal void ChangeAppointment(Appointment apt)
		{
			BeginUpdate();
			RemoveAppointment(apt);
			AddAppointment(apt);
			EndUpdate();
		}

		/// <summary>
		/// Removes the appointments from all days and keeps the days.
		/// </summary>
		internal void ClearAppointments()
		{
			foreach (DayInfo day in _days.Values)
				day.Clear();
			OnChanged();
		}

		/// <summary>
		/// Removes all days.
		/// </summary>
		internal void Clear()
		{
			_days.Clear();
			OnChanged();
		}

		/// <summary>
		/// Makes the days of the whole calendar range.
		/// </summary>
		internal void FillDayCollection()
		{
			FillDayCollection(_storage.Info.FirstDate, _storage.Info.LastTime);
		}

		/// <summary>
		/// Drops the days outside [start, end] and makes every day inside it.
		/// </summary>
		internal void FillDayCollection(DateTime start, DateTime end)
		{
			List<DateTime> outside = new List<DateTime>();
			foreach (DateTime date in _days.Keys)
			{
				if (date < start.Date || date > end)
					outside.Add(date);
			}
			foreach (DateTime date in outside)
				_days.Remove(date);
			for (DateTime d = start.Date; d <= end; d = d.AddDays(1))
				GetOrCreate(d);
			OnChanged();
		}
	}
}
