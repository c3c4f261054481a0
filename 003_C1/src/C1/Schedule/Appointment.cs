using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Linq;

namespace C1.Schedule
{
	/// <summary>
	/// An appointment: a time span with a subject and its details. A recurring appointment holds a
	/// <see cref="RecurrencePattern"/>, from which its occurrences are generated.
	/// </summary>
	/// <remarks>
	/// Labels, statuses, categories, resources and contacts are kept by id when the appointment is
	/// stored, and found again in the storage's collections once the appointment is in one.
	/// </remarks>
	[Serializable]
	public class Appointment : BasePersistableObject
	{
		private DateTime _start;
		private TimeSpan _duration;
		private string _subject = string.Empty;
		private string _body = string.Empty;
		private string _location = string.Empty;
		private string _customData = string.Empty;
		private string _appointmentType = string.Empty;
		private bool _allDayEvent;
		private bool _private;
		private ImportanceEnum _importance = ImportanceEnum.Normal;
		private bool _reminderSet;
		private bool _reminderPlaySound;
		private TimeSpan _reminderTimeBeforeStart = TimeSpan.FromMinutes(15);
		private RecurrenceStateEnum _recurrenceState = RecurrenceStateEnum.NotRecurring;
		private RecurrencePattern _pattern;
		private Appointment _parentRecurrence;
		private DateTime _originalDate;
		private Guid _labelId;
		private Guid _statusId;
		private Guid _ownerId;
		private Guid[] _categoryIds;
		private Guid[] _resourceIds;
		private Guid[] _linkIds;
		[NonSerialized]
		private Label _label;
		[NonSerialized]
		private Status _status;
		[NonSerialized]
		private Contact _owner;
		[NonSerialized]
		private List<Category> _categories;
		[NonSerialized]
		private List<Resource> _resources;
		[NonSerialized]
		private List<Contact> _links;
		[NonSerialized]
		private AppointmentCollection _parentCollection;
		[NonSerialized]
		private bool _inCollection;
		[NonSerialized]
		private Reminder _reminder;
		[NonSerialized]
		private Action _action;

		#region ctor

		/// <summary>
		/// Creates an appointment starting now, 30 minutes long.
		/// </summary>
		public Appointment() : this(DateTime.Now, TimeSpan.FromMinutes(30))
		{
		}

		/// <summary>
		/// Creates an appointment with the given start and end.
		/// </summary>
		public Appointment(DateTime start, DateTime end) : this(start, end - start)
		{
		}

		/// <summary>
		/// Creates an appointment with the given start and duration.
		/// </summary>
		public Appointment(DateTime start, TimeSpan duration)
		{
			_start = start;
			_duration = duration;
		}

		/// <summary>
		/// Creates an appointment with the given start, end and subject.
		/// </summary>
		public Appointment(DateTime start, DateTime end, string subject) : this(start, end)
		{
			_subject = subject ?? string.Empty;
		}

		/// <summary>
		/// Creates an appointment with the given start, duration and subject.
		/// </summary>
		public Appointment(DateTime start, TimeSpan duration, string subject) : this(start, duration)
		{
			_subject = subject ?? string.Empty;
		}

		#endregion

		#region times and text

		/// <summary>
		/// Gets or sets the start; the duration is kept.
		/// </summary>
		public DateTime Start
		{
			get { return _start; }
			set
			{
				if (_start != value)
				{
					_start = value;
					OnPropertyChanged("Start");
				}
			}
		}

		/// <summary>
		/// Gets or sets the end; the start is kept.
		/// </summary>
		public DateTime End
		{
			get { return _start + _duration; }
			set { Duration = value - _start; }
		}

		/// <summary>
		/// Gets or sets the duration.
		/// </summary>
		public TimeSpan Duration
		{
			get { return _duration; }
			set
			{
				if (_duration != value)
				{
					_duration = value;
					OnPropertyChanged("Duration");
				}
			}
		}

		/// <summary>Gets or sets the subject.</summary>
		public string Subject
		{
			get { return _subject; }
			set { SetText(ref _subject, value, "Subject"); }
		}

		/// <summary>Gets or sets the body text.</summary>
		public string Body
		{
			get { return _body; }
			set { SetText(ref _body, value, "Body"); }
		}

