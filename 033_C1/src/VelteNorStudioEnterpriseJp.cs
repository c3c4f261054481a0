/// <summary>
/// JP-named descriptor with its own id, sharing the two comma-separated license codes of its non-JP
/// counterpart.
/// </summary>
internal class VelteNorStudioEnterpriseJp : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("154B86E3-6B5B-4B2E-ACDC-91D24D249879"); }
    }

    public override string ProductName
    {
        get { return "VelteNor Studio Enterprise JP"; }
    }

    public override string LicenseCode
    {
        get { return "SE,SU"; }
    }
}
