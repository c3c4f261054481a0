/*
 * A page container whose children may be page properties (3), a page header (4) and a page footer
 * (5). Each is looked up by type byte in a table built once.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Page : RplContainerRec
	{
		public const byte c_PageProperties = 3;
		public const byte c_PageHeaderElement = 4;
		public const byte c_PageFooterElement = 5;

		public static readonly RecTable ChildTable;

		static Page()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_PageProperties, () => new PageProperties());
			ChildTable.Add(c_PageHeaderElement, () => new PageHeaderElement());
			ChildTable.Add(c_PageFooterElement, () => new PageFooterElement());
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
