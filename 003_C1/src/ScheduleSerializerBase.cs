/*
 * Shared save and load pipeline: subclasses only implement WriteStreamData and ReadStreamData
 * against the protected lists. Saving fills the lists either from every storage or only with
 * objects the given appointments reference, then writes and clears them. Loading reads into fresh
 * lists and merges each object into storage: it updates a match found by non-empty Id, else by
 * Index when index mapping is on, else (for non-appointment objects) by case-insensitive Text, and
 * adds the object otherwise. ReadAppointments reads without merging. The lists are instance state
 * that each operation resets.
 */
using System;
using System.IO;
using System.Collections.Generic;
using C1.Schedule;

internal abstract class ScheduleSerializerBase
{
	protected C1ScheduleStorage storage;
	protected List<Category> categories;
	protected List<Label> labels;
	protected List<Resource> resources;
	protected List<Status> statuses;
	protected List<Contact> contacts;
	protected List<Contact> ownerContacts;
	/// <summary>
	/// Assigned per operation: the storage collection for a full save, the caller's list for a
	/// partial save, or a new List&lt;Appointment&gt; when reading; null between operations.
	/// </summary>
	protected IList<Appointment> appointments;		

	public ScheduleSerializerBase(C1ScheduleStorage scheduleStorage)
	{
		storage = scheduleStorage;
		categories = new List<Category>();
		labels = new List<Label>();
		resources = new List<Resource>();
		statuses = new List<Status>();
		contacts = new List<Contact>();
		ownerContacts = new List<Contact>();
	}
	protected abstract void WriteStreamData(Stream stream);
	protected abstract void ReadStreamData(Stream stream);

	public void SaveToFile(string fileName)
	{
		// FileMode.Create overwrites an existing file.
		using (FileStream fs = new FileStream(fileName, FileMode.Create))
		{
			SaveToStream(fs);
		}
	}

	public void SaveToStream(Stream stream)
	{
		// Must be assigned before LoadLists, which walks the appointments in partial mode.
		appointments = storage.AppointmentStorage.Appointments;
		LoadLists(true);
		WriteStreamData(stream);
		ClearDependentCollections();
	}
	public void SaveAppointmentsToFile(string fileName, IList<Appointment> appointments)
	{
		using (FileStream fs = new FileStream(fileName, FileMode.Create))
		{
			SaveAppointmentsToStream(fs, appointments);
		}
	}

	public void SaveAppointmentsToStream(Stream stream, IList<Appointment> appointments)
	{
		this.appointments = appointments;
		LoadLists(false);
		WriteStreamData(stream);
		ClearDependentCollections();
	}
	public void LoadFromFile(string fileName)
	{
		using (FileStream fs = new FileStream(fileName, FileMode.Open))
		{
			LoadFromStream(fs);
		}
	}

	public void LoadFromStream(Stream stream)
	{
		// ReadAppointments leaves its read lists filled, so they are cleared here so that stale
		// objects are not merged again.
		ClearDependentCollections();
		appointments = new List<Appointment>();
		ReadStreamData(stream);
		AssignDependentCollections();
	}

	public IList<Appointment> ReadAppointments(Stream stream)
	{
		// The other lists are filled by ReadStreamData but neither merged nor cleared; only the
		// appointments are returned.
		appointments = new List<Appointment>();
		ReadStreamData(stream);
		return appointments;
	}
	
	/// <summary>
	/// In partial mode each referenced object is added once, with Contains used for de-duplication.
	/// Example: two appointments sharing one label give a single-entry label list.
	/// </summary>
	protected virtual void LoadLists(bool fillAll)
	{
		categories.Clear();
		labels.Clear();
		resources.Clear();
		statuses.Clear();
		contacts.Clear();
		ownerContacts.Clear();
		if (fillAll)
		{
			categories.AddRange(storage.CategoryStorage.Categories);
			labels.AddRange(storage.LabelStorage.Labels);
			resources.AddRange(storage.ResourceStorage.Resources);
			statuses.AddRange(storage.StatusStorage.Statuses);
			contacts.AddRange(storage.ContactStorage.Contacts);
			ownerContacts.AddRange(storage.OwnerStorage.Contacts);
		}
		else
		{
			foreach (Appointment app in appointments)
			{
				foreach (Category cat in app.Categories)
				{
					if (!categories.Contains(cat))
						categories.Add(cat);
				}

				if (app.Label != null && !labels.Contains(app.Label))
					labels.Add(app.Label);

				foreach (Resource res in app.Resources)
				{
					if (!resources.Contains(res))
						resources.Add(res);
				}

				if (app.BusyStatus != null && !statuses.Contains(app.BusyStatus))
					statuses.Add(app.BusyStatus);

				foreach (Contact con in app.Links)
				{
					if (!contacts.Contains(con))
						contacts.Add(con);
				}

				if (app.Owner != null && !ownerContacts.Contains(app.Owner))
					ownerContacts.Add(app.Owner);
			}
		}
	}
	private void ClearDependentCollections()
	{
		categories.Clear();
		labels.Clear();
		resources.Clear();
		statuses.Clear();
		contacts.Clear();
		ownerContacts.Clear();
		// Each operation assigns appointments again before using it.
		appointments = null;
	}

