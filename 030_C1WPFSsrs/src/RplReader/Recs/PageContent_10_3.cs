/*
 * Page content in the table-driven layout, whose children may come in any order: a body area (20),
 * a page (1) or the measurements record.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class PageContent_10_3 : PageContentBase
	{
		public const byte c_BodyAreaElement = 20;
		public const byte c_Page = 1;

		public static readonly RecTable ChildTable;

		static PageContent_10_3()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_BodyAreaElement, () => new BodyAreaElement());
			ChildTable.Add(c_Page, () => new Page());
			ChildTable.Add(c_Measurements, () => new Measurements());
		}

		protected override RecTable Table
		{
			get 
			{
				return ChildTable;
			}
		}

	}
}
