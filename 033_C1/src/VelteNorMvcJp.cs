/// <summary>
/// JP-named descriptor with its own id, reusing the same license code as the non-JP MVC descriptor.
/// </summary>
internal class VelteNorMvcJp : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("B78FAC6C-CC85-4A78-A08F-FF3556EDFA97"); }
    }

    public override string ProductName
    {
        get { return "VelteNor ASP.NET MVC Edition JP"; }
    }

    public override string LicenseCode
    {
        get { return "AH"; }
    }
}
