/// <summary>
/// Product descriptor setting an id, a display name and a license code string made of two
/// comma-separated codes.
/// </summary>
internal class VelteNorWebForms : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("66129dc3-6206-4481-af49-00d38c22db2d"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET WebForms Edition"; }
    }

    public override string LicenseCode
    {
        get { return "S9,AW"; }
    }
}
