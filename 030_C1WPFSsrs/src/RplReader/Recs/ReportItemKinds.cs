namespace C1.WPF.Ssrs.RplReader.Recs
{
	/// <summary>
	/// Chart, map and gauge panel: report items drawn by the server as a picture, whose properties
	/// record holds the image data and its image map.
	/// </summary>
	public abstract class DynamicImageItem : ReportItem
	{
		public static readonly RecTable ChildTable;

		static DynamicImageItem()
		{
			ChildTable = new RecTable();
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, () => new DynamicImageProperties());
		}

		protected override RecTable Table
		{
			get { return ChildTable; }
		}
	}

	public class Chart : DynamicImageItem
	{
	}

	public class Map : DynamicImageItem
	{
	}

	public class GaugePanel : DynamicImageItem
	{
	}

	public class SubReportProperties : ReportItemProperties
	{
		protected override ElementProperties CreateSame()
		{
			return new SubReportProperties();
		}

		protected override RecTable SharedTable
		{
			get { return m_Table; }
		}
	}

	/// <summary>
	/// A sub-report: its properties, then the sections of the report it shows and their
	/// measurements.
	/// </summary>
	public class SubReport : ReportItem
	{
		public const byte c_Section = 21;

		public static readonly RecTable ChildTable;

		static SubReport()
		{
			ChildTable = new RecTable();
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, () => new SubReportProperties());
			ChildTable.Add(c_Section, () => new Section());
			ChildTable.Add(c_Measurements, () => new Measurements());
		}

		protected override RecTable Table
		{
			get { return ChildTable; }
		}
	}

	/// <summary>
	/// A tablix: its properties, the report items of its cells, the structure (column widths, row
	/// heights, header rows) and the body rows whose cells point at those items.
	/// </summary>
	public class Tablix : ReportItem
	{
		public const byte c_TablixStructure = 17;
		public const byte c_TablixBodyRow = 18;

		public static readonly RecTable ChildTable;

		static Tablix()
		{
			ChildTable = new RecTable();
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, () => new TablixProperties());
			ChildTable.Add(c_TablixStructure, () => new TablixStructure());
			ChildTable.Add(c_TablixBodyRow, () => new TablixBodyRow());
			ChildTable.Add(c_RichTextBox, () => new RichTextBox());
			ChildTable.Add(c_Line, () => new Line());
			ChildTable.Add(c_Image, () => new Image());
			ChildTable.Add(c_Rectangle, () => new Rectangle());
			ChildTable.Add(c_Chart, () => new Chart());
			ChildTable.Add(c_SubReport, () => new SubReport());
			ChildTable.Add(c_Tablix, () => new Tablix());
			ChildTable.Add(c_GaugePanel, () => new GaugePanel());
			ChildTable.Add(c_Map, () => new Map());
		}

		protected override RecTable Table
		{
			get { return ChildTable; }
		}
	}
}
