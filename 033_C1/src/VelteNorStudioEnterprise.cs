/// <summary>
/// Product descriptor setting an id, a display name and a license code string made of two
/// comma-separated codes.
/// </summary>
internal class VelteNorStudioEnterprise : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("331cf6cd-b73c-429f-ba79-fa2f85eebd68"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio Enterprise"; }
    }

    public override string LicenseCode
    {
        get { return "SE,SU"; }
    }
}
