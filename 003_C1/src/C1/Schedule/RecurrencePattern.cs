using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;

namespace C1.Schedule
{
	/// <summary>
	/// The pattern of a recurring appointment: how often it repeats, from when and until when, and
	/// which of its occurrences were changed (exceptions) or deleted.
	/// </summary>
	[Serializable]
	public class RecurrencePattern
	{
		internal const string ElementName = "RecurrencePattern";

		private readonly Appointment _parent;
		private RecurrenceTypeEnum _recurrenceType = RecurrenceTypeEnum.Weekly;
		private int _interval = 1;
		private WeekDaysEnum _dayOfWeekMask;
		private int _dayOfMonth;
		private int _monthOfYear;
		private WeekOfMonthEnum _instance = WeekOfMonthEnum.First;
		private DateTime _patternStartDate;
		private DateTime _patternEndDate;
		private bool _noEndDate = true;
		private int _occurrences;
		private readonly List<Appointment> _exceptions = new List<Appointment>();
		private readonly List<Appointment> _removedOccurrences = new List<Appointment>();
		[NonSerialized]
		private Dictionary<DateTime, Appointment> _occurrenceCache;
		[NonSerialized]
		private DateTime? _lastOccurrenceDate;
		[NonSerialized]
		private CalendarInfo _defaultInfo;

		/// <summary>
		/// A weekly pattern on the weekday of the appointment's start, from its date with no end.
		/// </summary>
		internal RecurrencePattern(Appointment parent)
		{
			_parent = parent;
			DateTime start = parent.Start;
			_patternStartDate = start.Date;
			_patternEndDate = start.Date;
			_dayOfWeekMask = RecurrenceRuleCodec.ToWeekDaysEnum(start.DayOfWeek);
			_dayOfMonth = start.Day;
			_monthOfYear = start.Month;
		}

		#region properties

		/// <summary>Gets the appointment that holds the pattern.</summary>
		public Appointment ParentAppointment
		{
			get { return _parent; }
		}

		/// <summary>Gets the calendar settings the pattern is read with.</summary>
		public CalendarInfo Info
		{
			get
			{
				if (_parent.ParentCollection != null)
					return _parent.ParentCollection.CalendarInfo;
				return _defaultInfo ?? (_defaultInfo = new CalendarInfo());
			}
		}

		/// <summary>Gets or sets the kind of the pattern.</summary>
		public RecurrenceTypeEnum RecurrenceType
		{
			get { return _recurrenceType; }
			set { _recurrenceType = value; Changed(); }
		}

		/// <summary>Gets or sets the number of days, weeks, months or years between occurrences.</summary>
		public int Interval
		{
			get { return _interval; }
			set { _interval = value; Changed(); }
		}

		/// <summary>Gets or sets the days of week of weekly and Nth-day patterns.</summary>
		public WeekDaysEnum DayOfWeekMask
		{
			get { return _dayOfWeekMask; }
			set { _dayOfWeekMask = value; Changed(); }
		}

		/// <summary>Gets or sets the day of month of monthly and yearly patterns.</summary>
		public int DayOfMonth
		{
			get { return _dayOfMonth; }
			set { _dayOfMonth = value; Changed(); }
		}

		/// <summary>Gets or sets the month of yearly patterns.</summary>
		public int MonthOfYear
		{
			get { return _monthOfYear; }
			set { _monthOfYear = value; Changed(); }
		}

		/// <summary>Gets or sets the week of month of Nth-day patterns.</summary>
		public WeekOfMonthEnum Instance
		{
			get { return _instance; }
			set { _instance = value; Changed(); }
		}

		/// <summary>Gets or sets the date of the first occurrence.</summary>
		public DateTime PatternStartDate
		{
			get { return _patternStartDate; }
			set { _patternStartDate = value.Date; Changed(); }
		}

