/*
 * Product descriptor that supplies its own id, display name and one license code; its version
 * comes from the base.
 */
using System;

internal class VelteNorWinForms : ProductDescriptorBase
{
	public override Guid ProductId
	{
		get { return new Guid("da3d5d14-691f-4908-aa3c-fd3239734232"); }
	}

	public override string ProductName
	{
		get { return "VelteNor WinForms Edition"; }
	}

	public override string LicenseCode
	{
		get { return "S8"; }
	}
}
