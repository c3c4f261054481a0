/*
 * Lists the property records a dynamic image may contain: the common report item entries taken
 * from the base table, plus action image map areas (38), raw image data (39), a stream name (40)
 * and image consolidation offsets (47). All of them are served through SharedTable.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
    public class DynamicImageProperties : ReportItemProperties
    {
		public const byte c_ActionImageMapAreas = 38;
		public const byte c_DynamicImageData = 39;
		public const byte c_StreamName = 40;
		public const byte c_ImageConsolidationOffsets = 47;

		public static readonly RecTable ChildTable;

		static DynamicImageProperties()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);

			ChildTable.Add(c_ActionImageMapAreas, () => new ActionImageMapAreas());
			ChildTable.Add(c_DynamicImageData, () => new DynamicImageData());
			ChildTable.Add(c_StreamName, () => new StringRec());
			ChildTable.Add(c_ImageConsolidationOffsets, () => new ImageConsolidationOffsetsRec());
		}

		override protected ElementProperties CreateSame()
		{
			return new DynamicImageProperties();
		}

		protected override RecTable SharedTable
		{
			get { return ChildTable; }
		}
	}
}