		/// <summary>
		/// Gets or sets the date of the last occurrence; setting it ends the pattern on that date.
		/// With an occurrence count it is the date of the last counted occurrence.
		/// </summary>
		public DateTime PatternEndDate
		{
			get
			{
				if (!_noEndDate && _occurrences > 0)
					return LastOccurrenceDate;
				return _patternEndDate;
			}
			set
			{
				_patternEndDate = value.Date;
				_occurrences = 0;
				_noEndDate = false;
				Changed();
			}
		}

		/// <summary>Gets or sets whether the pattern has no end.</summary>
		public bool NoEndDate
		{
			get { return _noEndDate; }
			set { _noEndDate = value; Changed(); }
		}

		/// <summary>
		/// Gets or sets the number of occurrences; setting a positive number ends the pattern after
		/// that many.
		/// </summary>
		public int Occurrences
		{
			get { return _occurrences; }
			set
			{
				_occurrences = value;
				if (value > 0)
					_noEndDate = false;
				Changed();
			}
		}

		/// <summary>Gets the changed occurrences, kept apart from the pattern.</summary>
		public List<Appointment> Exceptions
		{
			get { return _exceptions; }
		}

		/// <summary>Gets the deleted occurrences.</summary>
		public List<Appointment> RemovedOccurrences
		{
			get { return _removedOccurrences; }
		}

		/// <summary>
		/// Returns the days of <see cref="DayOfWeekMask"/>, Sunday first.
		/// </summary>
		public List<DayOfWeek> GetDaysOfWeek()
		{
			List<DayOfWeek> days = new List<DayOfWeek>();
			for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; day++)
			{
				if ((_dayOfWeekMask & RecurrenceRuleCodec.ToWeekDaysEnum(day)) != 0)
					days.Add(day);
			}
			return days;
		}

		private void Changed()
		{
			SetDirty();
			_parent.NotifyPatternChanged();
		}

		#endregion

		#region occurrences

		/// <summary>
		/// Forgets the generated occurrences and takes them out of the storage's days, so the next
		/// generation builds them from the current values.
		/// </summary>
		internal void SetDirty()
		{
			_occurrenceCache = null;
			_lastOccurrenceDate = null;
			AppointmentCollection collection = _parent.ParentCollection;
			if (collection != null && _parent.InCollection)
				collection.Days.RemoveAppointment(_parent, true);
		}

		/// <summary>
		/// Returns whether the pattern gives an occurrence on the date, ignoring its end.
		/// </summary>
		private bool Matches(DateTime date, CalendarInfo info)
		{
			DateTime start = _patternStartDate.Date;
			if (date < start)
				return false;
			int interval = Math.Max(1, _interval);
			int months = (date.Year - start.Year) * 12 + date.Month - start.Month;
			switch (_recurrenceType)
			{
				case RecurrenceTypeEnum.Daily:
					return (date - start).Days % interval == 0;
				case RecurrenceTypeEnum.Workdays:
					return info.WorkDays.Contains(date.DayOfWeek);
				case RecurrenceTypeEnum.Weekly:
					int weeks = (StartOfWeek(date, info.WeekStart) - StartOfWeek(start, info.WeekStart)).Days / 7;
					return (_dayOfWeekMask & RecurrenceRuleCodec.ToWeekDaysEnum(date.DayOfWeek)) != 0 && weeks % interval == 0;
				case RecurrenceTypeEnum.Monthly:
					return months % interval == 0 && date.Day == Math.Min(_dayOfMonth, DateTime.DaysInMonth(date.Year, date.Month));
				case RecurrenceTypeEnum.MonthlyNth:
					return months % interval == 0 && RecurrenceRule.IsNthDay(date, _instance, _dayOfWeekMask);
				case RecurrenceTypeEnum.Yearly:
					return (date.Year - start.Year) % interval == 0 && date.Month == _monthOfYear
						&& date.Day == Math.Min(_dayOfMonth, DateTime.DaysInMonth(date.Year, date.Month));
				case RecurrenceTypeEnum.YearlyNth:
					return (date.Year - start.Year) % interval == 0 && date.Month == _monthOfYear
						&& RecurrenceRule.IsNthDay(date, _instance, _dayOfWeekMask);
				default:
					return false;
			}
		}

