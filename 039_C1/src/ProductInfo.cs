/*
 * Fills in ProductInfoBase with fixed values: an empty id and name, the running assembly's
 * version, and a virtual Publisher that returns null.
 */
using System;
using System.Reflection;

internal class ProductInfo : ProductInfoBase
{
    public override Guid ProductId
    {
        get { return Guid.Empty; }
    }
    public override string ProductName
    {
        get { return String.Empty; }
    }
    public override Version ProductVersion
    {
        get
        {
            // Assembly version
            return Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
    public virtual string Publisher
    {
        get
        {
            return null;
        }
    }
}
