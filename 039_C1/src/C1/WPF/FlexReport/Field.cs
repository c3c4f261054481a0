/*
 * Describes one report field and turns it into a single render element at report time.
 * CalculateValue fills the cached value: it evaluates text as an expression when Calculated is
 * set, and applies the running sum and duplicate check against lastValue. DefineViewData then
 * picks one content kind by fixed priority. CreateRenderObject or UpdateRenderObject builds or
 * refreshes the matching element and links it to the style that StyleSheets holds as current; that
 * style is rebuilt only after a reset. MeasureContent sizes the same content. Design properties
 * load through the shared FieldSerializer table or the legacy XML reader, and the field collects
 * its subreport's pages as a PageRenderer.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;
using Utils = C1.WPF.FlexReport.Legacy.Utils;
using DocumentUtils = C1.WPF.Document.Utils;

namespace C1.WPF.FlexReport
{
	/// <summary>
	/// Represents a text/picture/drawing - an inner object of the report design
	/// </summary>
	public class Field : FieldBase
		, PageRenderer
		, C1.BarCode.INotify
	{
		/// <summary>
		/// Default text color: the constructor assigns it, and the serializer compares against it
		/// so that a black field writes no ForeColor entry.
		/// </summary>
		private static readonly Color ForeColorDef = C1Colors.Black;
		/// <summary>
		/// One property table is shared by every Field, so the RegisterProp calls in the
		/// FieldSerializer constructor run once per type, not once per instance.
		/// </summary>
		private static readonly FieldSerializer propsTable = new FieldSerializer();

		#region Flags
		/// <summary>
		/// Each mask is a distinct bit in the inherited flags word, read and written through
		/// GetFlag/SetFlag. The serializer's ReadFlag calls write these same masks straight into
		/// that word.
		/// </summary>
		private const int fFieldCalculated	= 0x00000002;
		/// <summary>
		/// Set by CalculateValue and cleared by ResetCalculatedValue and AssignFrom; while it is
		/// set, the Value getter returns the stored value without re-evaluating.
		/// </summary>
		private const int fValueCached		= 0x00000004;
		private const int fRTF				= 0x00000008;
		private const int fHideDuplicates	= 0x00000010;
		private const int fWordWrap			= 0x00000020;
		#endregion

		#region Defaults
		/// <summary>
		/// These defaults are used three ways: as DefaultValue attribute arguments, as the values
		/// ReadLegacyXml falls back to, and as the values the serializer's writers compare against
		/// to skip output.
		/// </summary>
		private const CheckBoxEnum		CheckBoxDef			= CheckBoxEnum.NoCheckBox;
		private const BarCodeEnum		BarCodeDef			= default(BarCodeEnum);
		private const FieldAlignEnum	AlignDef			= FieldAlignEnum.General;
		private const PictureAlignEnum	PictureAlignDef		= PictureAlignEnum.LeftTop;
		private const PictureScaleEnum	PictureScaleDef		= PictureScaleEnum.Clip;
		private const RunningSumEnum	RunningSumDef		= RunningSumEnum.NoRunningSum;
		private const WritingMode		WritingModeDef		= default(WritingMode);
		/// <summary>
		/// Attribute arguments must be constants, so the default color is also given by name for
		/// DefaultValue(typeof(Color), ...), which converts the string at runtime.
		/// </summary>
		private const string			ForeColorDefName	= "Black";
		private const float				TextAngleDef		= 0f;
		/// <summary>
		/// Line spacing is a percentage. MeasureText divides by this constant, so 150 becomes a
		/// ratio of 1.5 and 200 becomes 2.
		/// </summary>
		internal const double			DefaultLineSpacing	= 100;
		private const bool				HideDuplicatesDef	= false;
		private const bool				WordWrapDef			= true;
		private const bool				CanGrowDef			= false;
		private const bool				CanShrinkDef		= false;
		private const bool				CalculatedDef		= false;
		#endregion	Defaults

		#region Chars
		/// <summary>
		/// Character codes that FormatValue returns for checkbox fields. TextFieldStyle, which
		/// checkbox fields use, sets its own fixed font name for drawing them.
		/// </summary>
		private const string chNBoxSquare		= "\xF0A8";
		private const string chNBoxCheckedSquare= "\xF0FE";
		private const string chNBoxRound		= "\xF0A1";
		private const string chNBoxCheckedRound	= "\xF0A4";
		private const string chNBoxCross		= "\xF0FD";
		#endregion Chars

		/// <summary>
		/// With Calculated set this is expression source for CalculateValue; otherwise it is the
		/// literal value.
		/// </summary>
		private string text;					// as in the report design
		private string format;				// as in the report design
		private Color foreColor;				// as in the report design
		private CheckBoxEnum checkBox;			// as in the report design
		private BarCodeEnum barcode;			// as in the report design
		private FieldAlignEnum align = AlignDef;	// as in the report design
		/// <summary>
		/// Either a dictionary key or an image; DefineViewData uses the key when one is present and
		/// ignores the image.
		/// </summary>
		private PictureHolder picture;			// as in the report design
		private PictureAlignEnum pictureAlign;	// as in the report design
		private PictureScaleEnum pictureScale;	// as in the report design
		private RunningSumEnum runningSum;		// as in the report design
		private FontHolder fontHolder;
		private double lineSpacing = DefaultLineSpacing;
		private float textAngle = TextAngleDef;
		private WritingMode writingMode = WritingModeDef;

		#region Runtime variables
		/// <summary>
		/// Result of the last CalculateValue. For calculated fields it is null again after
		/// ResetCalculatedValue until the next evaluation.
		/// </summary>
		private object value;
		/// <summary>
		/// Holds the previous value. It serves both as the running-sum accumulator and as the
		/// comparison target for hiding duplicates. ResetRuntimeState clears it, and so does
		/// ResetGroupSum for group sums.
		/// </summary>
		private object lastValue;
		/// <summary>
		/// True when the latest calculated value equals the one before it; it only suppresses
		/// output when HideDuplicates is also set.
		/// </summary>
		private bool hideDup;
		private ShapeBase shape;
		/// <summary>
		/// Content kind of the previously created element. When the kind changes,
		/// CreateRenderObject resets StyleSheets so that a style built for another kind is not
		/// reused.
		/// </summary>
		private FieldContentKind lastContentKind;
		/// <summary>
		/// Expression operand that the parser flagged. CreateRenderObject binds it after the text
		/// element exists, and a PageNumberAction re-evaluates it later.
		/// </summary>
		private ScriptNode deferredNode;
		/// <summary>
		/// Alignment resolved by the last ApplyTextStyle call. Resolution can depend on the value,
		/// so a change forces a new style.
		/// </summary>
		private AlignHorzEnum alignHorz;
		private AlignVertEnum alignVert;
		#endregion Runtime variables

		#region subreport properties
		/// <summary>
		/// Non-null makes DefineViewData treat the field as a subreport before any other content
		/// kind.
		/// </summary>
		private C1FlexReport subReport;			// substructure
		/// <summary>
		/// Created anew by each BuildSubreport and filled through the PageRenderer methods;
		/// ClearRenderState and ReleaseResources drop it.
		/// </summary>
		private FrameElement subreportFrame;	// frame the subreport is rendered into
		#endregion subreport properties

		#region BarCode variables
		/// <summary>
		/// Created lazily by the BarcodeOptions getter or by the serializer. Notify is set to this
		/// field so that option changes reach INotify.ChangeValue.
		/// </summary>
		private BarcodeOptions barcodeOptions;
		#endregion BarCode variables

		/// <summary>
		/// Flags are set explicitly because WordWrap defaults to true and cannot come from a zero
		/// bit. The font holder starts without a parent until ParentReport links it. Subscribing
		/// here makes any font edit raise PropertyChanged and invalidate layout.
		/// </summary>
		public Field()
		{
			SetFlag(fHideDuplicates, HideDuplicatesDef);
			SetFlag(fWordWrap, WordWrapDef);
			SetFlag(fFieldCalculated, CalculatedDef);
			SetFlag(fRTF, false);

			foreColor = ForeColorDef;
			fontHolder = new FontHolder(null);
			fontHolder.PropertyChanged += OnFontChanged;
		}

		#region DP implementation

		/// <summary>
		/// Serialization follows the ShouldSerialize/Reset naming pattern of System.ComponentModel.
		/// The font decision belongs to the holder itself.
		/// </summary>
		private bool ShouldSerializeFont()
		{
			return fontHolder.ShouldSerialize();
		}
		
		/// <summary>
		/// Resets the Font to none.
		/// </summary>
		public void ResetFont()
		{
			fontHolder.Reset();
		}

		/// <summary>
		/// Only a present shape is written; the Shape writer in FieldSerializer checks this.
		/// </summary>
		private bool ShouldSerializeShape()
		{
			return shape != null;
		}

		/// <summary>
		/// Goes through the Shape setter so that SetShape unhooks the old shape's PropertyChanged
		/// handler.
		/// </summary>
		private void ResetShape()
		{
			Shape = null;
		}

		/// <summary>
		/// Default serialisation policy
		/// </summary>
		/// <returns></returns>
		private bool ShouldSerializeBarcodeOptions()
		{
			// Options are written only when a barcode type is chosen, the options object exists
			// and it differs from its own defaults. Options left over after BarCode returns to its
			// default are therefore not saved.
			return barcode != BarCodeDef 
				&& barcodeOptions != null
				&& barcodeOptions.ShouldSerialize();
		}

		/// <summary>
		/// Resets the <see cref="BarcodeOptions"/> to its default value
		/// </summary>
		private void ResetBarcodeOptions()
		{
			// Does nothing when the options were never created.
			if (barcodeOptions != null)
			{
				barcodeOptions.Reset();
			}
		}

		#endregion DP implementation

		#region Serialization

		/// <summary>
		/// Every instance returns the same static table.
		/// </summary>
		internal override IC1PropsTable GetPropsTable()
		{
			return propsTable;
		}

		/// <summary>
		/// Registered under CustomProperties, but these hooks write and read nothing.
		/// </summary>
		private void SerializeCustomProperties(C1WriterBase writer)
		{
		}

		private void DeserializeCustomProperties(C1ReaderBase reader)
		{
		}

		/// <summary>
		/// Reads legacy XML values into the given options. Notify is detached for the duration, so
		/// these assignments do not reach this field's ChangeValue handler; it is reattached at the
		/// end.
		/// </summary>
		private void SerializeBarcodeOptions(XmlNodeWrapperBase node, BarcodeOptions CIValue)
		{
			CIValue.Notify = null;

			// Each read passes the current value as its fallback, so a missing attribute keeps the
			// existing setting. SupplementNumber is the exception: its fallback is null.
			CIValue.BarCodeDirection = Utils.ReadEnum(node, "BarDirection", CIValue.BarCodeDirection);
			CIValue.CaptionGrouping = Utils.ReadBool(node, "CaptionGrouping", CIValue.CaptionGrouping);
			CIValue.CaptionPosition = Utils.ReadEnum(node, "CaptionPosition", CIValue.CaptionPosition);

			CIValue.CheckSumEnabled = Utils.ReadBool(node, "CheckSumEnabled", CIValue.CheckSumEnabled);
			CIValue.TextAlign = Utils.ReadEnum(node, "TextAlign", CIValue.TextAlign);
			CIValue.SupplementNumber = Utils.ReadString(node, "SupplementNumber", null);

			// Each nested element is optional; when one is absent, that group of sub-options keeps
			// its current values.
			var child = node.SelectSingleNode("SizeOptions");
			if (child != null)
			{
				SerializeBarcodeSizeOptions(child, CIValue.SizeOptions);
			}
			child = node.SelectSingleNode("Code49");
			if (child != null)
			{
				SerializeCode49Options(child, CIValue.Code49);
			}
			child = node.SelectSingleNode("PDF417");
			if (child != null)
			{
				SerializePdf417BarcodeOptions(child, CIValue.PDF417);
			}
			child = node.SelectSingleNode("QRCode");
			if (child != null)
			{
				SerializeQrBarcodeOptions(child, CIValue.QRCode);
			}
			child = node.SelectSingleNode("RssExpandedStacked");
			if (child != null)
			{
				SerializeRssExpandedStackedOptions(child, CIValue.RssExpandedStacked);
			}

			child = node.SelectSingleNode("DataMatrix");
			if (child != null)
			{
				SerializeDataMatrixOptions(child, CIValue.DataMatrix);
			}

			child = node.SelectSingleNode("MicroPDF417");
			if (child != null)
			{
				SerializeMicroPdf417Options(child, CIValue.MicroPDF417);
			}
			child = node.SelectSingleNode("GS1Composite");
			if (child != null)
			{
				SerializeGs1CompositeOptions(child, CIValue.GS1Composite);
			}
			// Reattached only after all reads finish; if a read throws, Notify stays null.
			CIValue.Notify = this;
		}

		private void SerializeBarcodeSizeOptions(XmlNodeWrapperBase node, BarcodeSizeOptions Value)
		{
			// Same pattern as above: an absent attribute keeps the current size setting.
			Value.ModuleSize = Utils.ReadDouble(node, "ModuleSize", Value.ModuleSize);
			Value.NarrowWideRatio = Utils.ReadDouble(node, "NarrowWideRatio", Value.NarrowWideRatio);
			Value.SizeMode = Utils.ReadEnum(node, "SizeMode", Value.SizeMode);
			Value.BarHeight = Utils.ReadDouble(node, "BarHeight", Value.BarHeight);
			Value.SupplementSpacing = Utils.ReadDouble(node, "SupplementSpacing", Value.SupplementSpacing);
		}

		private void SerializeCode49Options(XmlNodeWrapperBase node, C1.BarCode.Code49Options Value)
		{
			Value.Grouping = Utils.ReadBool(node, "Grouping", Value.Grouping);
			// Group is read as an integer, with the current value as its fallback.
			Value.Group = Utils.ReadInt(node, "Group", Value.Group);
		}

		private void SerializePdf417BarcodeOptions(XmlNodeWrapperBase node, C1.BarCode.PDF417Options Value)
		{
			// Column, row and error level are integers; Type is parsed as an enum name.
			Value.Column = Utils.ReadInt(node, "Column", Value.Column);
			Value.Row = Utils.ReadInt(node, "Row", Value.Row);
			Value.ErrorLevel = Utils.ReadInt(node, "ErrorLevel", Value.ErrorLevel);
			Value.Type = Utils.ReadEnum(node, "Type", Value.Type);
		}

		private void SerializeQrBarcodeOptions(XmlNodeWrapperBase node, C1.BarCode.QRCodeOptions Value)
		{
			// The generic enum reads name their target type explicitly; the fallback keeps the
			// current value.
			Value.Model = Utils.ReadEnum<C1.BarCode.QRCodeModel>(node, "Model", Value.Model);
			Value.ErrorLevel = Utils.ReadEnum< C1.BarCode.QRCodeErrorLevel>(node, "ErrorLevel", Value.ErrorLevel);
			Value.Version = Utils.ReadInt(node, "Version", Value.Version);
			Value.Mask = Utils.ReadEnum<C1.BarCode.QRCodeMask>(node, "Mask", Value.Mask);
			Value.Connection = Utils.ReadBool(node, "Connection", Value.Connection);
			Value.ConnectionNumber = Utils.ReadInt(node, "ConnectionNumber", Value.ConnectionNumber);

			// The encoding is stored as a code page number, with the current encoding's CodePage
			// as the fallback. Encoding.GetEncoding throws for a number the platform does not
			// support.
			var value = Utils.ReadInt(node, "Encoding", Value.Encoding.CodePage);
			Value.Encoding = Encoding.GetEncoding(value);
		}

		private void SerializeRssExpandedStackedOptions(XmlNodeWrapperBase node, C1.BarCode.RssExpandedStackedOptions Value)
		{
			// Only the row count is stored for this symbology.
			Value.RowCount = Utils.ReadInt(node, "RowCount", Value.RowCount);
		}

		private void SerializeDataMatrixOptions(XmlNodeWrapperBase node, C1.BarCode.DataMatrixOptions value)
		{
			// Each DataMatrix enum is read with the current value as its fallback.
			value.EccMode = Utils.ReadEnum<C1.BarCode.DataMatrixEccMode>(node, "EccMode", value.EccMode);
			value.Ecc200SymbolSize = Utils.ReadEnum<C1.BarCode.DataMatrixEcc200SymbolSize>(node, "Ecc200SymbolSize", value.Ecc200SymbolSize);
			value.Ecc200EncodingMode = Utils.ReadEnum<C1.BarCode.DataMatrixEcc200EncodingMode>(node, "Ecc200EncodingMode", value.Ecc200EncodingMode);
			value.Ecc000_140SymbolSize = Utils.ReadEnum<C1.BarCode.DataMatrixEcc000_140SymbolSize>(node, "Ecc000_140SymbolSize", value.Ecc000_140SymbolSize);
			value.StructuredAppend = Utils.ReadBool(node, "StructuredAppend", value.StructuredAppend);
			value.StructureNumber = Utils.ReadInt(node, "StructureNumber", value.StructureNumber);
			// FileIdentifier is read as a single byte.
			value.FileIdentifier = Utils.ReadByte(node, "FileIdentifier", value.FileIdentifier);
		}

		private void SerializeMicroPdf417Options(XmlNodeWrapperBase node, C1.BarCode.MicroPDF417Options value)
		{
			// Compaction mode and version are enums; the segment fields are integers.
			value.CompactionMode = Utils.ReadEnum<C1.BarCode.MicroPDF417SymbolCompactionMode>(node, "CompactionMode", value.CompactionMode);
			value.FileID = Utils.ReadInt(node, "FileID", value.FileID);
			value.SegmentCount = Utils.ReadInt(node, "SegmentCount", value.SegmentCount);
			value.SegmentIndex = Utils.ReadInt(node, "SegmentIndex", value.SegmentIndex);
			value.Version = Utils.ReadEnum<C1.BarCode.MicroPDF417SymbolVersion>(node, "Version", value.Version);
		}

		private void SerializeGs1CompositeOptions(XmlNodeWrapperBase node, C1.BarCode.GS1CompositeOptions value)
		{
			// Type and Value keep their current settings when the attributes are absent.
			value.Type = Utils.ReadEnum<C1.BarCode.GS1CompositeType>(node, "Type", value.Type);
			value.Value = Utils.ReadString(node, "Value", value.Value);
		}

		/// <summary>
		/// Chooses the attributes to read by the shape's runtime type and stops at the first match.
		/// Other shape types get no extra attributes from the node.
		/// </summary>
		private static void SerializeShape(XmlNodeWrapperBase node, ShapeBase shape)
		{
			var line = shape as LineShape;
			if (line != null)
			{
				line.LineSlant = Utils.ReadEnum(node, "LineSlant", line.LineSlant);
				return;
			}
			var pie = shape as PieShape;
			if (pie != null)
			{
				pie.StartAngle = Utils.ReadFloat(node, "StartAngle", pie.StartAngle);
				pie.SweepAngle = Utils.ReadFloat(node, "SweepAngle", pie.SweepAngle);
				return;
			}
			var arc = shape as ArcShape;
			if (arc != null)
			{
				arc.Closed = Utils.ReadBool(node, "Closed", arc.Closed);
				arc.StartAngle = Utils.ReadFloat(node, "StartAngle", arc.StartAngle);
				arc.SweepAngle = Utils.ReadFloat(node, "SweepAngle", arc.SweepAngle);
			}
		}

		/// <summary>
		/// Deserialization (old version)
		/// </summary>
		/// <param name="node">node</param>
		internal override void ReadLegacyXml(XmlNodeWrapperBase node)
		{
			// The base reads common properties first. Most reads below pass the design default, so
			// a property absent from the node is set back to its default instead of keeping its
			// current value.
			base.ReadLegacyXml(node);

			this.text = Utils.ReadString(node, "Text", null);
			//gets "Calculated" value if this value was not changed then ReadFlag does not set this flag(fFieldCalculated).
			Utils.ReadFlag(ref this.flags, fFieldCalculated, node, "Calculated", CalculatedDef);
			//gets "Format" value (CDATA)
			this.format = Utils.ReadString(node, "Format", null);
			// "BarCode"
			this.barcode = Utils.ReadEnum(node, "BarCode", BarCodeDef);
			// "CheckBox"
			this.checkBox = Utils.ReadEnum(node, "CheckBox", CheckBoxDef);
			// The RTF flag is read straight into the flags word, with false as its default.
			Utils.ReadFlag(ref flags, fRTF, node, "RTF", false);
			// "Align"
			this.align = Utils.ReadEnum(node, "Align", AlignDef);
			// "ForeColor"
			this.foreColor = Utils.ReadColor(node, "ForeColor", ForeColorDef);

			// A field-level LineSlant only produces a line shape when it is not the default. An
			// existing LineShape is reused and only its slant is changed.
			var lineSlant = Utils.ReadEnum(node, "LineSlant", default(LineSlantEnum));
			if (lineSlant != default(LineSlantEnum))
			{
				var line = shape as LineShape;
				if (line == null || line.LineSlant != lineSlant)
				{
					if (line == null)
					{
						line = new LineShape();
						shape = line;
					}
					line.LineSlant = lineSlant;
				}
			}

			// "Font"
			Utils.ReadFont(this.fontHolder, node, "Font");
			// "Picture"
			this.picture = Utils.ReadPictureHolder(node, "Picture", ParentReport, null);
			// "PictureAlign"
			this.pictureAlign = Utils.ReadEnum(node, "PictureAlign", PictureAlignDef);
			// "PictureScale"
			this.pictureScale = Utils.ReadEnum(node, "PictureScale", PictureScaleDef);
			// HideDuplicates
			Utils.ReadFlag(ref this.flags, Field.fHideDuplicates, node, "HideDuplicates", HideDuplicatesDef);
			// RunningSum
			this.runningSum = Utils.ReadEnum(node, "RunningSum", RunningSumDef);
			// WordWrap
			Utils.ReadFlag(ref this.flags, Field.fWordWrap, node, "WordWrap", WordWrapDef);
			// LineSpacing
			this.lineSpacing = Utils.ReadDouble(node, "LineSpacing", DefaultLineSpacing);

			// TextDirection / TextAngle
			var textDirectionNode = node.SelectSingleNode("TextDirection");
			// A TextDirection element takes precedence: Up gives 90 degrees, Down gives 270, and
			// anything else gives 0. TextAngle is read only when TextDirection is absent.
			if (textDirectionNode != null)
			{
				var textDirection = Utils.ReadEnum(node, "TextDirection", TextDirectionEnum.Normal);
				switch (textDirection)
				{
					case TextDirectionEnum.Up:
						this.textAngle = 90f;
						break;
					case TextDirectionEnum.Down:
						this.textAngle = 270f;
						break;
					default:
						this.textAngle = 0f;
						break;
				}
			}
			else
			{
				this.textAngle = Utils.ReadFloat(node, "TextAngle", 0f);
			}
			
			// Subreport
			XmlNodeWrapperBase subreportNode = node.SelectSingleNode("Subreport");
			// Any Subreport element makes this a subreport field, even one without content. An
			// inline Report node is read directly. Otherwise the inner text names a report
			// definition in the same document; an empty name leaves a blank report.
			if (subreportNode != null)
			{
				var report = new C1FlexReport();
				var reportNode = subreportNode.SelectSingleNode("Report");
				if (reportNode != null)
				{
					report.ReadReport(reportNode);
				}
				else
				{
					string subreportName = subreportNode.GetInnerText();
					if (!string.IsNullOrEmpty(subreportName))
					{
						bool isEmpty;
						// The isEmpty result is not used.
						report.LoadReportDefinitions(subreportNode.GetOwnerDocument(), subreportName, out isEmpty);
					}
				}
				// A subreport field must grow and shrink with its content and stays anchored to
				// the top.
				this.subReport = report;
				AutoHeight = AutoSizeBehavior.GrowAndShrink;
				Anchor = AnchorEnum.Top;
			}

			// Shape
			var shapeNode = node.SelectSingleNode("Shape");
			// Read after LineSlant, so an explicit Shape element replaces any LineShape created
			// above. A type name that does not parse as ShapeType is skipped and the current shape
			// is kept.
			if (shapeNode != null)
			{
				var typeName = shapeNode.GetAttr("Type");
				if (!string.IsNullOrEmpty(typeName))
				{
					ShapeType type;
					if (Enum.TryParse(typeName, out type))
					{
						var newShape = ShapeBase.CreateShape(type);
						SerializeShape(shapeNode, newShape);
						this.shape = newShape;
					}
				}
			}

			// Barcode
			var boptNode = node.SelectSingleNode("BarcodeOptions");
			// Goes through the BarcodeOptions getter, which creates the options only when BarCode
			// is not the default. BarCode must therefore be read above, before this step.
			if (boptNode != null)
			{
				SerializeBarcodeOptions(boptNode, BarcodeOptions);
			}
		}

		#endregion Serialization

		#region Class properties

		/// <summary>
		/// The setter makes the report's font the font holder's parent, so properties left unset on
		/// the field font come from the report. Detaching the report clears that link.
		/// </summary>
		public override C1FlexReport ParentReport
		{
			get { return base.ParentReport; }
			internal set
			{
				base.ParentReport = value;
				fontHolder.Parent = value == null ? null : value.Font;
			}
		}

		#region DP properties

		/// <summary>
		/// Get/set WritingMode
		/// </summary>
		[DefaultValue(WritingModeDef)]
		public WritingMode WritingMode
		{
			// Like the other setters here, it returns early on an equal value so that no
			// PropertyChanged is raised for a no-op.
			set
			{
				if (this.writingMode == value)
				{
					return;
				}

				writingMode = value;
				OnPropertyChanged();
			}
			get { return writingMode; }
		}
		#endregion DP properties

		#region Common Properties

		/// <summary>
		/// Returns the current value of the field (calculated, if was not calculated)
		/// </summary>
		public object Value
		{
			// Lazy evaluation uses accumulate = true, so the first read after the cache is cleared
			// advances the running sum. Later reads return the cached result until a reset.
			get
			{
				if (!ValueCached)
				{
					CalculateValue(true);
				}
				return this.value;
			}
			// Stores the string form as Text, so for a calculated field it becomes expression
			// source rather than a literal value.
			set
			{
				Text = value.ToString();
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The text of the field
		/// </summary>
		[DefaultValue(null)]
		public string Text
		{
			// For a literal field the value mirrors the text at once. For a calculated field the
			// cache is cleared, and the next Value read re-evaluates.
			set
			{
				if (this.text == value)
				{
					return;
				}

				this.text = value;

				if (Calculated)
				{
					ResetCalculatedValue();
				}
				else
				{
					this.value = this.text;
				}
				OnPropertyChanged();
			}
			get
			{
				return text;
			}
		}

		/// <summary>
		/// Subreport inside this field
		/// </summary>
		[DefaultValue(null)]
		public C1FlexReport Subreport
		{
			set
			{
				if (this.subReport == value)
				{
					return;
				}

				this.subReport = value;
				OnPropertyChanged();
			}
			get { return this.subReport; }
		}

		/// <summary>
		/// Showing if subreport has data after set parameter
		/// </summary>
		public bool SubreportHasData
		{
			// The field's Value is passed as the subreport parameter when it is a string; any
			// other value is passed as null.
			get
			{
				if (this.subReport == null)
				{
					return false;
				}
				return this.subReport.CheckHasData(Value as string, null);
			}
		}

		/// <summary>
		/// If this flag was setted then this field should calculate own text as expression.
		/// </summary>
		[DefaultValue(CalculatedDef)]
		public bool Calculated
		{
			// After the flag is changed, ResetCalculatedValue only clears the cache when the flag
			// is now on. Turning it off leaves the last evaluated value in place until
			// CalculateValue runs again.
			set
			{
				if (this.Calculated == value)
				{
					return;
				}
				SetFlag(fFieldCalculated, value);
				ResetCalculatedValue();
				OnPropertyChanged();
			}
			get
			{
				return GetFlag(fFieldCalculated);
			}
		}

		/// <summary>
		/// If this flag was setted then this field will hide same value printed above previously
		/// </summary>
		[DefaultValue(HideDuplicatesDef)]
		public bool HideDuplicates
		{
			// Toggling only changes the flag. The duplicate comparison itself happens in
			// CalculateValue through hideDup.
			set
			{
				if (this.HideDuplicates == value)
				{
					return;
				}
				SetFlag(fHideDuplicates, value);
				OnPropertyChanged();
			}
			get
			{
				return GetFlag(fHideDuplicates);
			}
		}

		/// <summary>
		/// Should field print sum from previous or not
		/// </summary>
		[DefaultValue(RunningSumDef)]
		public RunningSumEnum RunningSum
		{
			// The mode is read in CalculateValue and ResetGroupSum; changing it does not clear
			// lastValue.
			set
			{
				if (this.runningSum == value)
				{
					return;
				}

				this.runningSum = value;
				OnPropertyChanged();
			}
			get { return this.runningSum; }
		}

		/// <summary>
		/// Indicates whether or not the line will be wrapped within Field bounds
		/// </summary>
		[DefaultValue(WordWrapDef)]
		public bool WordWrap
		{
			// Wrapping changes measured height, so layout is invalidated before listeners are
			// notified.
			set
			{
				if (this.WordWrap == value)
				{
					return;
				}

				SetFlag(fWordWrap, value);
				InvalidateLayout();
				OnPropertyChanged();
			}
			get
			{
				return GetFlag(fWordWrap);
			}
		}

		/// <summary>
		/// Indicates the spacing between the lines.
		/// </summary>
		/// <remarks>
		/// The value is positive for spacing between lines and negative for spacing between
		/// paragraphs. A positive value of 100 indicates single spacing between lines, a value
		/// of 150 indicates one-and-a-half spacing between lines, and a value of 200 indicates 
		/// double spacing between lines. A positive value calculates the spacing between base-lines
		/// of consecutive lines. A negative value calculates the spacing between one element's
		/// base-line and another element's ascenderline.
		/// </remarks>
		[DefaultValue(DefaultLineSpacing)]
		public double LineSpacing
		{
			// Compared exactly; any change invalidates layout because MeasureText uses this value
			// as a ratio.
			set
			{
				if (this.lineSpacing == value)
				{
					return;
				}

				this.lineSpacing = value;
				InvalidateLayout();
				OnPropertyChanged();
			}
			get { return this.lineSpacing; }
		}

		/// <summary>
		/// The font of the field contents
		/// </summary>
		public FontHolder Font
		{
			// The holder instance is never replaced, only updated from the given holder, so the
			// PropertyChanged subscription made in the constructor stays valid. UpdateFrom returns
			// false when nothing changed.
			set
			{
				if (!fontHolder.UpdateFrom(value))
				{
					return;
				}

				InvalidateLayout();
				OnPropertyChanged();
			}
			get
			{
				return fontHolder;
			}
		}

		/// <summary>
		/// Gets/Sets the angle, in degrees.
		/// </summary>
		[DefaultValue(TextAngleDef)]
		public float TextAngle
		{
			// The angle feeds both MeasureText and the text style, so a change invalidates layout.
			set
			{
				if (this.textAngle == value)
				{
					return;
				}

				this.textAngle = value;
				InvalidateLayout();
				OnPropertyChanged();
			}
			get { return this.textAngle; }
		}

		/// <summary>
		/// Indicates whether or not the line will grow to accomodate long text.
		/// </summary>
		[DefaultValue(CanGrowDef)]
		[Obsolete("Use AutoHeight instead.")]
		public bool CanGrow
		{
			// Maps onto the CanGrow bit of AutoHeight and leaves the CanShrink bit as it is; for
			// example, GrowAndShrink becomes CanShrink when this is set to false.
			set
			{
				if (value)
				{
					AutoHeight |= AutoSizeBehavior.CanGrow;
				}
				else
				{
					AutoHeight &= ~AutoSizeBehavior.CanGrow;
				}
			}
			get
			{
				return (AutoHeight & AutoSizeBehavior.CanGrow) != 0;
			}
		}


		/// <summary>
		/// Indicates whether or not the line will shrink
		/// </summary>
		[DefaultValue(CanShrinkDef)]
		[Obsolete("Use AutoHeight instead.")]
		public bool CanShrink
		{
			// Same mapping as CanGrow, on the CanShrink bit only.
			set
			{
				if (value)
				{
					AutoHeight |= AutoSizeBehavior.CanShrink;
				}
				else
				{
					AutoHeight &= ~AutoSizeBehavior.CanShrink;
				}
			}
			get
			{
				return (AutoHeight & AutoSizeBehavior.CanShrink) != 0;
			}
		}

		/// <summary>
		/// Size of field.
		/// </summary>
		public Size Size
		{
			// Split into the base Width and Height properties, which handle any change logic
			// themselves.
			set
			{
				Width = value.Width;
				Height = value.Height;
			}
			get
			{
				return new Size(Width, Height);
			}
		}

		/// <summary>
		/// Location of field.
		/// </summary>
		public Point Location
		{
			// Split into the base Left and Top properties.
			set
			{
				Left = value.X;
				Top = value.Y;
			}
			get
			{
				return new Point(Left, Top);
			}
		}

		/// <summary>
		/// Foreground color of text of this field.
		/// </summary>
		[DefaultValue(typeof(Color), ForeColorDefName)]
		public Color ForeColor
		{
			// Color is part of the text and RTF styles, so a change also invalidates layout.
			set
			{
				if (this.foreColor == value)
				{
					return;
				}

				this.foreColor = value;
				InvalidateLayout();
				OnPropertyChanged();
			}
			get { return this.foreColor; }
		}

		/// <summary>
		/// The text string used to format the contents.
		/// </summary>
		/// <remarks>
		/// See the "About Formatting" topic in the MS online help, for details of syntax of this string.
		/// </remarks>
		[DefaultValue(null)]
		public string Format
		{
			// Format is used in FormatValue only for calculated fields, and it is stored on the
			// render value by SetValue.
			set
			{
				if (this.format == value)
				{
					return;
				}

				this.format = value;

				InvalidateLayout();

				OnPropertyChanged();
			}
			get { return this.format; }
		}

		/// <summary>
		/// Get/set alignment of text in the cell
		/// </summary>
		[DefaultValue(FieldAlignEnum.General)]
		public FieldAlignEnum Align
		{
			// ApplyTextStyle resolves this against the value into horizontal and vertical parts.
			set
			{
				if (this.align == value)
				{
					return;
				}

				this.align = value;

				InvalidateLayout();

				OnPropertyChanged();
			}
			get { return this.align; }
		}

		/// <summary>
		/// Style of border line (border of this value, not of the Section)
		/// </summary>
		[DefaultValue(BorderStyleEnum.None)]
		[Obsolete("Use Border instead.")]
		public BorderStyleEnum BorderStyle
		{
			// Forwards to Border. A null style reads back as None.
			set
			{
				Border.Style = value;
			}
			get
			{
				var style = Border.Style;
				return (style == null) ? BorderStyleEnum.None : style.Value;
			}
		}

		/// <summary>
		/// Width of border line (border of this Value, not of the Section)
		/// </summary>
		[DefaultValue(0.0)]
		[Obsolete("Use Border instead.")]
		public double LineWidth
		{
			// Forwards to Border; a null width reads back as 0.
			set
			{
				Border.Width = value;
			}
			get
			{
				return (Border.Width == null) ? 0.0 : Border.Width.Value;
			}
		}

		/// <summary>
		/// Color of border line (border of this value, not of the section)
		/// </summary>
		[DefaultValue(typeof(Color), ForeColorDefName)]
		[Obsolete("Use Border instead.")]
		public Color BorderColor
		{
			set
			{
				Border.Color = value;
			}
			get
			{
				return Border.Color;
			}
		}

		/// <summary>
		/// The picture object to be drawn in this cell
		/// </summary>
		/// <remarks>
		/// It is either file name (string),
		/// MemoryStream, FileInfo, Uri or System.Drawing.Image object.
		/// </remarks>
		[DefaultValue(null)]
		public object Picture
		{
			// FromObject resolves the assigned object using the base path of the current
			// ParentReport. The getter returns the resulting PictureHolder, not the object that
			// was assigned.
			set
			{
				if (PictureHolder.AreValuesEqual(picture, value))
				{
					return;
				}

				picture = PictureHolder.FromObject(value, C1FlexReport.GetActualBasePath(ParentReport));

				OnPropertyChanged();
			}
			get
			{
				return picture;
			}
		}

		/// <summary>
		/// Do draw Picture in this cell
		/// </summary>
		[DefaultValue(PictureAlignDef)]
		public PictureAlignEnum PictureAlign
		{
			// Used by the image and barcode styles; a change invalidates layout.
			set
			{
				if (this.pictureAlign == value)
				{
					return;
				}

				this.pictureAlign = value;
				InvalidateLayout();
				OnPropertyChanged();
			}
			get { return pictureAlign; }
		}

		/// <summary>
		/// Scale factor of picture
		/// </summary>
		[DefaultValue(PictureScaleDef)]
		public PictureScaleEnum PictureScale
		{
			// Used by the image style; a change invalidates layout.
			set
			{
				if (this.pictureScale == value)
				{
					return;
				}

				this.pictureScale = value;
				InvalidateLayout();
				OnPropertyChanged();
			}
			get { return this.pictureScale; }
		}

		/// <summary>
		/// Draw CheckBox element of this cell
		/// </summary>
		[DefaultValue(CheckBoxDef)]
		public CheckBoxEnum CheckBox
		{
			// Any value other than NoCheckBox makes FormatValue return a glyph code instead of
			// formatted text.
			set
			{
				if (this.checkBox == value)
				{
					return;
				}

				this.checkBox = value;

				OnPropertyChanged();
			}
			get { return checkBox; }
		}

		/// <summary>
		/// Use Rtf representation (to implement WYSIWIG for editor)
		/// </summary>
		[DefaultValue(false)]
		public bool RTF
		{
			// Only affects DefineViewData, and only when no subreport, shape, barcode, picture or
			// checkbox applies.
			set
			{
				if (this.RTF == value)
				{
					return;
				}

				SetFlag(fRTF, value);

				OnPropertyChanged();
			}
			get
			{
				return GetFlag(fRTF);
			}
		}

		/// <summary>
		/// Barcode inside this cell
		/// </summary>
		[DefaultValue(BarCodeDef)]
		public BarCodeEnum BarCode
		{
			// Choosing a barcode does not create options. The BarcodeOptions getter creates them
			// on first access.
			set
			{
				if (this.barcode == value)
				{
					return;
				}

				this.barcode = value;

				OnPropertyChanged();
			}
			get
			{
				return barcode;
			}
		}

		/// <summary>
		/// Barcode options
		/// </summary>
		public BarcodeOptions BarcodeOptions
		{
			// Returns null while BarCode is at its default and no options were created or read
			// earlier.
			get
			{
				if (barcodeOptions == null && BarCode != BarCodeDef)
				{
					barcodeOptions = new BarcodeOptions();
					barcodeOptions.Notify = this;
				}
				return barcodeOptions;
			}
		}

		/// <summary>
		/// Gets/sets shape type
		/// </summary>
		[Browsable(false)]
		public ShapeType ShapeType
		{
			// With no shape this returns default(ShapeType). The setter creates a new shape
			// through the factory and assigns it through Shape.
			get
			{
				if (shape != null)
				{
					return shape.ShapeType;
				}
				return default(ShapeType);
			}
			set
			{
				if (ShapeType == value)
				{
					return;
				}
				Shape = ShapeBase.CreateShape(value);
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Gets/sets shape
		/// </summary>
		public ShapeBase Shape
		{
			set
			{
				// Compared by reference, so assigning the same instance again raises nothing.
				if (this.shape == value)
				{
					return;
				}
				SetShape(value);
				OnPropertyChanged();
			}
			get
			{
				return shape;
			}
		}

		#endregion Common Properties

		/// <summary>
		/// Backed by one bit of the flags word; see fValueCached.
		/// </summary>
		internal bool ValueCached
		{
			get { return GetFlag(fValueCached); }
			set { SetFlag(fValueCached, value); }
		}

		#endregion Class properties

		#region Methods for FlexReport supports only

		/// <summary>
		/// Moves the PropertyChanged subscription from the old shape to the new one, so only edits
		/// to the current shape propagate. The serializer calls this directly, bypassing
		/// notification.
		/// </summary>
		private void SetShape(ShapeBase shape)
		{
			if (this.shape != null)
			{
				this.shape.PropertyChanged -= OnShapePropertyChanged;
			}
			this.shape = shape;
			if (this.shape != null)
			{
				this.shape.PropertyChanged += OnShapePropertyChanged;
			}
		}

		/// <summary>
		/// Only calculated fields are cleared. deferredNode is cleared too, because it came from
		/// the previous evaluation.
		/// </summary>
		private void ResetCalculatedValue()
		{
			if (Calculated)
			{
				this.value = null;
				ValueCached = false;
				deferredNode = null;
			}
		}

		//method generate OnPropertyChanged notify after shape property changed
		private void OnShapePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged();
		}

		/// <summary>
		/// Font edits change text metrics, so layout is invalidated as well as notifying listeners.
		/// </summary>
		private void OnFontChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged();
			InvalidateLayout();
		}

		/// <summary>
		/// Callers read StyleSheets.CurrentStyle right after this call, so they rely on Resolve
		/// leaving the resolved style as the current one.
		/// </summary>
		private void CreateBarCodeStyle()
		{
			var state = new BarCodeField.BarCodeState();
			SetCoreProperties(state);
			state.pictureAlign = PictureAlign;
			state.font = Font.EffectiveFont;
			state.foreColor = ForeColor;
			StyleSheets.Resolve(state);
		}

		/// <summary>
		/// The render object and its fragment are added to the parent's two parallel trees. A
		/// barcode is never split across pages.
		/// </summary>
		private BarCodeSection CreateBarCodeElement(SubSectionFragment parent)
		{
			var retVal = new BarCodeSection(this);
			retVal.BarCodeRender = new RenderBarCode();
			retVal.BarCodeFragment = new RenderBarCodeFragment(retVal.BarCodeRender);
			parent.Render.ChildObjects.Add(retVal.BarCodeRender);
			parent.Fragment.ChildFragments.Add(retVal.BarCodeFragment);

			if (StyleSheets.CurrentStyle == null)
			{
				CreateBarCodeStyle();
			}
			((DocumentObject)retVal.BarCodeRender).Style.Parents = StyleSheets.CurrentStyle;

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitBehavior.Never;

			return retVal;
		}

		/// <summary>
		/// The style is re-linked only if a reset has left no current style. The formatted value,
		/// barcode type and options are copied on every update.
		/// </summary>
		private void UpdateBarCodeElement(BarCodeSection element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateBarCodeStyle();
				((DocumentObject)element.BarCodeRender).Style.Parents = StyleSheets.CurrentStyle;
			}

			element.BarCodeRender.Text = FormatValue(Value);
			element.BarCodeRender.BarCodeType = this.BarCode;
			element.BarCodeRender.Options.AssignFrom(BarcodeOptions);
		}

		private void CreateValueStyle(ValueSection element)
		{
			var vp = new FieldBaseStyle();
			SetCoreProperties(vp);

			StyleSheets.Resolve(vp);
		}

		/// <summary>
		/// Creates the element shown when the value is hidden.
		/// </summary>
		/// <param name="parent"></param>
		/// <returns></returns>
		private ValueSection CreateNoViewElement(SubSectionFragment parent)
		{
			// Placeholder for a hidden duplicate: it keeps the field's place and style but is
			// given no value.
			var retVal = new ValueSection(this);
			retVal.ValueRender = new RenderValue();
			retVal.ValueFragment = new RenderValueFragment(retVal.ValueRender);
			parent.Render.ChildObjects.Add(retVal.ValueRender);
			parent.Fragment.ChildFragments.Add(retVal.ValueFragment);

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitVertBehavior;

			if (StyleSheets.CurrentStyle == null)
			{
				CreateValueStyle(retVal);
			}
			((DocumentObject)retVal.ValueRender).Style.Parents = StyleSheets.CurrentStyle;

			return retVal;
		}

		private void UpdateNoViewElement(ValueSection element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateValueStyle(element);
				((DocumentObject)element.ValueRender).Style.Parents = StyleSheets.CurrentStyle;
			}
		}

		/// <summary>
		/// Alignment is resolved from Align and the value, since the value can affect it. When the
		/// result differs from the last call, StyleSheets is reset so a matching style is built.
		/// Once a style is current, it is only linked when assignStyle is true; the update path
		/// passes false and keeps the existing link.
		/// </summary>
		private void ApplyTextStyle(TextFieldFragment element, object value, bool assignStyle, bool isCheckBox)
		{
			AlignHorzEnum horz;
			AlignVertEnum vert;
			ReportConverter.SplitFieldAlign(Align, value, out horz, out vert);
			if (horz != alignHorz || vert != alignVert)
			{
				alignHorz = horz;
				alignVert = vert;
				StyleSheets.Reset();
			}

			// Create single style for fragment. Fragment have many frames and have to contain single style.
			if (StyleSheets.CurrentStyle == null)
			{
				C1.WPF.Document.Util.Font font = Font.EffectiveFont;
				TextFieldStyle style;
				// Checkbox fields get the base text style, whose fixed font name draws the glyph
				// codes. Other fields use the paragraph style, which replaces that font name with
				// the real font and adds spacing and wrapping.
				if (isCheckBox)
				{
					style = new TextFieldStyle();
				}
				else
				{
					var paragraphStyle = new ParagraphFieldStyle();
					paragraphStyle.fontName = font.Name;
					paragraphStyle.lineSpacing = LineSpacing;
					paragraphStyle.wordWrap = WordWrap;
					style = paragraphStyle;
				}

				SetCoreProperties(style);

				style.horzAlign = horz;
				style.vertAlign = vert;
				style.foreColor = ForeColor;
				style.fontStyle = font.Style;
				style.fontSize = font.Size;
				style.charSet = font.GdiCharSet;
				style.textAngle = TextAngle;
				style.writingMode = WritingMode;

				StyleSheets.Resolve(style);

				((DocumentObject)element.RenderText).Style.Parents = StyleSheets.CurrentStyle;
				return;
			}

			if (assignStyle)
			{
				((DocumentObject)element.RenderText).Style.Parents = StyleSheets.CurrentStyle;
			}
		}

		/// <summary>
		/// Alignment is set with the flip flags and writing mode, and the render value keeps the
		/// raw value, the formatted text and the Format string.
		/// </summary>
		private TextFieldFragment CreateTextElement(SubSectionFragment parent, object value, string text, bool isCheckBox)
		{
			var retVal = new TextFieldFragment(this);
			retVal.RenderText = new RenderValue();
			retVal.TextFragment = new RenderValueFragment((RenderValue)(object)retVal.RenderText);
			parent.Render.ChildObjects.Add((RenderObject)retVal.RenderText);
			parent.Fragment.ChildFragments.Add((RenderFragment)retVal.TextFragment);

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitVertBehavior;

			retVal.SetHorizontalAlign(Align, FlipHorz, WritingMode);
			retVal.SetVerticalAlign(Align, FlipVert, WritingMode);

			((RenderValue)(object)retVal.RenderText).SetValue(value, text, Format);

			ApplyTextStyle(retVal, value, true, isCheckBox);

			return retVal;
		}

		/// <summary>
		/// Reads Value, which recalculates with accumulation if the cache was cleared. Checkbox
		/// handling is taken from the current CheckBox setting, not from the kind chosen at
		/// creation.
		/// </summary>
		private void UpdateTextElement(TextFieldFragment element)
		{
			object value = Value;
			string text = FormatValue(value);
			((RenderValue)(object)element.RenderText).SetValue(value, text, Format);

			ApplyTextStyle(element, value, false, checkBox != CheckBoxEnum.NoCheckBox);
		}

		private void CreateRtfStyle()
		{
			var vp = new FieldBaseStyle();
			SetCoreProperties(vp);

			StyleSheets.Resolve(vp);
		}

		/// <summary>
		/// The text is converted to RTF using the effective font, ForeColor and Align; later
		/// updates only re-link the style.
		/// </summary>
		private RtfElement CreateRtfElement(SubSectionFragment parent, string text)
		{
			var retVal = new RtfElement(this);
			retVal.RtfObject = new RenderRtf();
			retVal.RtfFragment = new RenderRtfFragment(retVal.RtfObject);
			parent.Render.ChildObjects.Add(retVal.RtfObject);
			parent.Fragment.ChildFragments.Add(retVal.RtfFragment);

			if (StyleSheets.CurrentStyle == null)
			{
				CreateRtfStyle();
			}
			((DocumentObject)retVal.RtfObject).Style.Parents = StyleSheets.CurrentStyle;

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitVertBehavior;

			retVal.RtfObject.Rtf = RtfField.ToRtf(text, Font.EffectiveFont, ForeColor, Align);

			return retVal;
		}

		private void UpdateRtfElement(RtfElement element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateRtfStyle();
				((DocumentObject)element.RtfObject).Style.Parents = StyleSheets.CurrentStyle;
			}
		}

		private void CreateImageStyle()
		{
			var state = new ImageField.ImageFieldState();
			state.pictureAlign = PictureAlign;
			state.pictureScale = PictureScale;
			SetCoreProperties(state);
			StyleSheets.Resolve(state);
		}

		/// <summary>
		/// An image helper takes precedence; the name is used only when no helper is given.
		/// </summary>
		private PictureElement CreateImageElement(SubSectionFragment parent,
			C1ImageHelper imgHelper, string imageName, bool disposeImageHelper)
		{
			var retVal = new PictureElement(this);
			retVal.Image = new RenderImage();
			retVal.ImageFragment = new RenderImageFragment(retVal.Image);
			parent.Render.ChildObjects.Add(retVal.Image);
			parent.Fragment.ChildFragments.Add(retVal.ImageFragment);

			if (StyleSheets.CurrentStyle == null)
			{
				CreateImageStyle();
			}
			((DocumentObject)retVal.Image).Style.Parents = StyleSheets.CurrentStyle;

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitVertBehavior;

			if (imgHelper != null)
			{
				retVal.Image.Image = new C1Image(imgHelper);
			}
			else
			{
				retVal.Image.ImageName = imageName;
			}

			if (disposeImageHelper)
			{
				imgHelper.Dispose();
			}

			return retVal;
		}

		private void UpdateImageElement(PictureElement element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateImageStyle();
				((DocumentObject)element.Image).Style.Parents = StyleSheets.CurrentStyle;
			}
		}

		private void CreateSubreportStyle()
		{
			var vp = new FieldBaseStyle();
			SetCoreProperties(vp);

			StyleSheets.Resolve(vp);
		}

		/// <summary>
		/// Attaches the frame that BuildSubreport filled instead of creating a new element, and
		/// sets its content width to the field's layout width.
		/// </summary>
		private FrameElement AttachSubreportFrame(SubSectionFragment parent)
		{
			parent.Render.ChildObjects.Add(subreportFrame.Render);
			parent.Fragment.ChildFragments.Add(subreportFrame.Fragment);

			subreportFrame.SplitRule = SplitHorzBehavior;
			subreportFrame.PageSplitRule = SplitVertBehavior;

			if (StyleSheets.CurrentStyle == null)
			{
				CreateSubreportStyle();
			}
			((DocumentObject)subreportFrame.Render).Style.Parents = StyleSheets.CurrentStyle;

			subreportFrame.SetContentWidth(LayoutBounds.Width);

			return subreportFrame;
		}

		private void UpdateSubreportFrame(FrameElement element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateSubreportStyle();
				((DocumentObject)element.Render).Style.Parents = StyleSheets.CurrentStyle;
			}
		}

		/// <summary>
		/// Uses the first border side with a non-zero width, checked in the order left, top, right.
		/// Bottom is the fallback even when its width is zero. Example: left 0 and top 15 gives the
		/// top line.
		/// </summary>
		private void CreateShapeStyle()
		{
			var style = new BorderBackgroundStyle();
			if (!DoubleExtensions.AlmostEquals(Border.Left.ActualWidth, 0))
			{
				style.borderLine = Border.Left;
			}
			else if (!DoubleExtensions.AlmostEquals(Border.Top.ActualWidth, 0))
			{
				style.borderLine = Border.Top;
			}
			else if (!DoubleExtensions.AlmostEquals(Border.Right.ActualWidth, 0))
			{
				style.borderLine = Border.Right;
			}
			else
			{
				style.borderLine = Border.Bottom;
			}
			style.background = Background;

			StyleSheets.Resolve(style);
		}

		/// <summary>
		/// The shape is cloned so that later design edits do not alter an element already rendered;
		/// updates copy changes in through AssignFrom.
		/// </summary>
		private ShapeElement CreateShapeElement(SubSectionFragment parent)
		{
			var retVal = new ShapeElement(this);
			retVal.Shape = new RenderShape();
			retVal.ShapeFragment = new RenderShapeFragment(retVal.Shape);
			parent.Render.ChildObjects.Add(retVal.Shape);
			parent.Fragment.ChildFragments.Add(retVal.ShapeFragment);

			if (StyleSheets.CurrentStyle == null)
			{
				CreateShapeStyle();
			}
			((DocumentObject)retVal.Shape).Style.Parents = StyleSheets.CurrentStyle;

			retVal.SplitRule = SplitHorzBehavior;
			retVal.PageSplitRule = SplitVertBehavior;

			retVal.Shape.Shape = Shape.Clone();

			return retVal;
		}

		private void UpdateShapeElement(ShapeElement element)
		{
			if (StyleSheets.CurrentStyle == null)
			{
				CreateShapeStyle();
				((DocumentObject)element.Shape).Style.Parents = StyleSheets.CurrentStyle;
			}

			element.Shape.Shape.AssignFrom(Shape);
		}

		/// <summary>
		/// Returns formatted string content of the field.
		/// </summary>
		/// <param name="value">source</param>
		/// <returns></returns>
		private string FormatValue(object value)
		{
			// Without a checkbox, a calculated value is formatted with Format and the report
			// culture. A literal value ignores Format and uses the script context's formatting,
			// and a null-like value gives an empty string.
			if (checkBox == CheckBoxEnum.NoCheckBox)
			{
				if (Calculated)
				{
					return DocumentUtils.FormatValueC1Report(format, ParentReport.ActualCulture, value);
				}
				return DocumentUtils.IsNull(value) ? string.Empty : ParentReport.ScriptContext.FormatValue(value);
			}
			// else
			double number;
			// A checkbox value counts as checked when it converts to a non-zero number. CrossBox
			// shares the unchecked glyph with CheckBox. A value that does not convert, or a
			// checkbox kind not listed below, yields null.
			if (ParentReport.ScriptContext.TryToNumber(value, false, out number))
			{
				bool isChecked = number != 0;
				switch (checkBox)
				{
					case CheckBoxEnum.CheckBox:
						return !isChecked ? chNBoxSquare : chNBoxCheckedSquare;
					case CheckBoxEnum.CrossBox:
						return !isChecked ? chNBoxSquare : chNBoxCross;
					case CheckBoxEnum.RadioButton:
						return !isChecked ? chNBoxRound : chNBoxCheckedRound;
				}
			}
			return null;
		}

		/// <summary>
		/// Defines the kind of view of this value printed (i.e. picture, barcode, regular text, etc.)
		/// </summary>
		private void DefineViewData(
			out FieldContentKind viewMode,
			out object valueObject, // e.g. charset string, image object, boolean value, etc.
			out string text, // regular text, only if RegularTextFormatMode != Rtf
			out bool disposeImageHelper,
			out string imageName)
		{
			// Priority order is: subreport, shape, hidden duplicate, barcode, picture, checkbox,
			// rich text, then plain text. Value and text are computed only when there is no
			// picture. Example: a field with both a barcode and a picture renders as a barcode.
			valueObject = null;
			text = string.Empty;
			imageName = null;
			disposeImageHelper = false;

			// subreport?
			if (this.subReport != null)
			{
				valueObject = this.subreportFrame;
				viewMode = FieldContentKind.Subreport;
				return;
			}

			// Shape
			if (this.shape != null)
			{
				valueObject = this.shape;
				viewMode = FieldContentKind.Shape;
				return;
			}

			// picture?
			C1ImageHelper imageHelper = null;
			if (picture != null)
			{
				if (!string.IsNullOrEmpty(picture.DictionaryKey))
				{
					imageName = picture.DictionaryKey;
				}
				else if (picture.Image != null)
				{
					imageHelper = picture.Image;
				}
			}
			if (imageHelper == null && string.IsNullOrEmpty(imageName))
			{
				valueObject = Value;
				text = FormatValue(valueObject);
			}

			// check of hideDuplicates flag
			if (imageHelper == null && string.IsNullOrEmpty(imageName))
			{
				// Hiding happens before the barcode and checkbox checks, so those kinds can be
				// hidden too; a field with a picture never is.
				if (HideDuplicates && hideDup)
				{
					viewMode = FieldContentKind.NoView;
					return;
				}
			}
			else if (imageHelper != null)
			{
				// When an image helper is used, any image name is cleared so that only one source
				// goes on.
				imageName = null;
			}

			// barcode?
			if (barcode != BarCodeDef)
			{
				viewMode = FieldContentKind.BarCode;
				return;
			}

			// Is some picture? then draw it
			if (imageHelper != null || !string.IsNullOrEmpty(imageName))
			{
				valueObject = imageHelper;
				viewMode = FieldContentKind.Picture;
				return;
			}

			// checkbox?
			if (checkBox != CheckBoxEnum.NoCheckBox)
			{
				viewMode = FieldContentKind.CheckBox;
				return;
			}

			// Rich Text?
			if (RTF)
			{
				viewMode = FieldContentKind.RichText;
				return;
			}

			viewMode = FieldContentKind.Text;
		}

		private void MeasureText(
			string text,
			object value,
			double? width,
			double? height,
			out double requiredWidth,
			out double requiredHeight)
		{
			// Dimensions passed in are returned unchanged and only missing ones are measured.
			// Empty text measures as zero for any missing dimension.
			if (string.IsNullOrEmpty(text))
			{
				requiredWidth = width ?? 0;
				requiredHeight = height ?? 0;
				return;
			}
			
			// The layout object is shared through the report's measurement context, so it is
			// cleared and fully reconfigured on every call.
			var context = ParentReport.TextMeasurement;

			// Prepare layout object
			var layout = context.TextLayout;
			layout.Clear();
			// Widths and heights arrive in twips and are converted to pixels for the layout; the
			// results are converted back to twips.
			layout.MaxWidth = width == null
				? null
				: (double?)context.ToPixelsX(width.Value, UnitTypeEnum.Twip);

			layout.MaxHeight = height == null
				? null
				: (double?)context.ToPixelsY(height.Value, UnitTypeEnum.Twip);

			layout.GdiCompatible = false;
			layout.WordWrap = WordWrap;
			layout.RightToLeft = ActualRightToLeft;
			layout.NewParagraph = true;
			layout.JustifyLastLine = false;
			// Alignment is fixed to top-left because only the size of the text matters here.
			layout.LinesAlign = AlignVertEnum.Top;
			layout.LineSpacing = LineSpacing / DefaultLineSpacing;
			layout.TextAlign = AlignHorzEnum.Left;
			layout.TextAngle = TextAngle;
			layout.TextIndent = 0.0;
			layout.WritingMode = WritingMode;

			layout.AddText(text, GetTextFormat(Font));

			layout.MeasureAutoSize();

			requiredWidth = width ?? context.FromPixelsX(layout.Width, UnitTypeEnum.Twip);
			requiredHeight = height ?? context.FromPixelsY(layout.Height, UnitTypeEnum.Twip);
		}

		private void MeasureBarCodeSize(string text, double? width, double? height, out double requiredWidth, out double requiredHeight)
		{
			// Measures using the Text property, the barcode type and the current options.
			MeasureBarCode(Text, BarCode, GetTextFormat(Font), BarcodeOptions, width, height, out requiredWidth, out requiredHeight);
		}

		private double MeasureRtfHeight(string text, double width)
		{
			return RtfField.GetRequiredHeight(text, width, ParentReport.Graphics, true, Font.EffectiveFont, ForeColor, Align);
		}

		/// <summary>
		/// A null width or height means that dimension must be measured. DefineViewData reads
		/// Value, so measuring can trigger a calculation. A shape ignores the given sizes and fills
		/// the cell minus margins.
		/// </summary>
		private void MeasureContent(double? width, double? height, out double requiredWidth, out double requiredHeight)
		{
			object value;
			string text;
			bool disposeImageHelper;
			FieldContentKind viewMode;
			string imagePath;

			DefineViewData(out viewMode, out value, out text, out disposeImageHelper, out imagePath);

			Thickness margins;
			switch (viewMode)
			{
				case FieldContentKind.BarCode:
					MeasureBarCodeSize(text, width, height, out requiredWidth, out requiredHeight);
					break;
				case FieldContentKind.RichText:
					requiredWidth = width ?? CellMinWidth();
					requiredHeight = height ?? MeasureRtfHeight(text, requiredWidth);
					break;
				case FieldContentKind.Subreport:
					margins = CellMargins();
					requiredWidth = width ?? (CellMaxWidth - margins.Left - margins.Right);
					// The subreport height is the frame height accumulated by AddFragment while
					// pages were generated.
					requiredHeight = height ?? subreportFrame.Height;
					break;
				case FieldContentKind.CheckBox:
				case FieldContentKind.Text:
					MeasureText(text, value, width, height, out requiredWidth, out requiredHeight);
					break;
				case FieldContentKind.Shape:
					margins = CellMargins();
					requiredWidth = CellMaxWidth - margins.Left - margins.Right;
					requiredHeight = CellMaxHeight - margins.Top - margins.Bottom;
					break;
				case FieldContentKind.Picture:
					{
						var imageHelper = value as C1ImageHelper;
						Size imageSize = DocumentUtils.ZeroSize;
						if (imageHelper != null)
						{
							// The image size is looked up only when a dimension is missing. With
							// no helper, the holder's own image is used if it has one; otherwise
							// the size is zero.
							if (!width.HasValue || !height.HasValue)
							{
								imageSize = ReportConverter.GetImageSizeTwips(imageHelper);
							}
						}
						else if (!width.HasValue || !height.HasValue)
						{
							if (picture.Image != null)
							{
								imageSize = ReportConverter.GetImageSizeTwips(picture.Image);
							}
						}
						requiredWidth = width ?? imageSize.Width;
						requiredHeight = height ?? imageSize.Height;
						if (disposeImageHelper)
						{
							imageHelper.Dispose();
						}
					}
					break;
				case FieldContentKind.NoView:
					requiredWidth = width ?? CellMinWidth();
					requiredHeight = height ?? CellMinHeight();
					break;
				default:
					throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// A new, empty frame is made even for an invisible field. The subreport is generated only
		/// when the field is visible, with this field as its renderer, so its pages arrive through
		/// the PageRenderer methods. The finally block detaches the renderer even if generation
		/// throws.
		/// </summary>
		private void BuildSubreport()
		{
			subreportFrame = FrameElement.Create(this);
			if (!Visible)
			{
				return;
			}

			try
			{
				subReport.ReportRenderer = this;
				// The raw value is used as the subreport parameter only when it is a string.
				subReport.GenerateReport(null, this.value as string, null);
			}
			finally
			{
				subReport.ReportRenderer = null;
			}
		}

		/// <summary>
		/// Exposes lastValue, the running-sum accumulator, to the base class.
		/// </summary>
		internal override object GetRunningValue()
		{
			return lastValue;
		}

		internal override void SetRunningValue(object value)
		{
			lastValue = value;
		}

		/// <summary>
		/// Clearing lastContentKind forces a style reset on the next CreateRenderObject. Clearing
		/// lastValue restarts both running sums and duplicate detection.
		/// </summary>
		internal override void ResetRuntimeState()
		{
			base.ResetRuntimeState();

			lastValue = null;
			lastContentKind = FieldContentKind.None;
			hideDup = false;
		}

		/// <summary>
		/// Drops dictionary keys, the subreport frame and any deferred binding held from the last
		/// run.
		/// </summary>
		internal override void ReleaseResources()
		{
			base.ReleaseResources();

			if (picture != null)
			{
				picture.ClearDictionaryKey();
			}
			subreportFrame = null;
			deferredNode = null;
		}

		/// <summary>
		/// Calls without accumulation, so the running sum is not advanced and lastValue only
		/// changes when HideDuplicates is set.
		/// </summary>
		internal override void RefreshValue()
		{
			CalculateValue(false);
		}

		/// <summary>
		/// Only group sums restart here; report-wide sums keep accumulating.
		/// </summary>
		internal override void ResetGroupSum()
		{
			if (RunningSum == RunningSumEnum.SumOverGroup)
			{
				lastValue = null;
			}
		}

		internal override void InvalidateLayout()
		{
			base.InvalidateLayout();
		}

		/// <summary>
		/// Clears the frame, the calculated value and the resolved picture, so the next render
		/// recalculates and resolves them again.
		/// </summary>
		internal override void ClearRenderState()
		{
			base.ClearRenderState();

			subreportFrame = null;
			ResetCalculatedValue();
			if (picture != null)
			{
				picture.ClearResolvedImage();
			}
		}

		/// <summary>
		/// The cache flag is set before evaluating, so a Value read during evaluation returns null
		/// instead of starting another calculation.
		/// </summary>
		internal void CalculateValue(bool accumulate)
		{
			ValueCached = true;
			this.value = null;

			CompiledExpression expression;
			if (Calculated && !string.IsNullOrEmpty(text))
			{
				expression = ParentReport.ScriptContext.ParseExpression(text);
				// Text that does not parse as an expression is used literally.
				if (expression == null)
				{
					this.value = text;
				}
				else
				{
					// Whatever TryEvaluate leaves in its out value is kept as the value.
					ParentReport.ScriptContext.TryEvaluate(expression.Operand, text, out this.value);
					// A flagged expression is kept so CreateRenderObject can bind it for
					// re-evaluation later.
					if (expression.IsFlagged)
					{
						deferredNode = expression.Operand;
					}
				}
			}
			else
			{
				this.value = text;
			}

			double number;
			// Running-sum example: lastValue 10 and a new value of 5 give 15, and lastValue
			// becomes 15. A null lastValue counts as 0. A non-numeric lastValue leaves the new
			// value unsummed.
			if (runningSum != RunningSumEnum.NoRunningSum && accumulate
				&& DocumentUtils.TryObjectAsDouble(this.value, CultureInfo.CurrentCulture, out number))
			{
				double sum = 0;
				if (DocumentUtils.IsNull(lastValue) || DocumentUtils.TryObjectAsDouble(lastValue, CultureInfo.CurrentCulture, out sum))
				{
					this.value = number + sum;
				}
			}

			// Compared before lastValue is overwritten, so hideDup reflects the previous value.
			hideDup = DocumentUtils.AreObjectsEqual(lastValue, this.value);

			// lastValue is only updated when it is used: either accumulating a sum or detecting
			// duplicates. With both on, it holds the sum.
			if ((runningSum != RunningSumEnum.NoRunningSum && accumulate) || HideDuplicates)
			{
				lastValue = this.value;
			}

			// The picture is resolved against the document dictionary on every calculation.
			if (picture != null)
			{
				picture.ResolveImage(ParentReport, ParentReport.Document.Dictionary);
			}

			// A subreport is regenerated on every calculation.
			if (subReport != null)
			{
				BuildSubreport();
			}
		}

		/// <summary>
		/// Creates the render object for this field.
		/// </summary>
		/// <param name="parent">tree of fragments that was rendered</param>
		/// <returns>fragment that is rendered for this field</returns>
		internal override FieldElement CreateRenderObject(SubSectionFragment parent)
		{
			// what to show in this cell
			object valueObject;
			// CreateRenderObject does not reuse an element. It works out the content kind, builds
			// a fresh element for it, and resets StyleSheets when the kind differs from the last
			// call.
			string text;
			bool disposeImageHelper;
			FieldContentKind viewMode;
			string imageName;

			// Defines the kind of view of this value printed (i.e. picture, barcode, regular text, etc.)
			DefineViewData(out viewMode, out valueObject, out text, out disposeImageHelper, out imageName);
			if (viewMode != lastContentKind)
			{
				StyleSheets.Reset();
				lastContentKind = viewMode;
			}

			FieldElement retVal;
			switch (viewMode)
			{
				// sub-report
				case FieldContentKind.Subreport:
					// The frame is null before the first calculation, so it is built here without
					// accumulating.
					if (subreportFrame == null)
					{
						CalculateValue(false);
					}
					retVal = AttachSubreportFrame(parent);
					break;
				// text
				case FieldContentKind.CheckBox:
				case FieldContentKind.Text:
					retVal = CreateTextElement(parent, valueObject, text, viewMode == FieldContentKind.CheckBox);
					string pageFormat;
					// When the deferred expression can be bound to this fragment, a
					// PageNumberAction is queued on the root report so the text is recomputed
					// later.
					if (deferredNode != null
						&& ParentReport.ScriptContext.BindDeferred(
							deferredNode,
							new PageBinding(retVal.Fragment, ParentReport.CurrentSectionContext),
							ParentReport.RootReport.ExecutionState,
							out pageFormat))
					{
						ParentReport.RootReport.QueueAction(
							new PageNumberAction
							{
								bindingSource = deferredNode,
								renderFragment = (RenderValueFragment)(object)retVal.Fragment,
								pageFormat = pageFormat
							});
					}
					break;
				// picture
				case FieldContentKind.Picture:
					retVal = CreateImageElement(parent, (C1ImageHelper)valueObject, imageName, disposeImageHelper);
					break;
				// barcode
				case FieldContentKind.BarCode:
					retVal = CreateBarCodeElement(parent);
					break;
				// graph
				case FieldContentKind.Shape:
					retVal = CreateShapeElement(parent);
					break;
				// rich text
				case FieldContentKind.RichText:
					retVal = CreateRtfElement(parent, text);
					break;
				case FieldContentKind.NoView:
					retVal = CreateNoViewElement(parent);
					break;
				default:
					throw new InvalidOperationException();
			}
			// Each element takes the field's current layout bounds.
			retVal.Bounds = LayoutBounds;
			return retVal;
		}

		/// <summary>
		/// Refreshes the render object previously created for this field.
		/// </summary>
		/// <param name="element"></param>
		internal override void UpdateRenderObject(FieldElement element)
		{
			// Dispatches on the element's runtime type instead of re-deriving the content kind; an
			// element of any other type throws.
			var textElement = element as TextFieldFragment;
			if (textElement != null)
			{
				UpdateTextElement(textElement);
				return;
			}
			var imageElement = element as PictureElement;
			if (imageElement != null)
			{
				UpdateImageElement(imageElement);
				return;
			}
			var barCodeElement = element as BarCodeSection;
			if (barCodeElement != null)
			{
				UpdateBarCodeElement(barCodeElement);
				return;
			}
			var frameElement = element as FrameElement;
			if (frameElement != null)
			{
				UpdateSubreportFrame(frameElement);
				return;
			}
			var shapeElement = element as ShapeElement;
			if (shapeElement != null)
			{
				UpdateShapeElement(shapeElement);
				return;
			}
			var rtfElement = element as RtfElement;
			if (rtfElement != null)
			{
				UpdateRtfElement(rtfElement);
				return;
			}
			var valueElement = element as ValueSection;
			if (valueElement != null)
			{
				UpdateNoViewElement(valueElement);
				return;
			}
			throw new InvalidOperationException();
		}

		/// <summary>
		/// Returns the size of the control element.
		/// </summary>
		/// <param name="width"></param>
		/// <returns></returns>
		internal override double MeasureHeight(double width)
		{
			// The width is fixed and only the height is measured.
			double requiredWidth;
			double requiredHeight;
			MeasureContent(width, null, out requiredWidth, out requiredHeight);
			return requiredHeight;
		}

		/// <summary>
		/// The height is fixed and only the width is measured.
		/// </summary>
		internal override double MeasureWidth(double height)
		{
			double requiredWidth;
			double requiredHeight;
			MeasureContent(null, height, out requiredWidth, out requiredHeight);
			return requiredWidth;
		}

		internal override void MeasureContent(out double requiredWidth, out double requiredHeight)
		{
			// Both dimensions are measured.
			MeasureContent(null, null, out requiredWidth, out requiredHeight);
		}

		#region COPY AND PASTE

		/// <summary>
		/// Assigns one object to another.
		/// </summary>
		/// <param name="source">Copy source (any ReportObject).</param>
		/// <param name="assignName">Assign named properties of the source object.</param>
		public override void AssignFrom(ReportObject source, bool assignName)
		{
			// Design properties are copied after the base copy. The shape is cloned, while the
			// subreport is shared by reference. Font settings are copied into the existing holder.
			// The value cache is cleared so the copy recalculates. No PropertyChanged is raised
			// here.
			base.AssignFrom(source, assignName);
			var sourceField = source as Field;
			if (sourceField != null)
			{
				this.text = sourceField.text;
				this.format = sourceField.format;
				this.checkBox = sourceField.checkBox;
				this.barcode = sourceField.barcode;
				this.align = sourceField.align;
				this.foreColor = sourceField.foreColor;
				PictureHolder.CopyInto(ref this.picture, sourceField.picture);
				this.pictureAlign = sourceField.pictureAlign;
				this.pictureScale = sourceField.pictureScale;
				this.runningSum = sourceField.runningSum;
				this.lineSpacing = sourceField.lineSpacing;
				this.textAngle = sourceField.textAngle;
				this.subReport = sourceField.subReport;
				this.fontHolder.UpdateFrom(sourceField.fontHolder);
				this.writingMode = sourceField.writingMode;

				if (sourceField.shape == null)
				{
					shape = null;
				}
				else
				{
					shape = sourceField.shape.Clone();
				}
				ValueCached = false;
				this.value = null;
			}
		}
		#endregion COPY AND PASTE
		#endregion Methods for FlexReport supports only

		#region Interface implementation

		#region PageRenderer

		C1FlexReport PageRenderer.ParentReport
		{
			get { return this.ParentReport; }
		}

		bool PageRenderer.ShouldRtl
		{
			get { return ActualRightToLeft; }
		}

		/// <summary>
		/// Fragments are stacked vertically. Each one starts at the area's current height, and both
		/// the area and the frame grow by its height. Example: an area of 1000 and a fragment of
		/// 400 place it at 1000 and leave the area at 1400. The child goes into both the render
		/// tree and the fragment tree.
		/// </summary>
		void PageRenderer.AddFragment(LayoutElement fragment)
		{
			FrameElement frame = subreportFrame;
			ChildListArea area = frame.ChildFrameElement;
			area.ChildItems.Add(fragment);
			fragment.Parent = area;
			frame.Cache.Process(fragment);

			fragment.Bounds = new Rect(0, area.Height, 0, fragment.Height);

			area.Height += fragment.Height;
			frame.Height = frame.Height + fragment.Height;
			((RenderObject)area.RenderArea).ChildObjects.Add(fragment.Render);
			((RenderFragment)area.Fragment2).ChildFragments.Add(fragment.Fragment);
		}

		void PageRenderer.AddBookmark(BookmarkInfo bookmark)
		{
			// Bookmarks from the subreport are recorded in the frame's cache.
			subreportFrame.Cache.AddBookmark(bookmark, null);
		}

		void PageRenderer.NewPageFragment()
		{
			// Page breaks from the subreport are recorded in the frame's cache.
			subreportFrame.Cache.NewPage();
		}

		#endregion PageRenderer

		#region INotify

		/// <summary>
		/// Any barcode option change surfaces as a field PropertyChanged; the value passed in is
		/// not used.
		/// </summary>
		void C1.BarCode.INotify.ChangeValue(object value)
		{
			OnPropertyChanged();
		}

		#endregion INotify

		#endregion Interface implementation

		#region Nested types

		/// <summary>
		/// Each property has a writer and a reader. Writers pass the default so that default values
		/// are skipped. Flag properties are read straight into the field's flags word.
		/// </summary>
		private class FieldSerializer : FieldSerializerBase<Field>
		{
			private const string TextProp = "Text";
			private const string FormatProp = "Format";
			private const string CheckBoxProp = "CheckBox";
			private const string BarCodeProp = "BarCode";
			private const string AlignProp = "Align";
			private const string ForeColorProp = "ForeColor";
			private const string RtfProp = "Rtf";
			private const string HideDuplicatesProp = "HideDuplicates";
			private const string WordWrapProp = "WordWrap";
			private const string PictureProp = "Picture";
			private const string PictureAlignProp = "PictureAlign";
			private const string PictureScaleProp = "PictureScale";
			private const string RunningSumProp = "RunningSum";
			private const string LineSpacingProp = "LineSpacing";
			private const string FontProp = "Font";
			private const string TextAngleProp = "TextAngle";
			private const string ShapeProp = "Shape";
			private const string SubreportProp = "Subreport";
			private const string CalculatedProp = "Calculated";
			private const string WritingModeProp = "WritingMode";
			private const string CustomPropertiesProp = "CustomProperties";
			private const string BarcodeOptionsProp = "BarcodeOptions";

			public FieldSerializer()
			{
				RegisterProp(TextProp,
					(writer, field) => writer.WriteIfNotNullOrEmpty(TextProp, field.text),
					(reader, field) => field.text = reader.ReadString());
				RegisterProp(CalculatedProp,
					(writer, field) => writer.WriteBool(CalculatedProp, field.Calculated, CalculatedDef),
					(reader, field) => reader.ReadFlag(ref field.flags, fFieldCalculated));
				RegisterProp(FormatProp,
					(writer, field) => writer.WriteIfNotNullOrEmpty(FormatProp, field.format),
					(reader, field) => field.format = reader.ReadString());
				RegisterProp(CheckBoxProp,
					(writer, field) => writer.WriteEnum(CheckBoxProp, field.checkBox, CheckBoxDef),
					(reader, field) => field.checkBox = reader.ReadEnum<CheckBoxEnum>());
				RegisterProp(BarCodeProp,
					(writer, field) => writer.WriteEnum(BarCodeProp, field.barcode, BarCodeDef),
					(reader, field) => field.barcode = reader.ReadEnum<BarCodeEnum>());
				RegisterProp(AlignProp,
					(writer, field) => writer.WriteEnum(AlignProp, field.align, AlignDef),
					(reader, field) => field.align = reader.ReadEnum<FieldAlignEnum>());
				RegisterProp(ForeColorProp,
					(writer, field) => writer.WriteColor(ForeColorProp, field.foreColor, ForeColorDef),
					(reader, field) => field.foreColor = reader.ReadColor());
				RegisterProp(RtfProp,
					(writer, field) => writer.WriteBool(RtfProp, field.RTF, false),
					(reader, field) => reader.ReadFlag(ref field.flags, fRTF));
				RegisterProp(HideDuplicatesProp,
					(writer, field) => writer.WriteBool(HideDuplicatesProp, field.HideDuplicates, HideDuplicatesDef),
					(reader, field) => reader.ReadFlag(ref field.flags, fHideDuplicates));
				RegisterProp(WordWrapProp,
					(writer, field) => writer.WriteBool(WordWrapProp, field.WordWrap, WordWrapDef),
					(reader, field) => reader.ReadFlag(ref field.flags, fWordWrap));
				RegisterProp(PictureAlignProp,
					(writer, field) => writer.WriteEnum(PictureAlignProp, field.pictureAlign, PictureAlignDef),
					(reader, field) => field.pictureAlign = reader.ReadEnum<PictureAlignEnum>());
				RegisterProp(PictureScaleProp,
					(writer, field) => writer.WriteEnum(PictureScaleProp, field.pictureScale, PictureScaleDef),
					(reader, field) => field.pictureScale = reader.ReadEnum<PictureScaleEnum>());
				RegisterProp(RunningSumProp,
					(writer, field) => writer.WriteEnum(RunningSumProp, field.runningSum, RunningSumDef),
					(reader, field) => field.runningSum = reader.ReadEnum<RunningSumEnum>());
				RegisterProp(LineSpacingProp,
					(writer, field) => writer.WriteDouble(LineSpacingProp, field.lineSpacing, DefaultLineSpacing),
					(reader, field) => field.lineSpacing = reader.ReadDouble());
				RegisterProp(FontProp,
					(writer, field) =>
					{
						if (field.ShouldSerializeFont())
						{
							FontSerializer2.WriteFont(writer, FontProp, field.fontHolder);
						}
					},
					(reader, field) => FontSerializer2.ReadFont(reader, field.fontHolder));
				RegisterProp(TextAngleProp,
					(writer, field) => writer.WriteFloat(TextAngleProp, field.textAngle, TextAngleDef),
					(reader, field) => field.textAngle = reader.ReadFloat());
				RegisterProp(ShapeProp,
					(writer, field) =>
					{
						if (field.ShouldSerializeShape())
						{
							writer.WriteObject(ShapeProp, field.shape, false, true);
						}
					},
					(reader, field) => field.SetShape(reader.ReadObject(null, null) as ShapeBase));
				RegisterProp(SubreportProp,
					(writer, field) => FontSerializer2.WriteReport(writer, SubreportProp, field.subReport),
					(reader, field) => field.subReport = FontSerializer2.ReadReport(reader));
				RegisterProp(PictureProp,
					(writer, field) =>
					{
						if (field.picture != null)
						{
							writer.WriteObject(PictureProp, field.picture, false, false);
						}
					},
					(reader, field) =>
					{
						// A new holder replaces any existing picture before its contents are read.
						field.picture = new PictureHolder();
						reader.ReadObject(field.picture, null);
					});
				RegisterProp(WritingModeProp,
					(writer, field) => writer.WriteEnum(WritingModeProp, field.writingMode, WritingModeDef),
					(reader, field) => field.writingMode = reader.ReadEnum<WritingMode>());
				RegisterProp(CustomPropertiesProp,
					(writer, field) => field.SerializeCustomProperties(writer),
					(reader, field) => field.DeserializeCustomProperties(reader));
				RegisterProp(BarcodeOptionsProp,
					(writer, field) =>
					{
						if (field.ShouldSerializeBarcodeOptions())
						{
							writer.WriteObject(BarcodeOptionsProp, field.barcodeOptions, false, false);
						}
					},
					(reader, field) =>
					{
						// Options are created and linked through Notify even when BarCode is still
						// at its default.
						if (field.barcodeOptions == null)
						{
							field.barcodeOptions = new BarcodeOptions();
							field.barcodeOptions.Notify = field;
						}
						reader.ReadObject(field.barcodeOptions, null);
					});
			}
		}

		/// <summary>
		/// Re-evaluates a deferred expression (e.g. page numbers) once the report is built.
		/// </summary>
		private class PageNumberAction : GroupEntry
		{
			/// <summary>
			/// Filled in by CreateRenderObject: the flagged expression, the fragment to update and
			/// an optional page format.
			/// </summary>
			public ScriptNode bindingSource;
			public RenderValueFragment renderFragment;
			public string pageFormat;

			/// <summary>
			/// The expression is re-evaluated without source text. On failure the earlier text
			/// stays. Otherwise the value is formatted with the fragment's own Format and the
			/// report culture, and a page format is attached when one was given.
			/// </summary>
			public override void Complete(C1FlexReport report)
			{
				object value;
				if (!report.ScriptContext.TryEvaluate(bindingSource, null, out value))
				{
					return;
				}
				string text = DocumentUtils.FormatValueC1Report(renderFragment.RenderObject.Format, report.ActualCulture, value);
				renderFragment.RenderObject.SetValue(value, text, renderFragment.RenderObject.Format);
				if (!string.IsNullOrEmpty(pageFormat))
				{
					renderFragment.RenderObject.SpecialInfo = new PageNumberingInfo { FormatString = pageFormat };
				}
			}
		}

		/// <summary>
		/// Text style description. Equals and GetHashCode compare every field, so two fields with
		/// identical settings produce equal descriptions.
		/// </summary>
		private class TextFieldStyle : FieldBaseStyle
		{
			public AlignHorzEnum horzAlign;
			public AlignVertEnum vertAlign;
			public Color foreColor;
			public C1.WPF.Document.Util.FontStyle fontStyle;
			public float fontSize;
			public byte charSet;
			public float textAngle;
			public WritingMode writingMode;

			public override void Apply(C1.WPF.Document.Style style)
			{
				base.Apply(style);
				style.TextAlignHorz = horzAlign;
				style.TextAlignVert = vertAlign;
				style.ForeColor = foreColor;
				// A fixed font name is set here; ParagraphFieldStyle.Apply runs after this and
				// replaces it with the field's font.
				style.FontName = "WingDings";
				// Font style bits: 1 bold, 2 italic, 4 underline, 8 strikethrough. Example: 3
				// gives bold italic, 12 gives underline plus strikethrough.
				style.FontStyle = (((int)fontStyle) & 2) != 0 ? C1FontStyle.Italic : C1FontStyle.Normal;
				style.FontWeight = (((int)fontStyle) & 1) != 0 ? C1FontWeight.Bold : C1FontWeight.Normal;
				C1TextDecoration decoration = 0;
				if ((((int)fontStyle) & 8) != 0)
					decoration |= C1TextDecoration.Strikethrough;
				if ((((int)fontStyle) & 4) != 0)
					decoration |= C1TextDecoration.Underline;
				style.TextDecoration = decoration;
				style.FontSize = fontSize;
				style.WritingMode = writingMode;
				style.TextAngle = textAngle;
			}

			public override bool Equals(object obj)
			{
				var other = obj as TextFieldStyle;
				if (other == null)
				{
					return false;
				}
				return base.Equals(obj)
					&& horzAlign == other.horzAlign
					&& vertAlign == other.vertAlign
					&& C1Colors.AreColorsEqual(foreColor, other.foreColor)
					&& fontStyle == other.fontStyle
					&& fontSize == other.fontSize
					&& charSet == other.charSet
					&& textAngle == other.textAngle
					&& writingMode == other.writingMode;
			}

			public override int GetHashCode()
			{
				// Floats are truncated before xor, so sizes 10.2 and 10.7 hash alike while Equals
				// still tells them apart.
				return base.GetHashCode() ^ (int)horzAlign ^ (int)vertAlign ^ C1Colors.ToArgb(foreColor)
					^ (int)fontStyle ^ (int)fontSize ^ charSet ^ (int)textAngle ^ (int)writingMode;
			}
		}

		private class ParagraphFieldStyle : TextFieldStyle
		{
			public string fontName;
			public double lineSpacing;
			public bool wordWrap;

			/// <summary>
			/// Runs after the base, so the paragraph font name, spacing and wrapping override the
			/// base settings.
			/// </summary>
			public override void Apply(C1.WPF.Document.Style style)
			{
				base.Apply(style);
				style.FontName = fontName;
				style.LineSpacing = (float)lineSpacing;
				style.WordWrap = wordWrap;
			}

			public override bool Equals(object obj)
			{
				var other = obj as ParagraphFieldStyle;
				if (other == null)
				{
					return false;
				}
				// Font names are compared case-insensitively.
				return base.Equals(obj)
					&& string.Compare(fontName, other.fontName, true) == 0
					&& lineSpacing == other.lineSpacing
					&& wordWrap == other.wordWrap;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode() ^ fontName.GetHashCode() ^ (int)lineSpacing ^ (!wordWrap ? 1 : 0);
			}
		}

		/// <summary>
		/// Shape style built from one border line and the field background.
		/// </summary>
		private class BorderBackgroundStyle : StyleApplier
		{
			public Line borderLine;
			public C1Brush background;

			public override void Apply(C1.WPF.Document.Style style)
			{
				// Both objects are cloned before use so the style does not share the field's
				// border and background instances. A solid brush becomes a plain fill color; any
				// other brush is set as the fill brush.
				borderLine = (Line)borderLine.Clone();
				background = (C1Brush)background.Clone();
				style.ShapeLine = borderLine;
				var solidBrush = background as C1SolidBrush;
				if (solidBrush != null)
				{
					style.ShapeFillColor = solidBrush.Color;
					return;
				}
				style.ShapeFillBrush = background;
			}

			public override bool Equals(object obj)
			{
				var other = obj as BorderBackgroundStyle;
				if (other == null)
				{
					return false;
				}
				// The line and background are compared through VisualPrimitive.Compare.
				return base.Equals(obj)
					&& VisualPrimitive.Compare(borderLine, other.borderLine)
					&& VisualPrimitive.Compare(background, other.background);
			}

			public override int GetHashCode()
			{
				return base.GetHashCode() ^ borderLine.GetHashCodeInt() ^ background.GetHashCodeInt();
			}
		}

		#endregion Nested types
	}
}