		/// <summary>Gets or sets the location.</summary>
		public string Location
		{
			get { return _location; }
			set { SetText(ref _location, value, "Location"); }
		}

		/// <summary>Gets or sets data of the application.</summary>
		public string CustomData
		{
			get { return _customData; }
			set { SetText(ref _customData, value, "CustomData"); }
		}

		/// <summary>Gets or sets the application's kind of the appointment.</summary>
		public string AppointmentType
		{
			get { return _appointmentType; }
			set { SetText(ref _appointmentType, value, "AppointmentType"); }
		}

		private void SetText(ref string field, string value, string name)
		{
			value = value ?? string.Empty;
			if (field != value)
			{
				field = value;
				OnPropertyChanged(name);
			}
		}

		/// <summary>Gets or sets whether the appointment takes whole days.</summary>
		public bool AllDayEvent
		{
			get { return _allDayEvent; }
			set
			{
				if (_allDayEvent != value)
				{
					_allDayEvent = value;
					OnPropertyChanged("AllDayEvent");
				}
			}
		}

		/// <summary>Gets or sets whether the appointment is private.</summary>
		public bool Private
		{
			get { return _private; }
			set
			{
				if (_private != value)
				{
					_private = value;
					OnPropertyChanged("Private");
				}
			}
		}

		/// <summary>Gets or sets the importance.</summary>
		public ImportanceEnum Importance
		{
			get { return _importance; }
			set
			{
				if (_importance != value)
				{
					_importance = value;
					OnPropertyChanged("Importance");
				}
			}
		}

		#endregion

		#region reminder and action

		/// <summary>Gets or sets whether the appointment has a reminder.</summary>
		public bool ReminderSet
		{
			get { return _reminderSet; }
			set
			{
				if (_reminderSet != value)
				{
					_reminderSet = value;
					if (!value)
						_reminder = null;
					OnPropertyChanged("ReminderSet");
				}
			}
		}

		/// <summary>Gets or sets whether the reminder plays a sound.</summary>
		public bool ReminderPlaySound
		{
			get { return _reminderPlaySound; }
			set
			{
				if (_reminderPlaySound != value)
				{
					_reminderPlaySound = value;
					OnPropertyChanged("ReminderPlaySound");
				}
			}
		}

		/// <summary>Gets or sets how long before the start the reminder is due.</summary>
		public TimeSpan ReminderTimeBeforeStart
		{
			get { return _reminderTimeBeforeStart; }
			set
			{
				if (_reminderTimeBeforeStart != value)
				{
					_reminderTimeBeforeStart = value;
					OnPropertyChanged("ReminderTimeBeforeStart");
				}
			}
		}

		/// <summary>
		/// Gets the reminder of the appointment, or null when <see cref="ReminderSet"/> is off.
		/// </summary>
		public Reminder Reminder
		{
			get
			{
				if (!_reminderSet)
					return null;
				return _reminder ?? (_reminder = new Reminder(this));
			}
		}

		/// <summary>
		/// Turns the reminder on.
		/// </summary>
		public void SetReminder()
		{
			ReminderSet = true;
		}

		/// <summary>
		/// Gets or sets the action run at the start of the appointment; null for none.
		/// </summary>
		public Action Action
		{
			get { return _action; }
			set
			{
				if (_action != value)
				{
					_action = value;
					OnPropertyChanged("Action");
				}
			}
		}

		#endregion

		#region lookups

		/// <summary>Gets or sets the label.</summary>
		public Label Label
		{
			get { return Resolve(ref _label, _labelId, ParentCollection == null ? null : ParentCollection.Labels); }
			set { SetLookup(ref _label, ref _labelId, value, "Label"); }
		}

		/// <summary>Gets or sets the busy status.</summary>
		public Status BusyStatus
		{
			get { return Resolve(ref _status, _statusId, ParentCollection == null ? null : ParentCollection.Statuses); }
			set { SetLookup(ref _status, ref _statusId, value, "BusyStatus"); }
		}

		/// <summary>Gets or sets the owner.</summary>
		public Contact Owner
		{
			get { return Resolve(ref _owner, _ownerId, ParentCollection == null ? null : ParentCollection.Owners); }
			set { SetLookup(ref _owner, ref _ownerId, value, "Owner"); }
		}

