/*
 * An image report item reads its element properties (type byte 15) as ImageProperties, on top of
 * the common item table.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Image : ReportItem
	{
		public static readonly RecTable ChildTable;

		static Image()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, () => new ImageProperties());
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