	private void AssignDependentCollections()
	{
		// Lookup objects are merged before the appointments. A matched appointment receives the
		// loaded values through CopyFrom; an unmatched one is added itself.
		MapObjects(storage.LabelStorage, labels);
		MapObjects(storage.ResourceStorage, resources);
		MapObjects(storage.StatusStorage, statuses);
		MapObjects(storage.ContactStorage, contacts);
		MapObjects(storage.OwnerStorage, ownerContacts);
		MapObjects(storage.CategoryStorage, categories);
		foreach (Appointment app in appointments)
		{
			Appointment target = null;
			if (!app.Id.Equals(Guid.Empty) && storage.AppointmentStorage.Appointments.Contains(app.Id))
				target = storage.AppointmentStorage.Appointments[app.Id];
			else if (storage.AppointmentStorage.Mappings.IndexMapping.IsMapped &&
				app.Index != -1 &&
				storage.AppointmentStorage.Appointments.Contains(app.Index))
			{
				target = storage.AppointmentStorage.Appointments.GetByIndex(app.Index);
			}

			if (target != null)
			{
				app.ParentCollection = target.ParentCollection;
				target.CopyFrom(app, false);
			}
			else
			{
				// select non-empty id
				if (app.Id.Equals(Guid.Empty) && storage.AppointmentStorage.Mappings.IdMapping.IsMapped)
					app.Id = Guid.NewGuid();
				storage.AppointmentStorage.Appointments.Add(app);
			}
			
		}
		// UpdateData runs once after all merges, and then the lists are cleared.
		storage.UpdateData();
		ClearDependentCollections();
	}

	/// <summary>
	/// A matched stored object keeps its own Id and receives Color, Brush, MenuCaption and Text
	/// inside BeginEdit/EndEdit. Example: a loaded label "Work" with an unknown Id and no index
	/// match updates a stored "WORK" label rather than adding a second one.
	/// </summary>
	private static void MapObjects<TObject, TObjectCollection>(BaseStorage<TObject, TObjectCollection> storage, List<TObject> newObjects)
		where TObject : BaseObject, new()
		where TObjectCollection : MappingCollectionBase<TObject>, new()
	{
		foreach (TObject newObject in newObjects)
		{
			TObject targetObject = null;
			if (!newObject.Id.Equals(Guid.Empty) && storage.Objects.Contains(newObject.Id))
				targetObject = storage.Objects[newObject.Id];
			else if (storage.Mappings.IndexMapping.IsMapped &&
				newObject.Index != -1 &&
				storage.Objects.Contains(newObject.Index))
			{
				targetObject = storage.Objects.GetByIndex(newObject.Index);
			}
			else
			{
				// Text is compared through ToUpper, so a null Text on either side throws
				// NullReferenceException.
				foreach (TObject o in storage.Objects)
				{
					if(o.Text.ToUpper().Equals(newObject.Text.ToUpper()))
					{
						targetObject = o;
						break;
					}
				}
			}

			if (targetObject != null)
			{
				targetObject.BeginEdit();
				targetObject.Color = newObject.Color;
				targetObject.Brush = newObject.Brush;
				targetObject.MenuCaption = newObject.MenuCaption;
				targetObject.Text = newObject.Text;
				targetObject.EndEdit();
			}
			else
			{
				// select non-empty id
				if (newObject.Id.Equals(Guid.Empty) && storage.Mappings.IdMapping.IsMapped)
					newObject.Id = Guid.NewGuid();
				// Unmatched objects are added as they are; an empty Id is replaced by a new Guid
				// only when Id mapping is on.
				storage.Objects.Add(newObject);
			}
		}
	}
}