		/// <summary>
		/// Finds a stored id in the storage's collection, once the appointment is in one.
		/// </summary>
		private static T Resolve<T>(ref T item, Guid id, BaseCollection<T> source) where T : BaseObject
		{
			if (item == null && id != Guid.Empty && source != null)
				item = source[id];
			return item;
		}

		private void SetLookup<T>(ref T item, ref Guid id, T value, string name) where T : BaseObject
		{
			item = value;
			id = value == null ? Guid.Empty : value.Id;
			OnPropertyChanged(name);
		}

		/// <summary>Gets the categories of the appointment.</summary>
		public List<Category> Categories
		{
			get { return ResolveList(ref _categories, ref _categoryIds, ParentCollection == null ? null : ParentCollection.Categories); }
		}

		/// <summary>Gets the resources of the appointment.</summary>
		public List<Resource> Resources
		{
			get { return ResolveList(ref _resources, ref _resourceIds, ParentCollection == null ? null : ParentCollection.Resources); }
		}

		/// <summary>Gets the contacts linked to the appointment.</summary>
		public List<Contact> Links
		{
			get { return ResolveList(ref _links, ref _linkIds, ParentCollection == null ? null : ParentCollection.Contacts); }
		}

		/// <summary>
		/// Finds the stored ids in the storage's collection, once the appointment is in one.
		/// </summary>
		private static List<T> ResolveList<T>(ref List<T> items, ref Guid[] ids, BaseCollection<T> source) where T : BaseObject
		{
			if (items == null)
			{
				if (ids != null && ids.Length > 0 && source == null)
					return new List<T>();
				items = new List<T>();
				if (ids != null)
				{
					foreach (Guid id in ids)
					{
						T item = source[id];
						if (item != null)
							items.Add(item);
					}
				}
				ids = null;
			}
			return items;
		}

		private static Guid[] GetIds<T>(List<T> items, Guid[] ids) where T : BaseObject
		{
			if (items == null)
				return ids;
			Guid[] result = new Guid[items.Count];
			for (int i = 0; i < items.Count; i++)
				result[i] = items[i].Id;
			return result;
		}

		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			_categoryIds = GetIds(_categories, _categoryIds);
			_resourceIds = GetIds(_resources, _resourceIds);
			_linkIds = GetIds(_links, _linkIds);
			if (_label != null)
				_labelId = _label.Id;
			if (_status != null)
				_statusId = _status.Id;
			if (_owner != null)
				_ownerId = _owner.Id;
		}

		/// <summary>
		/// Returns whether the appointment belongs to the group of <paramref name="groupOwner"/>
		/// when appointments are grouped by <paramref name="groupBy"/> ("Resource", "Category",
		/// "Contact", "Owner", "Label" or "Status"). A null owner stands for the group of the
		/// appointments that have none.
		/// </summary>
		public bool IsGroupMember(BaseObject groupOwner, string groupBy)
		{
			switch (groupBy.Trim().ToUpperInvariant())
			{
				case "RESOURCE":
				case "RESOURCES":
					return groupOwner == null ? Resources.Count == 0 : Resources.Contains(groupOwner as Resource);
				case "CATEGORY":
				case "CATEGORIES":
					return groupOwner == null ? Categories.Count == 0 : Categories.Contains(groupOwner as Category);
				case "CONTACT":
				case "CONTACTS":
				case "LINKS":
					return groupOwner == null ? Links.Count == 0 : Links.Contains(groupOwner as Contact);
				case "OWNER":
					return Owner == groupOwner;
				case "LABEL":
					return Label == groupOwner;
				case "STATUS":
				case "BUSYSTATUS":
					return BusyStatus == groupOwner;
				default:
					return true;
			}
		}

		#endregion

		#region collection and recurrence

		/// <summary>
		/// Gets or sets the collection the appointment belongs to (for occurrences, that of the
		/// series). Lookup items read by id are found in its storage's collections.
		/// </summary>
		public AppointmentCollection ParentCollection
		{
			get { return _parentCollection ?? (_parentRecurrence == null ? null : _parentRecurrence._parentCollection); }
			internal set { _parentCollection = value; }
		}

		/// <summary>
		/// Gets or sets whether the appointment is an item of its <see cref="ParentCollection"/>.
		/// </summary>
		internal bool InCollection
		{
			get { return _inCollection; }
			set { _inCollection = value; }
		}

