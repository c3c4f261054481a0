/*
 * Common abstract base for the page content layouts; it adds nothing to ReportElementBase.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public abstract class PageContentBase : ReportElementBase
	{
	}
}
