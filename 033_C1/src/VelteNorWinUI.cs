/// <summary>
/// Product descriptor that fixes one product's id, display name and single license code on top of
/// the base version.
/// </summary>
internal class VelteNorWinUI : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("2a3824b1-d97d-4084-9803-135f20af54e6"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinUI Edition"; }
    }

    public override string LicenseCode
    {
        get { return "WU"; }
    }
}
