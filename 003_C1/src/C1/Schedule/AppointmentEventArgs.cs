using System;

namespace C1.Schedule
{
	/// <summary>
	/// Provides data for a AppointmentCollection related event.
	/// </summary>
	public class AppointmentEventArgs : EventArgs
	{
		private Appointment _appointment;

		/// <summary>
		/// Initializes a new instance of the <see cref="AppointmentEventArgs"/> class.
		/// </summary>
		/// 
		/// <param name="appointment">
		/// An <see cref="Appointment"/> object.
		/// </param>
		public AppointmentEventArgs(Appointment appointment)
			: base()
		{
			// The appointment is stored as passed; null is not checked.
			_appointment = appointment;
		}

		/// <summary>
		/// Returns appointment from this collection or nested pattern collection.
		/// </summary>
		public Appointment Appointment
		{
			get { return _appointment; }
		}
	}
}
