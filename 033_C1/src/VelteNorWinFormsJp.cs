/*
 * JP-named descriptor with its own id, sharing the single license code of the non-JP WinForms
 * descriptor.
 */
using System;

internal class VelteNorWinFormsJp : ProductDescriptorBase
{
	public override Guid ProductId
	{
		get { return new Guid("1E2DD705-CD7C-42CE-8098-C4717DF794B1"); }
	}

	public override string ProductName
	{
		get { return "VelteNor WinForms Edition JP"; }
	}

	public override string LicenseCode
	{
		get { return "S8"; }
	}
}
