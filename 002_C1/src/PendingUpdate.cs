using C1.LiveLinq.LiveViews;

/// <summary>
/// Pending value for a row; the primary flag marks an Added entry as opposed to Changed.
/// </summary>
internal class PendingUpdate
{
	internal readonly bool IsPrimary;
	internal readonly object Payload;

	public bool IsSecondary { get { return !this.IsPrimary; } }

	// IsPrimary under the names that the views read it by.
	public bool Flag { get { return this.IsPrimary; } }

	public bool IsModified { get { return this.IsPrimary; } }

	public PendingUpdate(bool isModify, object value)
	{
		this.IsPrimary = isModify;
		this.Payload = value;
	}
}
