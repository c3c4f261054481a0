using System;
using System.Reflection;

/// <summary>
/// Product information of this assembly.
/// </summary>
internal class AssemblyInfo : ProductInfo
{
    public override Guid ProductId
    {
        get { return Guid.Empty; }
    }

    public override string ProductName
    {
        get { return string.Empty; }
    }

    public override Version ProductVersion
    {
        get { return Assembly.GetExecutingAssembly().GetName().Version; }
    }

    public virtual string AdditionalInfo
    {
        get { return null; }
    }

    public AssemblyInfo()
    {
    }
}
