/// <summary>
/// Concrete subclass that passes its name, label and count unchanged to the base constructor.
/// </summary>
internal class LabeledCountItem : LabeledCountBase
{
	public LabeledCountItem(string name, string label, int count) : base(name, label, count)
	{
	}
}
