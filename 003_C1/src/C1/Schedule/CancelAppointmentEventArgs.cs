using System.ComponentModel;

namespace C1.Schedule
{
	/// <summary>
	/// Provides data for a AppointmentCollection CancelAppointmentEventArgs related event.
	/// </summary>
	public class CancelAppointmentEventArgs : CancelEventArgs
	{
		/// <summary>
		/// Setting Cancel to true in a handler asks the raiser to abort the action for this
		/// appointment.
		/// </summary>
		private Appointment _appointment;

		/// <summary>
		/// Initializes a new instance of the <see cref="CancelAppointmentEventArgs"/> class.
		/// </summary>
		/// 
		/// <param name="appointment">
		/// An <see cref="Appointment"/> object.
		/// </param>
		public CancelAppointmentEventArgs(Appointment appointment)
			: base()
		{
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