		/// <summary>Gets the place of the appointment in a recurring series.</summary>
		public RecurrenceStateEnum RecurrenceState
		{
			get { return _recurrenceState; }
			internal set { _recurrenceState = value; }
		}

		/// <summary>Gets whether the appointment belongs to a recurring series.</summary>
		public bool IsRecurring
		{
			get { return _recurrenceState != RecurrenceStateEnum.NotRecurring; }
		}

		/// <summary>Gets whether the appointment holds the pattern of a series.</summary>
		public bool IsPattern
		{
			get { return _recurrenceState == RecurrenceStateEnum.Master; }
		}

		/// <summary>Gets whether the appointment is a changed occurrence of a series.</summary>
		public bool IsException
		{
			get { return _recurrenceState == RecurrenceStateEnum.Exception; }
		}

		/// <summary>Gets the appointment holding the pattern of the series, for an occurrence or exception.</summary>
		public Appointment ParentRecurrence
		{
			get { return _parentRecurrence; }
		}

		/// <summary>The date the pattern gave an occurrence or exception, before it was moved.</summary>
		internal DateTime OriginalDate
		{
			get { return _originalDate; }
		}

		/// <summary>
		/// Returns the pattern of the series. For a single appointment a weekly pattern starting on
		/// its date is made, and the appointment becomes the master of a series; for an occurrence
		/// or exception it is the pattern of its master, or null when the master is missing.
		/// </summary>
		public RecurrencePattern GetRecurrencePattern()
		{
			switch (_recurrenceState)
			{
				case RecurrenceStateEnum.Master:
					if (_pattern == null)
						_pattern = new RecurrencePattern(this);
					return _pattern;
				case RecurrenceStateEnum.NotRecurring:
					_pattern = new RecurrencePattern(this);
					_recurrenceState = RecurrenceStateEnum.Master;
					if (_parentCollection != null && _inCollection)
						_parentCollection.OnAppointmentRecurrenceStateChanged(_parentCollection, new AppointmentEventArgs(this));
					return _pattern;
				default:
					return _parentRecurrence == null ? null : _parentRecurrence._pattern;
			}
		}

		/// <summary>
		/// Makes an occurrence of this master on the given date.
		/// </summary>
		internal Appointment CreateOccurrence(DateTime date, RecurrenceStateEnum state)
		{
			Appointment occurrence = new Appointment(date.Date + _start.TimeOfDay, _duration);
			// The state is set first, so copying does not give the occurrence a pattern of its own.
			occurrence._recurrenceState = state;
			occurrence.CopyFrom(this, false);
			occurrence._start = date.Date + _start.TimeOfDay;
			occurrence._parentRecurrence = this;
			occurrence._originalDate = date.Date;
			occurrence._parentCollection = _parentCollection;
			return occurrence;
		}

		/// <summary>
		/// Copies this occurrence or exception for another master.
		/// </summary>
		internal Appointment CopyOccurrence(Appointment master)
		{
			Appointment copy = new Appointment(_start, _duration);
			copy._recurrenceState = _recurrenceState;
			copy.CopyFrom(this, false);
			copy._parentRecurrence = master;
			copy._originalDate = _originalDate;
			copy._parentCollection = master._parentCollection;
			return copy;
		}

		/// <summary>
		/// Reports a change of the pattern as a change of this master.
		/// </summary>
		internal void NotifyPatternChanged()
		{
			OnPropertyChanged("RecurrencePattern");
		}

		/// <summary>
		/// Deletes the appointment: an occurrence or exception is removed from its series, another
		/// appointment from its collection.
		/// </summary>
		public void Delete()
		{
			if ((_recurrenceState == RecurrenceStateEnum.Occurrence || _recurrenceState == RecurrenceStateEnum.Exception) && _parentRecurrence != null)
			{
				_parentRecurrence._pattern.RemoveOccurrence(this);
				_recurrenceState = RecurrenceStateEnum.Removed;
				if (ParentCollection != null)
					ParentCollection.OnAppointmentRemoved(ParentCollection, new AppointmentEventArgs(this));
			}
			else if (ParentCollection != null && _inCollection)
				ParentCollection.Remove(this);
		}

