/*
 * Default product descriptor with an empty id and name and no license code; its version is that of
 * the assembly holding this code.
 */
using System;
using System.Reflection;

/// <summary>
/// Base descriptor of a licensed product.
/// </summary>
internal class ProductDescriptorBase : LicensedProduct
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

	public virtual string LicenseCode
	{
		get { return null; }
	}
}
