using System;

namespace C1.Schedule
{
	/// <summary>
	/// A time zone the schedule can extend: it takes its id and offsets from a system zone,
	/// and a derived zone (such as one read from an iCalendar file) adds its own periods.
	/// </summary>
	internal class TimeZoneInfo
	{
		private System.TimeZoneInfo _systemZone;
		private string _id = string.Empty;
		private TimeSpan _standardOffset;

		protected TimeZoneInfo()
		{
		}

		private TimeZoneInfo(System.TimeZoneInfo systemZone)
		{
			CopyFrom(systemZone);
		}

		/// <summary>
		/// Gets the id of the zone.
		/// </summary>
		internal string Id
		{
			get { return _id; }
		}

		/// <summary>
		/// Gets the offset from UTC outside daylight saving time.
		/// </summary>
		internal TimeSpan StandardOffset
		{
			get { return _standardOffset; }
		}

		/// <summary>
		/// Returns the system zone with the given id, or null when the machine does not know it.
		/// </summary>
		internal static TimeZoneInfo GetTimeZone(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			try
			{
				return new TimeZoneInfo(System.TimeZoneInfo.FindSystemTimeZoneById(id));
			}
			catch (TimeZoneNotFoundException)
			{
				return null;
			}
			catch (InvalidTimeZoneException)
			{
				return null;
			}
		}

		internal void CopyFrom(TimeZoneInfo zone)
		{
			_systemZone = zone._systemZone;
			_id = zone._id;
			_standardOffset = zone._standardOffset;
		}

		private void CopyFrom(System.TimeZoneInfo zone)
		{
			_systemZone = zone;
			_id = zone.Id;
			_standardOffset = zone.BaseUtcOffset;
		}

		/// <summary>
		/// Converts a time of this zone to UTC, applying daylight saving time where the system
		/// zone has it.
		/// </summary>
		internal DateTime ToUniversalTime(DateTime dt)
		{
			DateTime unspecified = DateTime.SpecifyKind(dt, DateTimeKind.Unspecified);
			if (_systemZone != null)
				return System.TimeZoneInfo.ConvertTimeToUtc(unspecified, _systemZone);
			return DateTime.SpecifyKind(unspecified.Subtract(_standardOffset), DateTimeKind.Utc);
		}
	}
}
