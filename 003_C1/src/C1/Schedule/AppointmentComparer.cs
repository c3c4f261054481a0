using System;
using System.Collections.Generic;

namespace C1.Schedule
{
	/// <summary>
	/// Compares appointments by their Start properties.
	/// </summary>
	public class AppointmentComparer : Comparer<Appointment>
	{
		private static AppointmentComparer _default;
		/// <summary>
		/// Gets the default <see cref="AppointmentComparer"/>.
		/// </summary>
		public static AppointmentComparer Default
		{
			get
			{
				// Lazily created singleton; the initialization is not synchronized.
				return _default ?? (_default = new AppointmentComparer());
			}
		}

		/// <summary>
        /// Compares appointments by their Start properties.
		/// </summary>
		/// <param name="x">Appointment to compare.</param>
		/// <param name="y">Appointment to compare.</param>
		/// <returns>A negative value if start of x is before start of y; a positive value if start of x is after start of y; otherwise 0.</returns>
		public override int Compare(Appointment x, Appointment y)
		{
			// Appointments with equal starts compare as 0, so Sort leaves their relative order
			// unspecified.
			return DateTime.Compare(x.Start, y.Start);
		}
	}
}