		/// <summary>
		/// A change to an occurrence makes it an exception of its series; every change is reported
		/// to the collection.
		/// </summary>
		protected override void OnChanged()
		{
			if (_recurrenceState == RecurrenceStateEnum.Occurrence && _parentRecurrence != null)
			{
				_recurrenceState = RecurrenceStateEnum.Exception;
				_parentRecurrence._pattern.AddException(this);
			}
			if (_reminder != null)
				_reminder.Update();
			if (ParentCollection != null && (_inCollection || _parentRecurrence != null) && _recurrenceState != RecurrenceStateEnum.Removed)
				ParentCollection.OnAppointmentChanged(ParentCollection, new AppointmentEventArgs(this));
		}

		/// <summary>
		/// Copies the values of another appointment, its pattern included, as one change.
		/// </summary>
		/// <param name="source">The appointment to copy.</param>
		/// <param name="copyId">Whether the id is copied too.</param>
		public void CopyFrom(Appointment source, bool copyId)
		{
			BeginEdit();
			try
			{
				if (copyId)
					Id = source.Id;
				Start = source.Start;
				Duration = source.Duration;
				Subject = source.Subject;
				Body = source.Body;
				Location = source.Location;
				CustomData = source.CustomData;
				AppointmentType = source.AppointmentType;
				AllDayEvent = source.AllDayEvent;
				Private = source.Private;
				Importance = source.Importance;
				ReminderSet = source.ReminderSet;
				ReminderPlaySound = source.ReminderPlaySound;
				ReminderTimeBeforeStart = source.ReminderTimeBeforeStart;
				Label = source.Label;
				BusyStatus = source.BusyStatus;
				Owner = source.Owner;
				Categories.Clear();
				Categories.AddRange(source.Categories);
				Resources.Clear();
				Resources.AddRange(source.Resources);
				Links.Clear();
				Links.AddRange(source.Links);
				if (source._recurrenceState == RecurrenceStateEnum.Master && source._pattern != null
					&& (_recurrenceState == RecurrenceStateEnum.NotRecurring || _recurrenceState == RecurrenceStateEnum.Master))
				{
					_pattern = source._pattern.Clone(this);
					_recurrenceState = RecurrenceStateEnum.Master;
					OnPropertyChanged("RecurrencePattern");
				}
			}
			finally
			{
				EndEdit();
			}
		}

