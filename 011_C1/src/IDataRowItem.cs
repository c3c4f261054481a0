/// <summary>
/// One row of data that an expression function evaluates against.
/// </summary>
internal interface IDataRowItem
{
}
