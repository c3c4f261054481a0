/// <summary>
/// JP-named descriptor with its own id, sharing the two comma-separated license codes of its non-JP
/// counterpart.
/// </summary>
internal class VelteNorWebFormsJp : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("b874b8f2-1dae-4095-9c10-a4494c370216"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET Web Forms Edition JP"; }
    }

    public override string LicenseCode
    {
        get { return "S9,AW"; }
    }
}
