/// <summary>
/// JP-named descriptor with its own id, reusing the same license code as the non-JP WinUI
/// descriptor.
/// </summary>
internal class VelteNorWinUIJp : ProductDescriptorBase
{
    public override System.Guid ProductId
    {
        get { return new System.Guid("7f8926f2-7304-4284-8fe2-b0c0874bdd6b"); }
    }

    public override string ProductName
    {
        get { return "VelteNor WinUI Edition JP"; }
    }

    public override string LicenseCode
    {
        get { return "WU"; }
    }
}
