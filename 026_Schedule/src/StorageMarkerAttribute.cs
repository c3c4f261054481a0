/// <summary>
/// Marks the storage classes of the schedule.
/// </summary>
[global::System.AttributeUsage(global::System.AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
internal sealed class StorageMarkerAttribute : global::System.Attribute
{
	// Empty.
}
