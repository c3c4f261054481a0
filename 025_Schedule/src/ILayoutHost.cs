/// <summary>
/// Declares what a layout host exposes: an owner, a label, an active flag and a presenting
/// UIElement, plus covered framework elements grouped by key, and attachment of content between a
/// previous and next host.
/// </summary>
internal interface ILayoutHost
{
	object ContentKind { get; }
	object Owner
	{
		get;
		set;
	}

	string Label { get; }
	bool IsActive
	{
		get;
		set;
	}

	System.Windows.UIElement Presenter { get; }
	/// <summary>
	/// Each entry pairs a key with its list of covered elements; AddCoveredElements takes a single
	/// such pair.
	/// </summary>
	void SetCoveredElements(System.Collections.Generic.IList<System.Collections.Generic.KeyValuePair<object, System.Collections.Generic.IList<System.Windows.FrameworkElement>>> entries);
	void AddCoveredElements(object key, System.Collections.Generic.IList<System.Windows.FrameworkElement> elements);
	C1.WPF.Schedule.CoveredElementsCollection CoveredElements { get; }
	System.Collections.IList GetCoveredElements();
	void ClearLayout();
	void Attach(object content, ILayoutHost previous, ILayoutHost next);
	bool Covers(System.Windows.FrameworkElement element);
	void Refresh();
	void Reset();
	System.Collections.Generic.List<System.Windows.FrameworkElement> Elements { get; }
}
