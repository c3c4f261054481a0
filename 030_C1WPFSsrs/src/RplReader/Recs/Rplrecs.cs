/*
 * Holds record classes for a tag-driven binary report reader. Most container records build a
 * RecTable once, in a static constructor: it maps a one-byte tag to a factory for the child record
 * and a default value, and the class exposes it through an overridden Table or SharedTable
 * property. Records with a fixed layout (paragraphs, rich-text structure, tablix rows, column
 * widths, row heights, member definitions and the tablix structure) override Read instead. They
 * pull fields from RplReader in a set order, check counts, end of stream and closing terminator
 * bytes, and throw RplParsingException on a mismatch. Several records keep stream offsets, either
 * their own start or arrays of int64 offsets. Tablix cell tables are layered, each level adding
 * the table below it plus its own tags.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	/// <summary>
	/// Container whose children can be any of the report item kinds registered below, including
	/// nested Rectangle records, so rectangles can nest.
	/// </summary>
	public class Rectangle : ReportItem
	{
		public static readonly RecTable ChildTable;
		static Rectangle()
		{
			// The inherited m_Table goes into Add before this class's own tags. A tag that repeats
			// a value already in m_Table therefore comes after the inherited entry.
			ChildTable = new RecTable();
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, delegate()
			{
				return new RectangleProperties();
			}, null);
			ChildTable.Add(c_Line, delegate()
			{
				return new Line();
			}, null);
			ChildTable.Add(c_Image, delegate()
			{
				return new Image();
			}, null);
			ChildTable.Add(c_Rectangle, delegate()
			{
				return new Rectangle();
			}, null);
			ChildTable.Add(c_RichTextBox, delegate()
			{
				return new RichTextBox();
			}, null);
			ChildTable.Add(c_Chart, delegate()
			{
				return new Chart();
			}, null);
			ChildTable.Add(c_Map, delegate()
			{
				return new Map();
			}, null);
			ChildTable.Add(c_GaugePanel, delegate()
			{
				return new GaugePanel();
			}, null);
			ChildTable.Add(c_SubReport, delegate()
			{
				return new SubReport();
			}, null);
			ChildTable.Add(c_Tablix, delegate()
			{
				return new Tablix();
			}, null);
			ChildTable.Add(c_Measurements, delegate()
			{
				return new Measurements();
			}, null);
		}
		
		/// <summary>
		/// Returned for every Rectangle instance. The table is static, so it is built once per type
		/// and shared by all instances.
		/// </summary>
		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// Property record for rich text boxes. Its tag numbers are not contiguous and are not listed
	/// in numeric order; each tag is paired with its own default.
	/// </summary>
	public class RichTextBoxProperties : ReportItemProperties
	{
		public const byte c_ActionInfo = 7;
		public const byte c_Value = 27;
		public const byte c_ToggleState = 28;
		public const byte c_SortState = 30;
		public const byte c_IsToggleParent = 32;
		public const byte c_ContentHeight = 36;
		public const byte c_ContentOffset = 37;
		public const byte c_ProcessedWithError = 46;
		public const byte c_TypeCode = 33;
		public const byte c_OriginalValue = 34;
		public const byte c_CanGrow = 25;
		public const byte c_CanShrink = 26;
		public const byte c_CanSort = 29;
		public const byte c_Formula = 31;
		public const byte c_IsSimple = 35;
		public const byte c_FormattedValueExpressionBased = 45;
		/// <summary>
		/// The default passed as the third argument to Add is the value attached to that tag in the
		/// table. For example, c_TypeCode is paired with TypeCode.String and the size tags with 0f.
		/// </summary>
		public static readonly RecTable ChildTable;
		static RichTextBoxProperties()
		{
			ChildTable = new RecTable();
			// Registering m_Table first means the base report-item tags are in the table ahead of
			// the rich-text-specific ones added here.
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ActionInfo, delegate()
			{
				return new ActionInfo();
			}, null);
			ChildTable.Add(c_Value, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ToggleState, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_SortState, delegate()
			{
				return new EnumRec<SortType>();
			}, SortType.None);
			ChildTable.Add(c_IsToggleParent, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_ContentHeight, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentOffset, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ProcessedWithError, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			// Values from System.TypeCode are kept as an enum record, with String as the default.
			ChildTable.Add(c_TypeCode, delegate()
			{
				return new EnumRec<TypeCode>();
			}, TypeCode.String);
			// ValueRec, not StringRec, holds the original value, which lets it hold data that is
			// not text.
			ChildTable.Add(c_OriginalValue, delegate()
			{
				return new ValueRec();
			}, null);
			ChildTable.Add(c_CanGrow, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_CanShrink, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_CanSort, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_Formula, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_IsSimple, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_FormattedValueExpressionBased, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
		}
		
		/// <summary>
		/// Returns a fresh instance of the same concrete type, so base-class code can get a
		/// RichTextBoxProperties without knowing the subclass.
		/// </summary>
		protected override ElementProperties CreateSame()
		{
			return new RichTextBoxProperties();
		}
		
		protected override RecTable SharedTable
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// Tags 0 to 3 here are the content box (top, left, width, height). The same numbers mean the
	/// same thing in ParagraphProperties and TablixCellBase, but each class keeps its own table.
	/// </summary>
	public class TextRunProperties : ElementProperties
	{
		public const byte c_UniqueName = 4;
		public const byte c_ID = 5;
		public const byte c_Style = 6;
		public const byte c_Markup = 7;
		public const byte c_Label = 8;
		public const byte c_ToolTip = 9;
		public const byte c_Value = 10;
		public const byte c_ActionInfo = 11;
		public const byte c_Formula = 12;
		public const byte c_ProcessedWithError = 13;
		public const byte c_ContentTop = 0;
		public const byte c_ContentLeft = 1;
		public const byte c_ContentWidth = 2;
		public const byte c_ContentHeight = 3;
		public static readonly RecTable ChildTable;
		/// <summary>
		/// This table has no m_Table entry, so a text run accepts only the tags registered here.
		/// </summary>
		static TextRunProperties()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_UniqueName, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ID, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_Style, delegate()
			{
				return new ElementStyle();
			}, null);
			ChildTable.Add(c_Markup, delegate()
			{
				return new EnumRec<MarkupType>();
			}, MarkupType.None);
			ChildTable.Add(c_Label, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ToolTip, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_Value, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ActionInfo, delegate()
			{
				return new ActionInfo();
			}, null);
			ChildTable.Add(c_Formula, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ProcessedWithError, delegate()
			{
				return new EnumRec<ByteBool>();
			}, ByteBool.False);
			ChildTable.Add(c_ContentTop, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentLeft, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentWidth, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentHeight, delegate()
			{
				return new FloatRec();
			}, 0f);
		}
		
		protected override ElementProperties CreateSame()
		{
			return new TextRunProperties();
		}
		
		protected override RecTable SharedTable
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// A container with a single registered child, the element properties under tag 15.
	/// </summary>
	public class TextRun : RplContainerRec
	{
		public const byte c_ElementProperties = 15;
		public static readonly RecTable ChildTable;
		static TextRun()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_ElementProperties, delegate()
			{
				return new TextRunProperties();
			}, null);
		}
		
		/// <summary>
		/// Stream position of this run's record type byte, filled in by Read.
		/// </summary>
		public long Offset;
		
		protected override void Read(RplReader rr)
		{
			// The type byte that picked this record has already been consumed, so one is
			// subtracted. If that byte sat at position 100, rr.Offset is 101 here and Offset
			// becomes 100. It must run before base.Read moves the reader.
			Offset = rr.Offset - 1;
			base.Read(rr);
		}
		
		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// Paragraph layout properties: list style and level, paragraph number, first-line flag,
	/// content box, and space before and after as size records.
	/// </summary>
	public class ParagraphProperties : ElementProperties
	{
		public const byte c_UniqueName = 4;
		public const byte c_ID = 5;
		public const byte c_Style = 6;
		public const byte c_ListStyle = 7;
		public const byte c_ListLevel = 8;
		public const byte c_ParagraphNumber = 14;
		public const byte c_FirstLine = 15;
		public const byte c_ContentTop = 0;
		public const byte c_ContentLeft = 1;
		public const byte c_ContentWidth = 2;
		public const byte c_ContentHeight = 3;
		public const byte c_SpaceBefore = 12;
		public const byte c_SpaceAfter = 13;
		public static readonly RecTable ChildTable;
		static ParagraphProperties()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_UniqueName, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_ID, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_Style, delegate()
			{
				return new ElementStyle();
			}, null);
			ChildTable.Add(c_ListStyle, delegate()
			{
				return new EnumRec<ListType>();
			}, ListType.None);
			ChildTable.Add(c_ListLevel, delegate()
			{
				return new Int32Rec();
			}, 0);
			ChildTable.Add(c_ParagraphNumber, delegate()
			{
				return new Int32Rec();
			}, 0);
			// The default here is the integer 0, not ByteBool.False as used elsewhere for ByteBool
			// tags.
			ChildTable.Add(c_FirstLine, delegate()
			{
				return new EnumRec<ByteBool>();
			}, 0);
			ChildTable.Add(c_ContentTop, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentLeft, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentWidth, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_ContentHeight, delegate()
			{
				return new FloatRec();
			}, 0f);
			ChildTable.Add(c_SpaceBefore, delegate()
			{
				return new RplSizeRec();
			}, null);
			ChildTable.Add(c_SpaceAfter, delegate()
			{
				return new RplSizeRec();
			}, null);
		}
		
		protected override ElementProperties CreateSame()
		{
			return new ParagraphProperties();
		}
		
		protected override RecTable SharedTable
		{
			get
			{
				return ChildTable;
			}
		}
		
		/// <summary>
		/// Both style accessors pass c_Style to the base overloads, so callers do not need to know
		/// the style tag number.
		/// </summary>
		public ElementStyle GetSharedStyle()
		{
			return GetSharedStyle(c_Style);
		}
		
		public ElementStyle GetNonSharedStyle()
		{
			return GetNonSharedStyle(c_Style);
		}
	}
	
	/// <summary>
	/// Fixed-layout record read by hand rather than through a tag table.
	/// </summary>
	public class Paragraph : RplRec
	{
		public ParagraphProperties Properties;
		/// <summary>
		/// Int64 offsets that follow the properties in the stream, one per count entry.
		/// </summary>
		public long[] Offsets;
		
		protected override void Read(RplReader rr)
		{
			// The first byte must be 15, the properties tag. Any other byte is reported through
			// KeyUnexpectedRec with 15 as the argument.
			if (rr.ReadByte() != 15)
				throw new RplParsingException(RplStrings.KeyUnexpectedRec, new object[]{15});
			Properties = new ParagraphProperties();
			Properties.ReadRec(rr);
			// A negative count is rejected. A count of 0 gives an empty Offsets array, and the
			// terminator is still required.
			var count = rr.ReadInt32();
			if (count < 0)
				throw new RplParsingException();
			var offsets = new System.Collections.Generic.List<long>();
			for (var j = 0; j < count; j++)
			{
				// The end of stream is checked before each int64 read. With a count of 3 but only
				// two offsets left, the third pass throws.
				if (rr.Eof)
					throw new RplParsingException();
				offsets.Add(rr.ReadInt64());
			}
			Offsets = offsets.ToArray();
			// The record must end with the terminator byte. Anything else there means the layout
			// did not match and parsing stops.
			if (rr.ReadByte() != c_RecType_Terminator)
				throw new RplParsingException();
		}
	}
	
	/// <summary>
	/// Reads one int64 offset, then a counted list of int64 paragraph-content offsets, then a
	/// required terminator. It uses the same checks as Paragraph but has no leading properties.
	/// </summary>
	public class RichTextBoxStructure : RplRec
	{
		public long Offset;
		public long[] OffsetsParagraphContent;
		
		protected override void Read(RplReader rr)
		{
			Offset = rr.ReadInt64();
			var count = rr.ReadInt32();
			if (count < 0)
				throw new RplParsingException();
			var offsets = new System.Collections.Generic.List<long>();
			for (var j = 0; j < count; j++)
			{
				if (rr.Eof)
					throw new RplParsingException();
				offsets.Add(rr.ReadInt64());
			}
			OffsetsParagraphContent = offsets.ToArray();
			if (rr.ReadByte() != c_RecType_Terminator)
				throw new RplParsingException();
		}
	}
	
	/// <summary>
	/// Rich-text item that adds text run, paragraph and structure tags to the inherited report item
	/// entries.
	/// </summary>
	public class RichTextBox : ReportItem
	{
		public const byte c_TextRun = 20;
		public const byte c_Paragraph = 19;
		public const byte c_RichTextBoxStructure = 18;
		public static readonly RecTable ChildTable;
		static RichTextBox()
		{
			ChildTable = new RecTable();
			ChildTable.Add(m_Table);
			ChildTable.Add(c_ElementProperties, delegate()
			{
				return new RichTextBoxProperties();
			}, null);
			ChildTable.Add(c_TextRun, delegate()
			{
				return new TextRun();
			}, null);
			ChildTable.Add(c_Paragraph, delegate()
			{
				return new Paragraph();
			}, null);
			ChildTable.Add(c_RichTextBoxStructure, delegate()
			{
				return new RichTextBoxStructure();
			}, null);
		}
		
		/// <summary>
		/// Not set anywhere in this class.
		/// </summary>
		public bool IsToggle;
		
		/// <summary>
		/// Casts the base Properties to the rich-text type. A stored properties object of any other
		/// type throws InvalidCastException, and a null stays null.
		/// </summary>
		public RichTextBoxProperties Properties
		{
			get
			{
				return (RichTextBoxProperties)base.Properties;
			}
		}
		
		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// Here s_Table resolves to TablixCellBase.s_Table, so body cells accept only the base cell
	/// tags and not RowIndex or the header tags.
	/// </summary>
	public class TablixBodyCell : TablixCellBase
	{
		protected override RecTable Table
		{
			get
			{
				return s_Table;
			}
		}
	}
	
	/// <summary>
	/// Reads a row index and then a run of body cells, each introduced by tag 13, until a
	/// terminator byte.
	/// </summary>
	public class TablixBodyRow : RplRec
	{
		public long RecOffset;
		public int RowIndex;
		public System.Collections.Generic.List<TablixBodyCell> Cells = new System.Collections.Generic.List<TablixBodyCell>();
		
		protected override void Read(RplReader rr)
		{
			// Records the position of the already-consumed type byte, the same way TextRun does.
			RecOffset = rr.Offset - 1;
			RowIndex = rr.ReadInt32();
			// If the stream ends before a terminator, the loop just stops and the cells read so
			// far are kept without an error.
			while (!rr.Eof)
			{
				var b = rr.ReadByte();
				if (b == c_RecType_Terminator)
					break;
				// Only body cells may appear inside a row. Any other byte throws.
				if (b != c_TablixBodyCell)
					throw new RplParsingException();
				var td = new TablixBodyCell();
				// RecType is set before ReadRec, so the cell knows which tag introduced it.
				td.RecType = c_TablixBodyCell;
				td.ReadRec(rr);
				Cells.Add(td);
			}
		}
		/// <summary>
		/// A static field, not a const, so it cannot be a case label. The comparison above reads
		/// its current value.
		/// </summary>
		public static byte c_TablixBodyCell = 13;
	}
	
	/// <summary>
	/// Adds no tags of its own. Its shared table is the inherited m_Table as it stands.
	/// </summary>
	public class TablixProperties : ReportItemProperties
	{
		protected override ElementProperties CreateSame()
		{
			return new TablixProperties();
		}
		
		protected override RecTable SharedTable
		{
			get
			{
				return m_Table;
			}
		}
	}
	
	public class ColumnInfo
	{
		public float Width;
		public ByteBool Fixed;
	}
	
	/// <summary>
	/// A count followed by that many pairs of float width and one-byte fixed flag. No terminator is
	/// read here; the caller carries on parsing right after the last pair.
	/// </summary>
	public class ColumnsWidths : RplRec
	{
		public ColumnInfo[] Items;
		
		protected override void Read(RplReader rr)
		{
			var count = rr.ReadInt32();
			if (count < 0)
				throw new RplParsingException();
			var items = new System.Collections.Generic.List<ColumnInfo>();
			// Each pair takes 5 bytes, but only the end of stream is checked before each pair, not
			// the remaining length.
			for (int i=0; i<count; i++)
			{
				if (rr.Eof)
					throw new RplParsingException();
				var item = new ColumnInfo();
				item.Width = rr.ReadFloat();
				item.Fixed = (ByteBool)rr.ReadByte();
				items.Add(item);
			}
			Items = items.ToArray();
		}
	}
	
	public class RowInfo
	{
		public float Height;
		public RowFlags Flags;
	}
	
	/// <summary>
	/// Same layout as ColumnsWidths, with the byte holding RowFlags instead of a fixed flag.
	/// </summary>
	public class RowHeights : RplRec
	{
		public RowInfo[] Items;
		
		protected override void Read(RplReader rr)
		{
			var count = rr.ReadInt32();
			if (count < 0)
				throw new RplParsingException();
			var items = new System.Collections.Generic.List<RowInfo>();
			for (int i=0; i<count; i++)
			{
				if (rr.Eof)
					throw new RplParsingException();
				var item = new RowInfo();
				item.Height = rr.ReadFloat();
				item.Flags = (RowFlags)rr.ReadByte();
				items.Add(item);
			}
			Items = items.ToArray();
		}
	}
	
	/// <summary>
	/// Per-member definition: path, level, cell index and state, with level and cell index
	/// defaulting to 0.
	/// </summary>
	public class TablixMemberDef : RplContainerRec
	{
		public const byte c_DefinitionPath = 0;
		public const byte c_Level = 1;
		public const byte c_MemberCellIndex = 2;
		public const byte c_MemberDefState = 3;
		public static readonly RecTable ChildTable;
		static TablixMemberDef()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_DefinitionPath, delegate()
			{
				return new StringRec();
			}, null);
			ChildTable.Add(c_Level, delegate()
			{
				return new Int32Rec();
			}, 0);
			ChildTable.Add(c_MemberCellIndex, delegate()
			{
				return new Int32Rec();
			}, 0);
			ChildTable.Add(c_MemberDefState, delegate()
			{
				return new EnumRec<TablixMemberDefState>();
			}, TablixMemberDefState.None);
		}
		
		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// A counted list of member definitions. Every item must start with tag 16 or parsing stops and
	/// the bad byte is reported.
	/// </summary>
	public class TablixRowColMembersDef : RplRec
	{
		public const byte c_TablixMemberDef = 16;
		public TablixMemberDef[] Items;
		
		protected override void Read(RplReader rr)
		{
			var count = rr.ReadInt32();
			if (count < 0)
				throw new RplParsingException();
			var items = new System.Collections.Generic.List<TablixMemberDef>();
			for (int i=0; i<count; i++)
			{
				if (rr.Eof)
					throw new RplParsingException();
				var type = rr.ReadByte();
				if (type != c_TablixMemberDef)
					throw new RplParsingException(RplStrings.KeyUnexpectedRec, new object[]{type});
				// RecType is set from the byte just read, which at this point can only be 16.
				var item = new TablixMemberDef() { RecType = type };
				item.ReadRec(rr);
				items.Add(item);
			}
			Items = items.ToArray();
		}
	}
	
	/// <summary>
	/// Base cell tags and defaults. CellItemOffset defaults to -1L and ColumnIndex to -1, while
	/// ColSpan and RowSpan default to 1, so a cell with no span tags covers one row and one column.
	/// </summary>
	public abstract class TablixCellBase : RplContainerRec
	{
		public const byte c_CellItemOffset = 4;
		public const byte c_ColSpan = 5;
		public const byte c_RowSpan = 6;
		public const byte c_ColumnIndex = 8;
		public const byte c_CellItemState = 13;
		public const byte c_ContentTop = 0;
		public const byte c_ContentLeft = 1;
		public const byte c_ContentWidth = 2;
		public const byte c_ContentHeight = 3;
		protected static readonly RecTable s_Table;
		static TablixCellBase()
		{
			s_Table = new RecTable();
			s_Table.Add(c_CellItemOffset, delegate()
			{
				return new Int64Rec();
			}, -1L);
			s_Table.Add(c_ColSpan, delegate()
			{
				return new Int32Rec();
			}, 1);
			s_Table.Add(c_RowSpan, delegate()
			{
				return new Int32Rec();
			}, 1);
			s_Table.Add(c_ColumnIndex, delegate()
			{
				return new Int32Rec();
			}, -1);
			s_Table.Add(c_CellItemState, delegate()
			{
				return new EnumRec<ItemState>();
			}, ItemState.None);
			s_Table.Add(c_ContentTop, delegate()
			{
				return new FloatRec();
			}, 0f);
			s_Table.Add(c_ContentLeft, delegate()
			{
				return new FloatRec();
			}, 0f);
			s_Table.Add(c_ContentWidth, delegate()
			{
				return new FloatRec();
			}, 0f);
			s_Table.Add(c_ContentHeight, delegate()
			{
				return new FloatRec();
			}, 0f);
		}
	}
	
	public abstract class TablixHeaderCellBase : TablixCellBase
	{
		public const byte c_RowIndex = 9;
		/// <summary>
		/// This s_Table hides the base field of the same name. The base table is therefore named
		/// explicitly when building this one.
		/// </summary>
		protected static readonly RecTable s_Table;
		static TablixHeaderCellBase()
		{
			s_Table = new RecTable();
			// Merges in every base cell tag, then adds RowIndex with a default of -1.
			s_Table.Add(TablixCellBase.s_Table);
			s_Table.Add(c_RowIndex, delegate()
			{
				return new Int32Rec();
			}, -1);
		}
	}
	
	/// <summary>
	/// Corner cells use the header table, so they take the base cell tags plus RowIndex.
	/// </summary>
	public class TablixCorner : TablixHeaderCellBase
	{
		protected override RecTable Table
		{
			get
			{
				return s_Table;
			}
		}
	}
	
	public abstract class TablixRowColumnHeader : TablixHeaderCellBase
	{
		public const byte c_DefIndex = 7;
		public const byte c_GroupLabel = 10;
		public const byte c_UniqueName = 11;
		public const byte c_State = 12;
		public const byte c_RecursiveToggleLevel = 14;
		/// <summary>
		/// Hides TablixHeaderCellBase.s_Table in turn, giving three separate tables: body cell,
		/// header cell and row or column header.
		/// </summary>
		protected static readonly RecTable s_Table;
		static TablixRowColumnHeader()
		{
			s_Table = new RecTable();
			s_Table.Add(TablixHeaderCellBase.s_Table);
			s_Table.Add(c_DefIndex, delegate()
			{
				return new Int32Rec();
			}, -1);
			s_Table.Add(c_GroupLabel, delegate()
			{
				return new StringRec();
			}, null);
			s_Table.Add(c_UniqueName, delegate()
			{
				return new StringRec();
			}, null);
			s_Table.Add(c_State, delegate()
			{
				return new EnumRec<TablixMemberState>();
			}, TablixMemberState.None);
			// A recursive toggle level of -1 is the default when the tag is absent.
			s_Table.Add(c_RecursiveToggleLevel, delegate()
			{
				return new Int32Rec();
			}, -1);
		}
		
		/// <summary>
		/// Row and column headers both inherit this, so the two subclasses below share one table
		/// and differ only in the type the factory creates.
		/// </summary>
		protected override RecTable Table
		{
			get
			{
				return s_Table;
			}
		}
	}
	
	public class TablixRowHeader : TablixRowColumnHeader
	{
	}
	
	public class TablixColumnHeader : TablixRowColumnHeader
	{
	}
	
	/// <summary>
	/// Holds just an int64 offset for the body cells of a row.
	/// </summary>
	public class TablixBodyRowCells : RplRec
	{
		public long Offset;
		
		protected override void Read(RplReader rr)
		{
			Offset = rr.ReadInt64();
		}
		
		public override string ToString()
		{
			// For an offset of 1024 this gives "Offset = [1024]".
			return string.Format("Offset = [{0}]", Offset);
		}
	}
	
	/// <summary>
	/// Row container whose children can be a corner, column header, row header or body-row-cells
	/// pointer.
	/// </summary>
	public class TablixRow : RplContainerRec
	{
		public const byte c_TablixCorner = 10;
		public const byte c_TablixColumnHeader = 11;
		public const byte c_TablixRowHeader = 12;
		public const byte c_TablixBodyRowCells = 9;
		public static readonly RecTable ChildTable;
		static TablixRow()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_TablixCorner, delegate()
			{
				return new TablixCorner();
			}, null);
			ChildTable.Add(c_TablixColumnHeader, delegate()
			{
				return new TablixColumnHeader();
			}, null);
			ChildTable.Add(c_TablixRowHeader, delegate()
			{
				return new TablixRowHeader();
			}, null);
			ChildTable.Add(c_TablixBodyRowCells, delegate()
			{
				return new TablixBodyRowCells();
			}, null);
		}
		
		protected override RecTable Table
		{
			get
			{
				return ChildTable;
			}
		}
	}
	
	/// <summary>
	/// Read by hand as a leading int64 offset followed by tagged fields in any order, until a
	/// terminator.
	/// </summary>
	public class TablixStructure : RplRec
	{
		public const byte c_ColumnHeaderRows = 0;
		public const byte c_RowHeaderColumns = 1;
		public const byte c_ColsBeforeRowHeader = 2;
		public const byte c_LayoutDirection = 3;
		public const byte c_ColumnsWidths = 4;
		public const byte c_RowHeights = 5;
		public const byte c_ContentTop = 6;
		public const byte c_ContentLeft = 7;
		public const byte c_TablixRowMembersDef = 14;
		public const byte c_TablixColMembersDef = 15;
		public const byte c_TablixRow = 8;
		public long Offset;
		/// <summary>
		/// Fields whose tag never appears keep their C# defaults (0, null or the enum's zero
		/// value).
		/// </summary>
		public int ColumnHeaderRows;
		public int RowHeaderColumns;
		public int ColsBeforeRowHeader;
		public Direction LayoutDirection;
		public ColumnsWidths ColumnsWidths;
		public RowHeights RowHeights;
		public float ContentTop;
		public float ContentLeft;
		public TablixRowColMembersDef TablixRowMembersDef;
		public TablixRowColMembersDef TablixColMembersDef;
		/// <summary>
		/// Unlike the scalar fields, which a repeated tag overwrites, every TablixRow tag adds
		/// another row here.
		/// </summary>
		public System.Collections.Generic.List<TablixRow> Rows = new System.Collections.Generic.List<TablixRow>();
		
		protected override void Read(RplReader rr)
		{
			Offset = rr.ReadInt64();
			// Running out of stream before a terminator ends the loop quietly, leaving whatever
			// fields were read.
			while (!rr.Eof)
			{
				var type = rr.ReadByte();
				switch (type)
				{
				case c_ColumnHeaderRows:
					ColumnHeaderRows = rr.ReadInt32();
					break;
				case c_RowHeaderColumns:
					RowHeaderColumns = rr.ReadInt32();
					break;
				case c_ColsBeforeRowHeader:
					ColsBeforeRowHeader = rr.ReadInt32();
					break;
				case c_LayoutDirection:
					LayoutDirection = (Direction)rr.ReadByte();
					break;
				// Width and height records are read in place. Each ReadRec leaves the reader just
				// past its data, and the next byte is then read as a tag.
				case c_ColumnsWidths:
					ColumnsWidths = new ColumnsWidths();
					ColumnsWidths.ReadRec(rr);
					break;
				case c_RowHeights:
					RowHeights = new RowHeights();
					RowHeights.ReadRec(rr);
					break;
				case c_ContentTop:
					ContentTop = rr.ReadFloat();
					break;
				case c_ContentLeft:
					ContentLeft = rr.ReadFloat();
					break;
				case c_TablixRowMembersDef:
					TablixRowMembersDef = new TablixRowColMembersDef();
					TablixRowMembersDef.ReadRec(rr);
					break;
				case c_TablixColMembersDef:
					TablixColMembersDef = new TablixRowColMembersDef();
					TablixColMembersDef.ReadRec(rr);
					break;
				case c_TablixRow:
					{
					var tr = new TablixRow();
					tr.ReadRec(rr);
					Rows.Add(tr);
					break;
					}
				// A terminator ends the structure normally.
				case c_RecType_Terminator:
					return;
				default:
					// Any tag not listed above stops parsing and is reported through
					// KeyUnexpectedRec.
					throw new RplParsingException(RplStrings.KeyUnexpectedRec, new object[]{type});
				}
			}
		}
	}
}
