/*
 * JP-named descriptor with its own id, sharing the single license code of the non-JP WPF
 * descriptor.
 */
using System;

internal class VelteNorWpfJp : ProductDescriptorBase
{
	public override Guid ProductId
	{
		get { return new Guid("4327EAF8-AA02-40A6-B9F6-3D007C039055"); }
	}

	public override string ProductName
	{
		get { return "VelteNor WPF Edition JP"; }
	}

	public override string LicenseCode
	{
		get { return "S6"; }
	}
}
