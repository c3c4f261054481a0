/// <summary>
/// Six priority levels in ascending order, Low (0) to Emergency (5).
/// </summary>
internal enum Priority
{
	Low,
	Normal,
	High,
	Urgent,
	Critical,
	Emergency,
}
