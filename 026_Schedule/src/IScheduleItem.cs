/*
 * Describes a scheduled item: its typed entry, text, state flags and base date.
 */
using System;

internal interface IScheduleItem<out T> where T : IScheduleEntry, new()
{
	T Product { get; }
	string Title { get; }
	string Description { get; }
	bool IsArchived { get; }
	bool IsSelected { get; set; }
	bool IsRecurring { get; }
	DateTime BaseDate { get; }
}