		private static DateTime StartOfWeek(DateTime date, DayOfWeek weekStart)
		{
			return date.AddDays(-(((int)date.DayOfWeek - (int)weekStart + 7) % 7));
		}

		/// <summary>
		/// The date of the last occurrence of a pattern that ends after a number of occurrences.
		/// </summary>
		private DateTime LastOccurrenceDate
		{
			get
			{
				if (_lastOccurrenceDate == null)
				{
					CalendarInfo info = Info;
					DateTime last = _patternStartDate.Date;
					int count = 0;
					for (DateTime d = _patternStartDate.Date; count < _occurrences && d <= info.LastDate; d = d.AddDays(1))
					{
						if (Matches(d, info))
						{
							count++;
							last = d;
						}
					}
					_lastOccurrenceDate = last;
				}
				return _lastOccurrenceDate.Value;
			}
		}

		/// <summary>
		/// Returns the appointment of the series on the given date: an exception that starts on it,
		/// else the occurrence the pattern gives, unless it was deleted or changed; null when there
		/// is none. What is returned is added to the storage's days.
		/// </summary>
		internal Appointment GetOccurrence(DateTime startDate, CalendarInfo info)
		{
			DateTime date = startDate.Date;
			Appointment result = null;
			foreach (Appointment ex in _exceptions)
			{
				if (ex.Start.Date == date)
				{
					result = ex;
					break;
				}
			}
			if (result == null)
			{
				if (!Matches(date, info) || (!_noEndDate && date > PatternEndDate.Date))
					return null;
				foreach (Appointment removed in _removedOccurrences)
				{
					if (removed.OriginalDate == date)
						return null;
				}
				foreach (Appointment ex in _exceptions)
				{
					if (ex.OriginalDate == date)
						return null;
				}
				if (_occurrenceCache == null)
					_occurrenceCache = new Dictionary<DateTime, Appointment>();
				if (!_occurrenceCache.TryGetValue(date, out result))
				{
					result = _parent.CreateOccurrence(date, RecurrenceStateEnum.Occurrence);
					_occurrenceCache.Add(date, result);
				}
			}
			AppointmentCollection collection = _parent.ParentCollection;
			if (collection != null && _parent.InCollection)
				collection.Days.AddAppointment(result);
			return result;
		}

		/// <summary>
		/// Returns the exceptions that start in [first, last]; unless <paramref name="exceptionsOnly"/>
		/// is set, the occurrences of the period are returned too.
		/// </summary>
		internal List<Appointment> GetOccurrences(DateTime first, DateTime last, bool exceptionsOnly)
		{
			List<Appointment> list = new List<Appointment>();
			if (exceptionsOnly)
			{
				foreach (Appointment ex in _exceptions)
				{
					if (ex.Start >= first && ex.Start <= last)
						list.Add(ex);
				}
				return list;
			}
			for (DateTime d = first.Date; d <= last; d = d.AddDays(1))
			{
				Appointment apt = GetOccurrence(d, Info);
				if (apt != null && apt.Start >= first && apt.Start <= last && !list.Contains(apt))
					list.Add(apt);
			}
			return list;
		}

		internal void AddException(Appointment exception)
		{
			if (!_exceptions.Contains(exception))
				_exceptions.Add(exception);
		}

		internal void RemoveOccurrence(Appointment occurrence)
		{
			_exceptions.Remove(occurrence);
			if (_occurrenceCache != null)
				_occurrenceCache.Remove(occurrence.OriginalDate);
			if (!_removedOccurrences.Contains(occurrence))
				_removedOccurrences.Add(occurrence);
		}

