using System;
using System.Collections.ObjectModel;

namespace C1.Schedule
{
	/// <summary>
	/// The reminder of an appointment: when it is due.
	/// </summary>
	public class Reminder
	{
		private readonly Appointment _appointment;
		private DateTime _nextReminderDate;

		internal Reminder(Appointment appointment)
		{
			_appointment = appointment;
			Update();
		}

		/// <summary>
		/// Gets the appointment the reminder is for.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _appointment; }
		}

		/// <summary>
		/// Gets the time the reminder is due.
		/// </summary>
		public DateTime NextReminderDate
		{
			get { return _nextReminderDate; }
		}

		/// <summary>
		/// Takes the due time from the appointment again.
		/// </summary>
		internal void Update()
		{
			_nextReminderDate = _appointment.Start.Subtract(_appointment.ReminderTimeBeforeStart);
		}
	}

	/// <summary>
	/// The reminders of a storage's appointments.
	/// </summary>
	public class ReminderCollection : Collection<Reminder>
	{
		/// <summary>
		/// Adds the reminder unless it is already in the collection.
		/// </summary>
		public new void Add(Reminder reminder)
		{
			if (!Contains(reminder))
				base.Add(reminder);
		}

		/// <summary>
		/// Drops the reminders whose appointment no longer has one, and takes the due times of the
		/// others from their appointments again.
		/// </summary>
		public void UpdateAll()
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				Reminder reminder = this[i];
				if (!reminder.ParentAppointment.ReminderSet)
					RemoveAt(i);
				else
					reminder.Update();
			}
		}
	}

	/// <summary>
	/// An action to run at the start of an appointment.
	/// </summary>
	public class Action
	{
		private readonly Appointment _appointment;
		private DateTime _actionTime;

		/// <summary>
		/// Initializes a new action for the given appointment.
		/// </summary>
		public Action(Appointment appointment)
		{
			_appointment = appointment;
			Update();
		}

		/// <summary>
		/// Gets the appointment the action is for.
		/// </summary>
		public Appointment ParentAppointment
		{
			get { return _appointment; }
		}

		/// <summary>
		/// Gets the time the action is due.
		/// </summary>
		public DateTime ActionTime
		{
			get { return _actionTime; }
		}

		internal void Update()
		{
			_actionTime = _appointment.Start;
		}
	}

	/// <summary>
	/// The actions of a storage's appointments.
	/// </summary>
	public class ActionCollection : Collection<Action>
	{
		/// <summary>
		/// Adds the action unless it is already in the collection.
		/// </summary>
		public new void Add(Action action)
		{
			if (!Contains(action))
				base.Add(action);
		}

		/// <summary>
		/// Drops the actions their appointment no longer holds, and takes the due times of the
		/// others from their appointments again.
		/// </summary>
		public void UpdateAll()
		{
			for (int i = Count - 1; i >= 0; i--)
			{
				Action action = this[i];
				if (action.ParentAppointment.Action != action)
					RemoveAt(i);
				else
					action.Update();
			}
		}
	}
}
