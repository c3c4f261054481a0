/*
 * Extends the base schedule storage with an optional reference to a hosting control and a reaction
 * to changes of the system clock. Outside design mode the constructor subscribes to
 * SystemEvents.TimeChanged and Dispose unsubscribes, swallowing any failure in either step. On a
 * clock change, cached culture data is cleared, appointment data is refreshed, reminders and
 * actions are updated, and then SystemTimeChanged is raised.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using C1.Schedule;
using Microsoft.Win32;

namespace C1.WPF.Schedule
{
	[DesignTimeVisible(false)]
	[DesignerCategory("Data")]
	[ToolboxItem(false)]
	[StorageMarker]
	public class C1ScheduleStorage : C1.Schedule.C1ScheduleStorage
	{
		private readonly Control _scheduler;
		private bool _systemTimeChanging;

		static C1ScheduleStorage()
		{
			// Register brushes guard
			C1BrushFactory.Register<C1Brush>();
		}

		/// <summary>
		/// Chains to the parameterless constructor first, so the system event subscription is made
		/// before the control is stored.
		/// </summary>
		public C1ScheduleStorage(Control scheduler) : this()
		{
			_scheduler = scheduler;
		}

		public C1ScheduleStorage()
		{
			if (DesignMode)
			{
				return;
			}
			try
			{
				RegisterToSystemEvents();
			}
			catch (Exception)
			{
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (!this.DesignMode)
				{
					try
					{
						UnRegisterFromSystemEvents();
					}
					catch (Exception)
					{
					}
				}
			}
			base.Dispose(disposing);
		}

		public Control Scheduler
		{
			get
			{
				return _scheduler;
			}
		}

		private void RegisterToSystemEvents()
		{
			SystemEvents.TimeChanged += OnSystemTimeChanged;
		}

		private void UnRegisterFromSystemEvents()
		{
			SystemEvents.TimeChanged -= OnSystemTimeChanged;
		}

		private void OnSystemTimeChanged(object sender, EventArgs e)
		{
			// Ignores a time-change notification that arrives while the refresh below is still
			// running.
			if (_systemTimeChanging)
			{
				return;
			}
			_systemTimeChanging = true;
			CalendarInfo.Culture.ClearCachedData();
			this.Info.CultureInfo.ClearCachedData();
			if (this.Info.DateTimeKind == DateTimeKind.Utc)
			{
				this.AppointmentStorage.ResetBindings(false);
			}
			this.AppointmentStorage.Appointments.RefreshData(false);
			this.Reminders.UpdateAll();
			this.Actions.UpdateAll();
			RaiseSystemTimeChanged();
			_systemTimeChanging = false;
		}

		internal void RaiseSystemTimeChanged()
		{
			if (SystemTimeChanged != null)
			{
				SystemTimeChanged(this, null);
			}
		}

		public event EventHandler SystemTimeChanged;
	}
}
