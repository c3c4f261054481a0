using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace C1.Schedule
{
	/// <summary>
	/// The file formats a storage can save to and load from.
	/// </summary>
	public enum FileFormatEnum
	{
		/// <summary>The storage's own XML format.</summary>
		XML,
		/// <summary>The binary format.</summary>
		Binary,
		/// <summary>iCalendar (RFC 2445).</summary>
		iCal,
	}

	/// <summary>
	/// Provides data for the event raised when an item has been synchronized with its data source item.
	/// </summary>
	public class DataSourceItemSynchronizedEventArgs : EventArgs
	{
		private readonly BasePersistableObject _item;

		/// <summary>
		/// Initializes a new instance for the given item.
		/// </summary>
		public DataSourceItemSynchronizedEventArgs(BasePersistableObject item)
		{
			_item = item;
		}

		/// <summary>Gets the synchronized item.</summary>
		public BasePersistableObject Item
		{
			get { return _item; }
		}
	}

	/// <summary>
	/// Represents the method that handles the synchronization of an item with its data source item.
	/// </summary>
	public delegate void DataSourceItemSynchronizedEventHandler(object sender, DataSourceItemSynchronizedEventArgs e);

	/// <summary>
	/// The storage of a schedule: its appointments, the lookup items they refer to, the days they
	/// fall on, their reminders and actions, and the calendar settings.
	/// </summary>
	[DesignTimeVisible(false)]
	public class C1ScheduleStorage : Component
	{
		private readonly CalendarInfo _info;
		private readonly DayCollection _days;
		private readonly ReminderCollection _reminders;
		private readonly ActionCollection _actions;
		private readonly CategoryStorage _categoryStorage;
		private readonly LabelStorage _labelStorage;
		private readonly ResourceStorage _resourceStorage;
		private readonly StatusStorage _statusStorage;
		private readonly ContactStorage _contactStorage;
		private readonly ContactStorage _ownerStorage;
		private readonly AppointmentStorage _appointmentStorage;

		/// <summary>
		/// Initializes a new storage.
		/// </summary>
		public C1ScheduleStorage()
		{
			_info = new CalendarInfo();
			_days = new DayCollection(this);
			_reminders = new ReminderCollection();
			_actions = new ActionCollection();
			_categoryStorage = new CategoryStorage(this);
			_labelStorage = new LabelStorage(this);
			_resourceStorage = new ResourceStorage(this);
			_statusStorage = new StatusStorage(this);
			_contactStorage = new ContactStorage(this);
			_ownerStorage = new ContactStorage(this);
			_appointmentStorage = new AppointmentStorage(this);
		}

		/// <summary>Gets the calendar settings.</summary>
		public CalendarInfo Info
		{
			get { return _info; }
		}

		/// <summary>Gets the days of the calendar range with their appointments.</summary>
		public DayCollection Days
		{
			get { return _days; }
		}

		/// <summary>Gets the reminders of the appointments.</summary>
		public ReminderCollection Reminders
		{
			get { return _reminders; }
		}

		/// <summary>Gets the actions of the appointments.</summary>
		public ActionCollection Actions
		{
			get { return _actions; }
		}

		/// <summary>Gets the storage of appointments.</summary>
		public AppointmentStorage AppointmentStorage
		{
			get { return _appointmentStorage; }
		}

		/// <summary>Gets the storage of categories.</summary>
		public CategoryStorage CategoryStorage
		{
			get { return _categoryStorage; }
		}

		/// <summary>Gets the storage of labels.</summary>
		public LabelStorage LabelStorage
		{
			get { return _labelStorage; }
		}

		/// <summary>Gets the storage of resources.</summary>
		public ResourceStorage ResourceStorage
		{
			get { return _resourceStorage; }
		}

		/// <summary>Gets the storage of statuses.</summary>
		public StatusStorage StatusStorage
		{
			get { return _statusStorage; }
		}

		/// <summary>Gets the storage of linked contacts.</summary>
		public ContactStorage ContactStorage
		{
			get { return _contactStorage; }
		}

		/// <summary>Gets the storage of appointment owners.</summary>
		public ContactStorage OwnerStorage
		{
			get { return _ownerStorage; }
		}

		/// <summary>
		/// Builds the occurrences, days, reminders and actions of all appointments again.
		/// </summary>
		public void UpdateData()
		{
			_appointmentStorage.Appointments.RefreshData(true);
		}

		/// <summary>
		/// Saves all appointments and lookup items to a stream.
		/// </summary>
		public void Export(Stream stream, FileFormatEnum format)
		{
			Export(stream, _appointmentStorage.Appointments, format);
		}

		/// <summary>
		/// Saves the given appointments, with the lookup items they refer to, to a stream.
		/// </summary>
		public void Export(Stream stream, IList<Appointment> appointments, FileFormatEnum format)
		{
			bool all = appointments == _appointmentStorage.Appointments;
			switch (format)
			{
				case FileFormatEnum.XML:
				case FileFormatEnum.Binary:
					ScheduleSerializerBase serializer = format == FileFormatEnum.XML
						? (ScheduleSerializerBase)new XmlScheduleStorage(this) : new BinaryScheduleSerializer(this);
					if (all)
						serializer.SaveToStream(stream);
					else
						serializer.SaveAppointmentsToStream(stream, appointments);
					break;
				case FileFormatEnum.iCal:
					WriteCalendar(stream, appointments);
					break;
			}
		}

		/// <summary>
		/// Saves all appointments and lookup items to a file.
		/// </summary>
		public void Export(string path, FileFormatEnum format)
		{
			using (FileStream fs = new FileStream(path, FileMode.Create))
			{
				Export(fs, format);
			}
		}

		/// <summary>
		/// Loads appointments and lookup items from a stream into the storage; items with an id the
		/// storage already holds are updated.
		/// </summary>
		public void Import(Stream stream, FileFormatEnum format)
		{
			switch (format)
			{
				case FileFormatEnum.XML:
					new XmlScheduleStorage(this).LoadFromStream(stream);
					break;
				case FileFormatEnum.Binary:
					new BinaryScheduleSerializer(this).LoadFromStream(stream);
					break;
				case FileFormatEnum.iCal:
					CalendarImport.Import(stream, this);
					break;
			}
		}

		/// <summary>
		/// Loads appointments and lookup items from a file into the storage.
		/// </summary>
		public void Import(string path, FileFormatEnum format)
		{
			using (FileStream fs = new FileStream(path, FileMode.Open))
			{
				Import(fs, format);
			}
		}

		/// <summary>
		/// Writes an iCalendar object with the local time zone and one event for each appointment,
		/// its long lines folded.
		/// </summary>
		private static void WriteCalendar(Stream stream, IList<Appointment> appointments)
		{
			using (MemoryStream unfolded = new MemoryStream())
			{
				StreamWriter sw = new StreamWriter(unfolded);
				sw.NewLine = "\r\n";
				sw.WriteLine("BEGIN:VCALENDAR");
				sw.WriteLine("PRODID:-//" + typeof(C1ScheduleStorage).Assembly.GetName().Name + "//EN");
				sw.WriteLine("VERSION:2.0");
				sw.WriteLine("METHOD:PUBLISH");
				CalendarTimeZone.WriteTimeZone(sw);
				foreach (Appointment apt in appointments)
				{
					if (apt.RecurrenceState == RecurrenceStateEnum.Master || apt.RecurrenceState == RecurrenceStateEnum.NotRecurring)
						CalendarFormat.WriteEvent(sw, apt);
				}
				CalendarFormat.WriteCalendarEnd(sw);
				CalendarFormat.FoldLines(unfolded, stream);
			}
		}
	}
}
