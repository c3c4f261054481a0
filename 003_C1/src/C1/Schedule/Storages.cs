using System;
using System.ComponentModel;

namespace C1.Schedule
{
	/// <summary>
	/// The name of a data source field that a property of the schedule's objects is bound to.
	/// </summary>
	public class MappingInfo
	{
		private string _mappingName = string.Empty;

		/// <summary>
		/// Gets or sets the name of the data source field.
		/// </summary>
		public string MappingName
		{
			get { return _mappingName; }
			set { _mappingName = value ?? string.Empty; }
		}

		/// <summary>
		/// Gets a value indicating whether the property is bound to a field.
		/// </summary>
		public bool IsMapped
		{
			get { return _mappingName.Length > 0; }
		}
	}

	/// <summary>
	/// The field mappings of a storage that identify its objects in bound data.
	/// </summary>
	public class MappingCollection
	{
		private readonly MappingInfo _idMapping = new MappingInfo();
		private readonly MappingInfo _indexMapping = new MappingInfo();

		/// <summary>
		/// Gets the mapping of the objects' <see cref="BasePersistableObject.Id"/>.
		/// </summary>
		public MappingInfo IdMapping
		{
			get { return _idMapping; }
		}

		/// <summary>
		/// Gets the mapping of the objects' <see cref="BasePersistableObject.Index"/>.
		/// </summary>
		public MappingInfo IndexMapping
		{
			get { return _indexMapping; }
		}
	}

	/// <summary>
	/// The base of the storages: a component that can be bound to a data source and tells its
	/// listeners when the bound data must be read again.
	/// </summary>
	public class C1BindingSource : Component
	{
		private object _dataSource;
		private string _dataMember = string.Empty;
		private readonly MappingCollection _mappings = new MappingCollection();

		/// <summary>
		/// Occurs when the bound list changes or must be read again.
		/// </summary>
		public event ListChangedEventHandler ListChanged;

		/// <summary>
		/// Gets or sets the bound data source.
		/// </summary>
		public object DataSource
		{
			get { return _dataSource; }
			set
			{
				if (_dataSource != value)
				{
					_dataSource = value;
					ResetBindings(true);
				}
			}
		}

		/// <summary>
		/// Gets or sets the list of the data source to bind to.
		/// </summary>
		public string DataMember
		{
			get { return _dataMember; }
			set
			{
				value = value ?? string.Empty;
				if (_dataMember != value)
				{
					_dataMember = value;
					ResetBindings(true);
				}
			}
		}

		/// <summary>
		/// Gets the field mappings.
		/// </summary>
		public MappingCollection Mappings
		{
			get { return _mappings; }
		}

		/// <summary>
		/// Tells the listeners to read every item again; with <paramref name="metadataChanged"/> the
		/// list's schema has changed too.
		/// </summary>
		public void ResetBindings(bool metadataChanged)
		{
			if (metadataChanged)
				OnListChanged(new ListChangedEventArgs(ListChangedType.PropertyDescriptorChanged, -1));
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		protected virtual void OnListChanged(ListChangedEventArgs e)
		{
			if (ListChanged != null)
				ListChanged(this, e);
		}
	}

	/// <summary>
	/// A storage of lookup items of one kind.
	/// </summary>
	public class BaseStorage<TObject, TObjectCollection> : C1BindingSource
		where TObject : BaseObject, new()
		where TObjectCollection : MappingCollectionBase<TObject>, new()
	{
		private readonly TObjectCollection _objects;
		private readonly object _scheduleStorage;

		/// <summary>
		/// Initializes a new storage owned by the given schedule storage.
		/// </summary>
		public BaseStorage(object scheduleStorage)
		{
			_scheduleStorage = scheduleStorage;
			_objects = new TObjectCollection();
			_objects.OwnerInternal = this;
		}

		/// <summary>
		/// Gets the items of the storage.
		/// </summary>
		public TObjectCollection Objects
		{
			get { return _objects; }
		}

		/// <summary>
		/// Gets the schedule storage that owns this storage.
		/// </summary>
		public object ScheduleStorage
		{
			get { return _scheduleStorage; }
		}
	}

	/// <summary>
	/// The storage of categories.
	/// </summary>
	public class CategoryStorage : BaseStorage<Category, CategoryCollection>
	{
		internal CategoryStorage(object scheduleStorage) : base(scheduleStorage) { }

		/// <summary>Gets the categories.</summary>
		public CategoryCollection Categories
		{
			get { return Objects; }
		}
	}

	/// <summary>
	/// The storage of labels.
	/// </summary>
	public class LabelStorage : BaseStorage<Label, LabelCollection>
	{
		internal LabelStorage(object scheduleStorage) : base(scheduleStorage) { }

		/// <summary>Gets the labels.</summary>
		public LabelCollection Labels
		{
			get { return Objects; }
		}
	}

	/// <summary>
	/// The storage of resources.
	/// </summary>
	public class ResourceStorage : BaseStorage<Resource, ResourceCollection>
	{
		internal ResourceStorage(object scheduleStorage) : base(scheduleStorage) { }

		/// <summary>Gets the resources.</summary>
		public ResourceCollection Resources
		{
			get { return Objects; }
		}
	}

	/// <summary>
	/// The storage of statuses.
	/// </summary>
	public class StatusStorage : BaseStorage<Status, StatusCollection>
	{
		internal StatusStorage(object scheduleStorage) : base(scheduleStorage) { }

		/// <summary>Gets the statuses.</summary>
		public StatusCollection Statuses
		{
			get { return Objects; }
		}
	}

	/// <summary>
	/// The storage of contacts, used both for linked contacts and for owners.
	/// </summary>
	public class ContactStorage : BaseStorage<Contact, ContactCollection>
	{
		internal ContactStorage(object scheduleStorage) : base(scheduleStorage) { }

		/// <summary>Gets the contacts.</summary>
		public ContactCollection Contacts
		{
			get { return Objects; }
		}
	}

	/// <summary>
	/// The storage of appointments.
	/// </summary>
	public class AppointmentStorage : C1BindingSource
	{
		private readonly C1ScheduleStorage _scheduleStorage;
		private readonly AppointmentCollection _appointments;

		internal AppointmentStorage(C1ScheduleStorage scheduleStorage)
		{
			_scheduleStorage = scheduleStorage;
			_appointments = new AppointmentCollection(this, scheduleStorage.Reminders,
				scheduleStorage.StatusStorage.Statuses, scheduleStorage.LabelStorage.Labels,
				scheduleStorage.CategoryStorage.Categories, scheduleStorage.ResourceStorage.Resources,
				scheduleStorage.ContactStorage.Contacts, scheduleStorage.OwnerStorage.Contacts,
				scheduleStorage.Info, scheduleStorage.Actions);
		}

		/// <summary>
		/// Gets the schedule storage that owns this storage.
		/// </summary>
		public C1ScheduleStorage ScheduleStorage
		{
			get { return _scheduleStorage; }
		}

		/// <summary>
		/// Gets the appointments.
		/// </summary>
		public AppointmentCollection Appointments
		{
			get { return _appointments; }
		}
	}
}
