/// <summary>
/// Product descriptor that fixes one product's id, display name and single license code on top of
/// the base version.
/// </summary>
internal class VelteNorWpf : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("c02c28b7-1c24-4109-8eb3-f99c3905f3f1"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WPF Edition"; }
    }

    public override string LicenseCode
    {
        get { return "S6"; }
    }
}
