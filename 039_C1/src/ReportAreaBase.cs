// base RenderObject wrapper
abstract class ReportAreaBase : LayoutElement
{
	/// <summary>
	/// The cast throws when Render holds another type; a null Render reads as null.
	/// </summary>
	public C1.WPF.Document.RenderArea RenderArea
	{
		get { return (C1.WPF.Document.RenderArea)base.Render; }
		set { base.Render = value; }
	}

	/// <summary>
	/// Same cast rule as RenderArea, applied to Fragment.
	/// </summary>
	public C1.WPF.Document.RenderAreaFragment Fragment2
	{
		get { return (C1.WPF.Document.RenderAreaFragment)base.Fragment; }
		set { base.Fragment = value; }
	}
}
