/*
 * Adds a slant record (24) to the common report item properties. It is read as a SlantType enum,
 * with LeftBottomToRightTop registered as its extra table value.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class LineProperties : ReportItemProperties
	{
		public const byte c_Slant = 24; // [SlantType?]

		public static readonly RecTable ChildTable;

		static LineProperties()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);

			ChildTable.Add(c_Slant, () => new EnumRec<SlantType>(), SlantType.LeftBottomToRightTop);
		}

		override protected ElementProperties CreateSame()
		{
			return new LineProperties();
		}

		protected override RecTable SharedTable
		{
			get { return ChildTable; }
		}

	}
}
