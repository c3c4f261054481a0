/// <summary>
/// Declares one method that yields a value as an untyped object.
/// </summary>
interface IValueSource
{
	object GetValue();
}