		/// <summary>
		/// Copies the pattern, its exceptions and deleted occurrences for another master.
		/// </summary>
		internal RecurrencePattern Clone(Appointment parent)
		{
			RecurrencePattern clone = new RecurrencePattern(parent);
			clone._recurrenceType = _recurrenceType;
			clone._interval = _interval;
			clone._dayOfWeekMask = _dayOfWeekMask;
			clone._dayOfMonth = _dayOfMonth;
			clone._monthOfYear = _monthOfYear;
			clone._instance = _instance;
			clone._patternStartDate = _patternStartDate;
			clone._patternEndDate = _patternEndDate;
			clone._noEndDate = _noEndDate;
			clone._occurrences = _occurrences;
			foreach (Appointment ex in _exceptions)
				clone._exceptions.Add(ex.CopyOccurrence(parent));
			foreach (Appointment removed in _removedOccurrences)
				clone._removedOccurrences.Add(removed.CopyOccurrence(parent));
			return clone;
		}

		#endregion

		#region XML

		internal XElement ToXElement()
		{
			XElement element = new XElement(ElementName,
				new XElement("RecurrenceType", _recurrenceType.ToString()),
				new XElement("Interval", XmlConvert.ToString(_interval)),
				new XElement("DayOfWeekMask", XmlConvert.ToString((int)_dayOfWeekMask)),
				new XElement("DayOfMonth", XmlConvert.ToString(_dayOfMonth)),
				new XElement("MonthOfYear", XmlConvert.ToString(_monthOfYear)),
				new XElement("Instance", _instance.ToString()),
				new XElement("PatternStartDate", Appointment.FormatDate(_patternStartDate)),
				new XElement("PatternEndDate", Appointment.FormatDate(_patternEndDate)),
				new XElement("NoEndDate", XmlConvert.ToString(_noEndDate)),
				new XElement("Occurrences", XmlConvert.ToString(_occurrences)));
			if (_exceptions.Count > 0)
			{
				XElement exceptions = new XElement("Exceptions");
				foreach (Appointment ex in _exceptions)
					exceptions.Add(ex.ToXElement());
				element.Add(exceptions);
			}
			if (_removedOccurrences.Count > 0)
			{
				XElement removed = new XElement("RemovedOccurrences");
				foreach (Appointment apt in _removedOccurrences)
					removed.Add(new XElement("Date", Appointment.FormatDate(apt.OriginalDate)));
				element.Add(removed);
			}
			return element;
		}

		internal void FromXElement(XElement element)
		{
			_recurrenceType = (RecurrenceTypeEnum)Enum.Parse(typeof(RecurrenceTypeEnum), (string)element.Element("RecurrenceType"));
			_interval = XmlConvert.ToInt32((string)element.Element("Interval"));
			_dayOfWeekMask = (WeekDaysEnum)XmlConvert.ToInt32((string)element.Element("DayOfWeekMask"));
			_dayOfMonth = XmlConvert.ToInt32((string)element.Element("DayOfMonth"));
			_monthOfYear = XmlConvert.ToInt32((string)element.Element("MonthOfYear"));
			_instance = (WeekOfMonthEnum)Enum.Parse(typeof(WeekOfMonthEnum), (string)element.Element("Instance"));
			_patternStartDate = Appointment.ParseDate((string)element.Element("PatternStartDate"));
			_patternEndDate = Appointment.ParseDate((string)element.Element("PatternEndDate"));
			_noEndDate = XmlConvert.ToBoolean((string)element.Element("NoEndDate"));
			_occurrences = XmlConvert.ToInt32((string)element.Element("Occurrences"));
			_exceptions.Clear();
			_removedOccurrences.Clear();
			XElement exceptions = element.Element("Exceptions");
			if (exceptions != null)
			{
				foreach (XElement ex in exceptions.Elements())
					_exceptions.Add(_parent.ReadException(ex));
			}
			XElement removed = element.Element("RemovedOccurrences");
			if (removed != null)
			{
				foreach (XElement date in removed.Elements("Date"))
					_removedOccurrences.Add(_parent.CreateOccurrence(Appointment.ParseDate(date.Value), RecurrenceStateEnum.Removed));
			}
			SetDirty();
		}

		#endregion
	}
}
