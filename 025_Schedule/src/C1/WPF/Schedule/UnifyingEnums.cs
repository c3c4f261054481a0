namespace C1.WPF.Schedule
{
	/// <summary>
	/// Specifies how the Calendar's appointments are filtered.
	/// </summary>
	public enum AppointmentFilterEnum
	{
		/// <summary>
		/// Both events and appointments are shown.
		/// </summary>
		All,
		/// <summary>
		/// Only events are shown.
		/// </summary>
		Event,
		/// <summary>
		/// Only appointments are shown.
		/// </summary>
		Appointment,
	}
}
namespace C1.WPF.Schedule
{
	/// <summary>
	/// Predefined arithmetic operations for smart colors. 
	/// </summary>
	public enum ArithmeticOperationEnum
	{
		/// <summary>
		/// Add the two colors, then scale the result down if it's outside of valid range.
		/// </summary>
		Add,

		/// <summary>
		/// Subtract right color from left color, then scale result up if it's negative.
		/// </summary>
		Subtract,

		/// <summary>
		/// Multiply colors, then scale the result up if it's negative.
		/// </summary>
		Multiply,

		/// <summary>
		/// Divide one color by another.
		/// </summary>
		Divide,

		/// <summary>
		/// Divide one color by another, return the remainder.
		/// </summary>
		Modulus,
	}
}
namespace C1.WPF.Schedule
{
	/// <summary>
	/// Specifies the built-in theme applied to the <see cref="C1Schedule"/> control.
	/// </summary>
	public enum ControlTheme
	{
		/// <summary>
		/// The default theme.
		/// </summary>
		Default,
		/// <summary>
		/// Office2016Black theme.
		/// </summary>
		Office2016Black,
		/// <summary>
		/// Office2016Colorful theme.
		/// </summary>
		Office2016Colorful,
		/// <summary>
		/// Office2016DarkGray theme.
		/// </summary>
		Office2016DarkGray,
		/// <summary>
		/// Office2016White theme.
		/// </summary>
		Office2016White,
		/// <summary>
		/// Office2010Black theme.
		/// </summary>
		Office2010Black,
		/// <summary>
		/// Office2010Blue theme.
		/// </summary>
		Office2010Blue,
		/// <summary>
		/// Office2010Silver theme.
		/// </summary>
		Office2010Silver,
		/// <summary>
		/// Office2007Black theme.
		/// </summary>
		Office2007Black,
		/// <summary>
		/// Office2007Blue theme.
		/// </summary>
		Office2007Blue,
		/// <summary>
		/// Office2007Silver theme.
		/// </summary>
		Office2007Silver,
	}
}
namespace C1.WPF.Schedule
{
	/// <summary>
	/// Specifies the selection operations.
	/// </summary>
	public enum SelectionCommand
	{
		/// <summary>
		/// Begin a new selection.
		/// </summary>
		Select,
		/// <summary>
		/// Deselect current selection.
		/// </summary>
		Unselect,
		/// <summary>
		/// Toggle has the implicit value 2, and Extend after it has 3. Inserting or reordering
		/// members shifts these values for any code that stores or casts them as integers.
		/// </summary>
		Toggle,
		/// <summary>
		/// Extend is the last member and has no explicit value, so a member added after it takes 4.
		/// </summary>
		Extend,
	}
	/// <summary>
	/// Specifies how the view sizes rows and columns when the view changes.
	/// </summary>
	public enum SizingType
	{
		/// <summary>
		/// The rows or columns retain their current dimensions when the view changes.
		/// </summary>
		Fixed,
		/// <summary>
		/// If columns are sized in absolute values, when the view changes these dimensions are
		/// recalculated proportionally to preserve the total view area dimensions.
		/// (Similar behavior when rows are sized in absolute values.)
		/// </summary>
		Proportional,
		/// <summary>
		/// All columns will be sized equally, similar to <see cref="P:C1.WPF.Schedule.SizingType.Proportional"/>, but initially fixed-size
		/// columns (columns that do not take all available space) always use an equal share of the
		/// available space, and extend to fill the available space.
		/// </summary>
		ExtendedSingle,
	}
}
namespace C1.WPF.Schedule
{
	/// <summary>
	/// Specifies the calendar views available to the user.
	/// </summary>
	public enum ViewType
	{
		/// <summary>
		/// A month view of the schedule data.
		/// </summary>
		Month,
		/// <summary>
		/// A one-day view of the schedule data.
		/// </summary>
		Day,
		/// <summary>
		/// A work week view of the schedule data.
		/// </summary>
		WorkingWeek,
		/// <summary>
		/// A full week view of the schedule data.
		/// </summary>
		Week,
		/// <summary>
		/// A timeline view of the schedule data.
		/// </summary>
		TimeLine,
		/// <summary>
		/// A custom view.
		/// </summary>
		Custom = 10,
	}
}
