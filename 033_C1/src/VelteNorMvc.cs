/// <summary>
/// Product descriptor that fixes one product's id, display name and single license code on top of
/// the base version.
/// </summary>
internal class VelteNorMvc : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("839e1737-f256-46ea-b391-50da451c13a4"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET MVC Edition"; }
    }

    public override string LicenseCode
    {
        get { return "AH"; }
    }
}
