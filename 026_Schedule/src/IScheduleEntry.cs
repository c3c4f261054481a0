/// <summary>
/// An entry a schedule item refers to as its product; the entries declare no members of their own.
/// </summary>
internal interface IScheduleEntry
{
}
