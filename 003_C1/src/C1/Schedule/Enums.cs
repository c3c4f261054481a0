using System;

namespace C1.Schedule
{
	/// <summary>
	/// Determines the kind of a recurrence pattern.
	/// </summary>
	public enum RecurrenceTypeEnum
	{
		/// <summary>Every N days.</summary>
		Daily,
		/// <summary>Every working day of the calendar.</summary>
		Workdays,
		/// <summary>Every N weeks on the chosen days of week.</summary>
		Weekly,
		/// <summary>Every N months on a day of month.</summary>
		Monthly,
		/// <summary>Every N months on the Nth day of week.</summary>
		MonthlyNth,
		/// <summary>Every N years on a day of a month.</summary>
		Yearly,
		/// <summary>Every N years on the Nth day of week of a month.</summary>
		YearlyNth,
	}

	/// <summary>
	/// Days of week as flags, so one value can hold several days.
	/// </summary>
	[Flags]
	public enum WeekDaysEnum
	{
		/// <summary>No day.</summary>
		None = 0,
		/// <summary>Sunday.</summary>
		Sunday = 1,
		/// <summary>Monday.</summary>
		Monday = 2,
		/// <summary>Tuesday.</summary>
		Tuesday = 4,
		/// <summary>Wednesday.</summary>
		Wednesday = 8,
		/// <summary>Thursday.</summary>
		Thursday = 16,
		/// <summary>Friday.</summary>
		Friday = 32,
		/// <summary>Saturday.</summary>
		Saturday = 64,
	}

	/// <summary>
	/// The week of a month; Last stands for the last such day of the month.
	/// </summary>
	public enum WeekOfMonthEnum
	{
		/// <summary>The first week.</summary>
		First = 1,
		/// <summary>The second week.</summary>
		Second = 2,
		/// <summary>The third week.</summary>
		Third = 3,
		/// <summary>The fourth week.</summary>
		Fourth = 4,
		/// <summary>The last week.</summary>
		Last = 5,
	}

	/// <summary>
	/// The place of an appointment in a recurring series.
	/// </summary>
	public enum RecurrenceStateEnum
	{
		/// <summary>A single appointment.</summary>
		NotRecurring,
		/// <summary>The appointment that holds the pattern.</summary>
		Master,
		/// <summary>An occurrence generated from the pattern.</summary>
		Occurrence,
		/// <summary>An occurrence that was changed and is kept apart.</summary>
		Exception,
		/// <summary>An occurrence that was deleted from the series.</summary>
		Removed,
	}

	/// <summary>
	/// The importance of an appointment.
	/// </summary>
	public enum ImportanceEnum
	{
		/// <summary>Low importance.</summary>
		Low,
		/// <summary>Normal importance.</summary>
		Normal,
		/// <summary>High importance.</summary>
		High,
	}

	/// <summary>
	/// The kind of a busy status.
	/// </summary>
	public enum StatusTypeEnum
	{
		/// <summary>Free time.</summary>
		Free,
		/// <summary>Tentative.</summary>
		Tentative,
		/// <summary>Busy.</summary>
		Busy,
		/// <summary>Out of office.</summary>
		OutOfOffice,
		/// <summary>A user-defined status.</summary>
		Custom,
	}

	/// <summary>
	/// Represents the method that handles a cancelable appointment event.
	/// </summary>
	public delegate void CancelAppointmentEventHandler(object sender, CancelAppointmentEventArgs e);
}
