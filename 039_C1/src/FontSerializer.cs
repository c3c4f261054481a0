/*
 * Serializes report objects through the C1Serializer base and carries the options that the
 * FontSerializer2 extension methods read. The static constructor registers report, field, shape,
 * brush, chart and font types in one alias table, each under a name and an integer id. Every
 * instance's constructor points Aliases at that table. WriteFullReport, XmlNodes and FindNode
 * decide how nested reports are written and read back. Position is reset to zero at the start of
 * each serialize and each deserialize pass. LineSerializerBase lets a line's property table be
 * written and read as one serializable object.
 */
using System.Collections.Generic;
using System.Reflection;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport;
using C1.WPF.FlexReport.FlexChart;
using FCSeries = C1.WPF.FlexReport.FlexChart.Series;

internal class FontSerializer : C1Serializer
{
	const string CustomFieldsV4 = "c1.win.flexreport.customfields.4";
	const string CustomFieldsV45 = "c1.win.flexreport.customfields.4.5";
	const string CustomFieldsV5 = "c1.win.flexreport.customfields.5";
	const string CustomFieldsV6 = "c1.win.flexreport.customfields.6";
	static readonly List<string> customFieldNamespaces = new List<string>();
	/// <summary>
	/// There is one alias table for all instances. Static field initializers run before the static
	/// constructor body, so the table already exists when the registrations begin.
	/// </summary>
	static TypeAliases typeAliases = new TypeAliases();

	private FontEmbedType fontEmbedType;
	private bool includeMetadata = true;
	/// <summary>
	/// When false, WriteReport writes only the report's name instead of the whole report.
	/// ReadReport then resolves that name through XmlNodes or FindNode.
	/// </summary>
	private bool writeFullReport = true;
	/// <summary>
	/// When set, ReadReport searches these nodes for a report stored by name. The list is also
	/// passed on to DeserializeReport.
	/// </summary>
	private IList<XmlNodeWrapperBase> xmlNodes;
	private int position;
	/// <summary>
	/// ReadReport uses this to find a report's node by name, but only when XmlNodes is null.
	/// </summary>
	internal DeserializeOptions FindNode;

