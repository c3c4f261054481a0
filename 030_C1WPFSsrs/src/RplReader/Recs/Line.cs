/*
 * A line report item reads its element properties (type byte 15) as LineProperties, on top of the
 * common item table.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Line : ReportItem
	{
		public static readonly RecTable ChildTable;

		static Line()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, () => new LineProperties());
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
