/// <summary>
/// Flattens additions: a nested NestedCollection is added child by child, recursively, and any
/// other item directly.
/// </summary>
internal class NestedCollection : NestedCollection<object>
{
	public override void AddNested(object item)
	{
		var nested = item as NestedCollection;
		if (nested == null)
		{
			base.AddNested(item);
			return;
		}

		foreach (object child in nested)
			this.AddNested(child);
	}
}