	/// <summary>
	/// The order of registration does not follow the ids. For example, BarcodeOptions (28) and
	/// RtfField (37) are registered after ids in the forties.
	/// </summary>
	static FontSerializer()
	{
		customFieldNamespaces.Add(CustomFieldsV4);
		customFieldNamespaces.Add(CustomFieldsV45);

		typeAliases.RegisterTypeAlias(typeof(C1FlexReport), "Report", 1);
		typeAliases.RegisterTypeAlias(typeof(DataSource), "DataSource", 2);
		typeAliases.RegisterTypeAlias(typeof(ReportParameter), "ReportParameter", 3);
		typeAliases.RegisterTypeAlias(typeof(Section), "Section", 4);
		typeAliases.RegisterTypeAlias(typeof(SubSection), "SubSection", 5);
		typeAliases.RegisterTypeAlias(typeof(Field), "Field", 6);
		typeAliases.RegisterTypeAlias(typeof(C1SolidBrush), "Solid", 7);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.LineShape), "LineShape", 8);
		typeAliases.RegisterTypeAlias(typeof(IsoscelesTriangleShape), "IsoscelesTriangle", 9);
		typeAliases.RegisterTypeAlias(typeof(RightTriangleShape), "RightTriangle", 10);
		typeAliases.RegisterTypeAlias(typeof(RectangleShape), "Rectangle", 11);
		typeAliases.RegisterTypeAlias(typeof(EllipseShape), "Ellipse", 12);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.ArcShape), "Arc", 13);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.PieShape), "Pie", 14);
		typeAliases.RegisterTypeAlias(typeof(Group), "Group", 15);
		typeAliases.RegisterTypeAlias(typeof(C1LinearBrush), "Linear", 16);
		typeAliases.RegisterTypeAlias(typeof(C1RadialBrush), "Radial", 17);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.GradientStop), "GradientStop", 18);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.Line), "Line", 19);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.Border), "Border", 20);
		typeAliases.RegisterTypeAlias(typeof(BarCodeField), "BarCodeField", 21);
		typeAliases.RegisterTypeAlias(typeof(ImageField), "ImageField", 22);
		typeAliases.RegisterTypeAlias(typeof(CalculatedField), "CalculatedField", 24);
		// This alias string holds two comma-separated names.
		typeAliases.RegisterTypeAlias(typeof(SortDefinition), "SortDefinition,SortExpression", 25);
		typeAliases.RegisterTypeAlias(typeof(ReportLabeledValue), "ReportLabeledValue", 26);
		typeAliases.RegisterTypeAlias(typeof(TextField), "TextField", 27);
		typeAliases.RegisterTypeAlias(typeof(ParagraphField), "ParagraphField", 32);
		typeAliases.RegisterTypeAlias(typeof(ShapeField), "ShapeField", 33);
		typeAliases.RegisterTypeAlias(typeof(SubreportField), "SubreportField", 34);
		typeAliases.RegisterTypeAlias(typeof(CheckBoxField), "CheckBoxField", 35);
		typeAliases.RegisterTypeAlias(typeof(CheckMark), "CheckMark", 36);
		typeAliases.RegisterTypeAlias(typeof(Watermark), "Watermark", 39);
		typeAliases.RegisterTypeAlias(typeof(ReportParameterValue), "SubreportParameterValue", 40);
		typeAliases.RegisterTypeAlias(typeof(BarcodeOptions), "BarcodeOptions", 28);
		typeAliases.RegisterTypeAlias(typeof(ReportLinkTargetBookmark), "ReportLinkTargetBookmark", 41);
		typeAliases.RegisterTypeAlias(typeof(ReportLinkTargetUrl), "ReportLinkTargetUrl", 42);
		typeAliases.RegisterTypeAlias(typeof(ParagraphText), "ParagraphText", 43);
		typeAliases.RegisterTypeAlias(typeof(RtfField), "RtfField", 37);
		typeAliases.RegisterTypeAlias(typeof(FlexChartField), "FlexChartField", 44);
		typeAliases.RegisterTypeAlias(typeof(FCSeries), "FlexChartSeries", 45);
		typeAliases.RegisterTypeAlias(typeof(DataGroup), "FlexChartDataGroup", 46);
		typeAliases.RegisterTypeAlias(typeof(ReportLinkTargetScript), "ReportLinkTargetScript", 47);
		typeAliases.RegisterTypeAlias(typeof(SortDirection), "SortDirection", 48);
		typeAliases.RegisterTypeAlias(typeof(TrendLine), "FlexChartTrendLine", 49);
		typeAliases.RegisterTypeAlias(typeof(C1.WPF.Document.PolygonShape), "Polygon", 50);
		typeAliases.RegisterTypeAlias(typeof(FontData), "Font", 51);
	}

	public FontSerializer()
	{
		// Points Aliases at the table built by the static constructor, so no type registration
		// runs per instance.
		Aliases = typeAliases;
	}

	protected override Assembly LoadAssembly(string assemblyName)
	{
		return base.LoadAssembly(assemblyName);
	}

	protected override void InitSerialize()
	{
		base.InitSerialize();
		// Position is reset after the base setup so each pass counts from zero. InitDeserialize
		// does the same for reading.
		position = 0;
	}

	protected override void InitDeserialize()
	{
		base.InitDeserialize();
		position = 0;
	}

	public FontEmbedType FontEmbedType
	{
		get { return fontEmbedType; }
		set { fontEmbedType = value; }
	}

	public bool IncludeMetadata
	{
		get { return includeMetadata; }
		set { includeMetadata = value; }
	}

	public bool WriteFullReport
	{
		get { return writeFullReport; }
		set { writeFullReport = value; }
	}

	public IList<XmlNodeWrapperBase> XmlNodes
	{
		get { return xmlNodes; }
		set { xmlNodes = value; }
	}

	public int Position
	{
		get { return position; }
		set { position = value; }
	}

	/// <summary>
	/// Gets the report being written, whose own font is written in full.
	/// </summary>
	internal C1FlexReport WrittenReport
	{
		// Returns null instead of throwing when the root object is not a report.
		get { return RootObject as C1FlexReport; }
	}

	/// <summary>
	/// Gets or sets whether pictures given as files or addresses are written with their data.
	/// </summary>
	public bool SerializeResourcesData { get; set; }

	public C1FlexReport RootReport
	{
		// Unlike WrittenReport, this cast throws InvalidCastException when the root object is not
		// a report.
		get { return (C1FlexReport)RootObject; }
	}


	/// <summary>
	/// Adapts a line to IC1Serializable. A subclass supplies the property table. LineItem must be
	/// set before Serialize or Deserialize, since both hand it to that table.
	/// </summary>
	public abstract class LineSerializerBase : IC1Serializable
	{
		public C1.WPF.Document.Line LineItem;

		internal abstract C1.WPF.Document.Line.PropsTable GetPropsTable();

		public void Serialize(C1WriterBase writer)
		{
			GetPropsTable().Serialize(writer, LineItem);
		}

		public void Deserialize(C1ReaderBase reader)
		{
			GetPropsTable().Deserialize(reader, LineItem);
		}

		/// <summary>
		/// All reading happens in Deserialize through the property table, so nothing is read here.
		/// </summary>
		public void ReadProp(C1ReaderBase reader)
		{
		}

		protected LineSerializerBase()
		{
		}
	}

	/// <summary>
	/// Maps a report name to the node it is stored in. FindNode holds one of these.
	/// </summary>
	internal delegate XmlNodeWrapperBase DeserializeOptions(string name);
}