		/// <summary>
		/// Equal to itself, and occurrences of the same series made for the same date are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(this, obj))
				return true;
			Appointment other = obj as Appointment;
			return other != null && _parentRecurrence != null && other._parentRecurrence == _parentRecurrence
				&& other._originalDate == _originalDate;
		}

		/// <summary>
		/// Returns a hash code that stays the same while the appointment lives.
		/// </summary>
		public override int GetHashCode()
		{
			if (_parentRecurrence != null)
				return _parentRecurrence.GetHashCode() ^ _originalDate.GetHashCode();
			return RuntimeHelpers.GetHashCode(this);
		}

		/// <summary>
		/// Returns the subject and the time span.
		/// </summary>
		public override string ToString()
		{
			return _subject + " (" + _start + " - " + End + ")";
		}

		#endregion

		#region XML

		internal static string FormatDate(DateTime value)
		{
			return XmlConvert.ToString(value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		internal static DateTime ParseDate(string value)
		{
			return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.RoundtripKind);
		}

		private static void AddIds(XElement element, string name, Guid[] ids)
		{
			if (ids == null || ids.Length == 0)
				return;
			XElement list = new XElement(name);
			foreach (Guid id in ids)
				list.Add(new XElement("Id", id.ToString()));
			element.Add(list);
		}

		private static Guid[] ReadIds(XElement element, string name)
		{
			XElement list = element.Element(name);
			if (list == null)
				return null;
			List<Guid> ids = new List<Guid>();
			foreach (XElement id in list.Elements("Id"))
				ids.Add(new Guid(id.Value));
			return ids.ToArray();
		}

		private static Guid ReadId(XElement element, string name)
		{
			string value = GetValue(element, name);
			return value == null ? Guid.Empty : new Guid(value);
		}

		protected override void WriteXml(XElement element)
		{
			OnSerializing(default(StreamingContext));
			AddValue(element, "Start", FormatDate(_start));
			AddValue(element, "Duration", XmlConvert.ToString(_duration));
			AddValue(element, "Subject", _subject);
			AddValue(element, "Body", _body);
			AddValue(element, "Location", _location);
			AddValue(element, "CustomData", _customData);
			AddValue(element, "AppointmentType", _appointmentType);
			AddValue(element, "AllDayEvent", XmlConvert.ToString(_allDayEvent));
			AddValue(element, "Private", XmlConvert.ToString(_private));
			AddValue(element, "Importance", _importance.ToString());
			AddValue(element, "ReminderSet", XmlConvert.ToString(_reminderSet));
			AddValue(element, "ReminderPlaySound", XmlConvert.ToString(_reminderPlaySound));
			AddValue(element, "ReminderTimeBeforeStart", XmlConvert.ToString(_reminderTimeBeforeStart));
			AddValue(element, "RecurrenceState", _recurrenceState.ToString());
			if (_originalDate != DateTime.MinValue)
				AddValue(element, "OriginalDate", FormatDate(_originalDate));
			if (_labelId != Guid.Empty)
				AddValue(element, "Label", _labelId.ToString());
			if (_statusId != Guid.Empty)
				AddValue(element, "BusyStatus", _statusId.ToString());
			if (_ownerId != Guid.Empty)
				AddValue(element, "Owner", _ownerId.ToString());
			AddIds(element, "Categories", _categoryIds);
			AddIds(element, "Resources", _resourceIds);
			AddIds(element, "Links", _linkIds);
			if (_recurrenceState == RecurrenceStateEnum.Master && _pattern != null)
				element.Add(_pattern.ToXElement());
		}

		protected override void ReadXml(XElement element)
		{
			_start = ParseDate(GetValue(element, "Start"));
			_duration = XmlConvert.ToTimeSpan(GetValue(element, "Duration"));
			Subject = GetValue(element, "Subject");
			Body = GetValue(element, "Body");
			Location = GetValue(element, "Location");
			CustomData = GetValue(element, "CustomData");
			AppointmentType = GetValue(element, "AppointmentType");
			AllDayEvent = XmlConvert.ToBoolean(GetValue(element, "AllDayEvent") ?? "false");
			Private = XmlConvert.ToBoolean(GetValue(element, "Private") ?? "false");
			Importance = (ImportanceEnum)Enum.Parse(typeof(ImportanceEnum), GetValue(element, "Importance") ?? "Normal");
			ReminderSet = XmlConvert.ToBoolean(GetValue(element, "ReminderSet") ?? "false");
			ReminderPlaySound = XmlConvert.ToBoolean(GetValue(element, "ReminderPlaySound") ?? "false");
			string value = GetValue(element, "ReminderTimeBeforeStart");
			if (value != null)
				ReminderTimeBeforeStart = XmlConvert.ToTimeSpan(value);
			value = GetValue(element, "RecurrenceState");
			_recurrenceState = value == null ? RecurrenceStateEnum.NotRecurring : (RecurrenceStateEnum)Enum.Parse(typeof(RecurrenceStateEnum), value);
			value = GetValue(element, "OriginalDate");
			if (value != null)
				_originalDate = ParseDate(value);
			_labelId = ReadId(element, "Label");
			_statusId = ReadId(element, "BusyStatus");
			_ownerId = ReadId(element, "Owner");
			_categoryIds = ReadIds(element, "Categories");
			_resourceIds = ReadIds(element, "Resources");
			_linkIds = ReadIds(element, "Links");
			_label = null;
			_status = null;
			_owner = null;
			_categories = null;
			_resources = null;
			_links = null;
			XElement pattern = element.Element(RecurrencePattern.ElementName);
			if (_recurrenceState == RecurrenceStateEnum.Master && pattern != null)
			{
				_pattern = new RecurrencePattern(this);
				_pattern.FromXElement(pattern);
			}
			else if (_recurrenceState == RecurrenceStateEnum.Master)
				_recurrenceState = RecurrenceStateEnum.NotRecurring;
		}

		/// <summary>
		/// Makes an exception of this master from its XML element.
		/// </summary>
		internal Appointment ReadException(XElement element)
		{
			Appointment exception = new Appointment();
			exception._parentCollection = _parentCollection;
			exception.FromXElement(element);
			exception._recurrenceState = RecurrenceStateEnum.Exception;
			exception._parentRecurrence = this;
			return exception;
		}

		#endregion
	}
}
