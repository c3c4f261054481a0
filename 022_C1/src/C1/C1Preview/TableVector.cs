using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Xml;
using System.Xml.Serialization;

using C1.C1Preview.DataBinding;
using C1.C1Preview.Scripting;
using C1.C1Preview.NativeSerialization;
using C1.C1Preview.Serialization;
using C1PrintDocument = C1.C1Preview.C1PrintDocument;
using Utils = C1.C1Preview.Util.Utils;

namespace C1.C1Preview
{
	/// <summary>
	/// Base class that represents a generic row or column of a table. 
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class TableVector : IComparable, IStyleOwner, IDocumentLocation, IC1NativeSerializable, IScriptContext
	{
		[C1ParentReference]
		private TableVectorCollection _owner;
		[XmlAttribute("Number")]
		private int _ordinal;
		[XmlAttribute("Size")]
		private Unit _size = Unit.Auto;
		private int _flags;
		[C1ReferenceDest]
		[XmlElement("Style")]
		[C1TypeSerialization(C1.C1Preview.Serialization.C1TypeSerializationEnum.None)]
		private Style _style;
		[C1ReferenceDest]
		[XmlElement("CellStyle")]
		[C1TypeSerialization(C1.C1Preview.Serialization.C1TypeSerializationEnum.None)]
		private Style _cellStyle;

		[XmlAttribute("PageBreakBehavior")]
		[DefaultValue(PageBreakBehaviorEnum.Default)]
		private PageBreakBehaviorEnum _pageBreakBehavior;
		[XmlAttribute("SizingMode")]
		[DefaultValue(TableSizingModeEnum.Default)]
		private TableSizingModeEnum _sizingMode;
		[XmlAttribute("SplitBehavior")]
		[DefaultValue(SplitBehaviorEnum.Never)]
		private SplitBehaviorEnum _splitBehavior;

		internal const int HiddenFlag = 1;
		internal const int HiddenFlagValue = 2;
		internal const int ReservedFlag = 4;
		internal const PageBreakBehaviorEnum DefaultPageBreakBehavior = PageBreakBehaviorEnum.Default;
		internal const TableSizingModeEnum DefaultSizingMode = TableSizingModeEnum.Default;
		internal const SplitBehaviorEnum DefaultSplitBehavior = SplitBehaviorEnum.Never;
		internal const int NoFlags = 0;

		#region NativeSerializatiuon

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal const int box = 1;

		private const int OrdinalPropId = 0x1;
		private const int FlagsPropId = 0x2;
		private const int SizePropId = 0x3;
		private const int StylePropId = 0x4;
		private const int CellStylePropId = 0x5;
		private const int PageBreakBehaviorPropId = 0x6;
		private const int SizingModePropId = 0x7;
		private const int SplitBehaviorPropId = 0x8;

		internal TableVector()
		{
		}

		internal TableVector(TableVectorCollection owner, int ordinal)
		{
			_owner = owner;
			_ordinal = ordinal;
		}

		internal virtual void NS_Serialize(SerializationWriter writer)
		{
			// Each value is written only when it differs from the given default. On read, absent
			// properties keep their field initializers, for example Size stays Unit.Auto.
			writer.WriteInt32(OrdinalPropId, _ordinal, 0);
			writer.WriteInt32(FlagsPropId, _flags, 0);
			writer.WriteStruct<Unit>(SizePropId, _size, Unit.Auto);
			writer.WriteReference(StylePropId, _style);
			writer.WriteReference(CellStylePropId, _cellStyle);

			// Enums are written as Int64 with a default of 0, so a member whose enum value is 0 is
			// omitted from the stream.
			writer.WriteInt64(PageBreakBehaviorPropId, (long)_pageBreakBehavior, 0L);
			writer.WriteInt64(SizingModePropId, (long)_sizingMode, 0L);
			writer.WriteInt64(SplitBehaviorPropId, (long)_splitBehavior, 0L);
		}

		internal virtual void NS_Deserialize(SerializationReader reader)
		{
			// The owner collection is taken from the reader context before any property is read,
			// because the owner is not stored in the stream.
			_owner = (TableVectorCollection)reader.Reader.ComplexOwner;
			while (reader.Next())
				NS_DeserializeProp(reader);
		}

		internal virtual void NS_DeserializeProp(SerializationReader reader)
		{
			// Unknown property ids are skipped silently, so streams that carry extra properties
			// still load.
			switch (reader.PropId)
			{
				case OrdinalPropId:
					_ordinal = reader.ReadInt32();
					break;
				case FlagsPropId:
					_flags = reader.ReadInt32();
					break;
				case SizePropId:
					reader.ReadStruct<Unit>(ref _size);
					break;
				case StylePropId:
					_style = reader.ReadReference(_style);
					break;
				case CellStylePropId:
					_cellStyle = reader.ReadReference(_cellStyle);
					break;
				case PageBreakBehaviorPropId:
					_pageBreakBehavior = (PageBreakBehaviorEnum)reader.ReadInt64();
					break;
				case SizingModePropId:
					_sizingMode = (TableSizingModeEnum)reader.ReadInt64();
					break;
				case SplitBehaviorPropId:
					_splitBehavior = (SplitBehaviorEnum)reader.ReadInt64();
					break;
				default:
					break;
			}
		}
		#endregion
		#region shouldSerialize

		protected bool ShouldSerializeSize()
		{
			return !_size.IsAuto;
		}

		protected bool ShouldSerializeStyle()
		{
			return _style != null && _style.ShouldSerialize();
		}

		protected bool ShouldSerializeCellStyle()
		{
			return _cellStyle != null && _cellStyle.ShouldSerialize();
		}
		#endregion

		#region internal members

		[XmlAttribute("Flags")]
		[DefaultValue(0)]
		private int SerializeFlags
		{
			get
			{
				return _flags;
			}
			set
			{
				// f is always NoFlags (0), so the test reduces to "is HiddenFlag set in value".
				// Bit 1 of the stored flags drives SplitBehavior during XML load: set gives
				// SplitIfNeeded, clear gives Never.
				int f = NoFlags;
				if ((value & HiddenFlag) != (f & HiddenFlag))
				{
					if ((value & HiddenFlag) == 0)
						_splitBehavior = SplitBehaviorEnum.Never;
					else
						_splitBehavior = SplitBehaviorEnum.SplitIfNeeded;
				}
				_flags = value | NoFlags;
			}
		}

		internal bool HasFlag(int position)
		{
			return Utils.TestFlagsBit(_flags, position);
		}

		internal void SetFlag(int position, bool value)
		{
			Utils.SetFlagsBit(ref _flags, position, value);
		}

		internal void CollectStyles(C1PrintDocument.StyleCollector ctx)
		{
			if (_style != null)
				ctx.ImportForwardReference(_style);
			if (_cellStyle != null)
				ctx.ImportForwardReference(_cellStyle);
		}

		internal abstract TableCell GetCell(int index);

		// return DataBindings for current cell or row/column
		internal abstract C1DataBinding GetActiveDataBinding();

		internal abstract StretchKind GetStretchKind();
		internal abstract bool TryGetFragment(ref RenderTableFragment fragment,
			ref RectangleD rect);

		internal TableVectorCollection OwnerCollection
		{
			get { return _owner; }
			set { _owner = value; }
		}
		/// <summary>
		/// Gets or sets an index of this <see cref="TableVector"/> instance.
		/// </summary>
		internal int Position
		{
			get { return _ordinal; }
			set { _ordinal = value; }
		}

		internal bool HasOwnStyle
		{
			get { return _style != null; }
		}

		internal bool HasOwnCellStyle
		{
			get { return _cellStyle != null; }
		}
		#endregion

		/// <summary>
		/// Copies the contents of the <see cref="TableVector"/> object.
		/// </summary>
		public virtual void AssignFrom(TableVector source)
		{
			_flags = source._flags;

			_pageBreakBehavior = source._pageBreakBehavior;
			_size = source._size;
			_sizingMode = source._sizingMode;
			_splitBehavior = source._splitBehavior;

			// Source styles are copied into this vector's own lazily created style object, not
			// shared by reference. A null source style clears the local one.
			if (source._style != null)
				Style.AssignNonInheritedFrom(source.Style);
			else
			{
				_style = null;
			}
			if (source._cellStyle != null)
				CellStyle.AssignNonInheritedFrom(source.CellStyle);
			else
			{
				_cellStyle = null;
			}
		}

		/// <summary>
		/// Gets a reference to the owning <see cref="TableVectorCollection"/>.
		/// </summary>
		public TableVectorCollection Owner
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets the owning <see cref="RenderTable"/> object.
		/// </summary>
		public RenderTable Table
		{
			get { return _owner.Owner; }
		}

		/// <summary>
		/// Returns an index of this <see cref="TableVector"/> instance.
		/// </summary>
		public int Ordinal
		{
			get { return _ordinal; }
		}

		/// <summary>
		/// Returns an index of this <see cref="TableVector"/> instance.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		[Obsolete("Use Ordinal instead.", false)]
		public int Number
		{
			get { return _ordinal; }
		}

		/// <summary>
		/// Gets or sets the preferred width of a table column, or the height of a table row.
		/// </summary>
		public Unit Size
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>
		/// Gets or sets a value that defines actions that should be taken when rendering a row or column which exceeds
		/// the available space on the current page.
		/// </summary>
		public PageBreakBehaviorEnum PageBreakBehavior
		{
			get { return _pageBreakBehavior; }
			set { _pageBreakBehavior = value; }
		}

		/// <summary>
		/// Gets or sets the split inheritance
		/// </summary>
		public SplitBehaviorEnum SplitBehavior
		{
			get { return _splitBehavior; }
			set { _splitBehavior = value; }
		}

		/// <summary>
		/// Gets or sets a boolean value determining whether a row or column can be split in places which do not allow smooth breaking.
		/// </summary>
		[Obsolete("Use SplitBehavior instead")]
		public bool CanSplit
		{
			get
			{
				return (_splitBehavior == SplitBehaviorEnum.SplitIfLarge || 
							_splitBehavior == SplitBehaviorEnum.SplitIfNeeded 
							|| _splitBehavior == SplitBehaviorEnum.SplitNewPage);
			}
			set
			{ 
				_splitBehavior = value ? SplitBehaviorEnum.SplitIfNeeded : SplitBehaviorEnum.Never; 
			}
		}

		/// <summary>
		/// Gets or sets a boolean value determining whether a row or column is visible.
		/// </summary>
		public bool Visible
		{
			// Visibility is stored inverted in the HiddenFlagValue bit, so zero flags mean
			// visible. Flags are serialized only when non-zero.
			get { return !HasFlag(HiddenFlagValue); }
			set { SetFlag(HiddenFlagValue, !value); }
		}

		/// <summary>
		/// Gets the StyleOverride value for the corresponding row or column.
		/// </summary>
		public Style Style
		{
			get
			{
				// Reading Style or CellStyle always creates an inactive style on first access, so
				// HasOwnStyle becomes true after any read. Use HasOwnStyle to test without
				// creating one.
				if (_style == null)
				{
					_style = Style.CreateInactiveStyle(this);
				}
				return _style;
			}
		}

		/// <summary>
		/// Gets the StyleOverride values for cells in  the corresponding row or column.
		/// </summary>
		public Style CellStyle
		{
			get
			{
				if (_cellStyle == null)
				{
					_cellStyle = Style.CreateInactiveStyle(this);
				}
				return _cellStyle;
			}
		}

		/// <summary>
		/// Gets or sets the sizing mode for the table vector.
		/// </summary>
		public TableSizingModeEnum SizingMode
		{
			get
			{
				return _sizingMode;
			}

			set
			{
				_sizingMode = value;
			}
		}

		#region IComparable implementation

		int IComparable.CompareTo(object obj)
		{
			TableVector val = obj as TableVector;
			if (val != null)
				return _ordinal - val._ordinal;
			else
				return _ordinal - (int)obj;
		}

		#endregion

		#region IStyleOwner implementation

		object IStyleOwner.GetProp(int propId, IScriptContext ctx)
		{
			return null;
		}
		object IStyleOwner.GetAmbientPropValue(int propId, IScriptContext ctx)
		{
			// Ambient style values come from the groups that cover this ordinal rather than from
			// this vector.
			return _owner.Groups.GetTableVectorPropertyValue(_ordinal, propId, ctx);
		}
		object IStyleOwner.GetNonAmbientPropValue(int propId, IScriptContext ctx)
		{
			return null;
		}

		bool IStyleOwner.HasStyle
		{
			get { return HasOwnStyle; }
		}

		Style IStyleOwner.Style
		{
			get { return Style; }
		}

		IStyleOwner IStyleOwner.AmbientParent
		{
			get { return Table; }
		}
		Dictionary IStyleOwner.Dictionary
		{
			get { return ((IStyleOwner)Table).Dictionary; }
		}
		EmbeddedFontCollection IStyleOwner.EmbeddedFonts
		{
			get { return ((IStyleOwner)Table).EmbeddedFonts; }
		}
		#endregion

		#region IC1NativeSerializable
		void IC1NativeSerializable.Serialize(SerializationWriter writer)
		{
			NS_Serialize(writer);
		}

		void IC1NativeSerializable.Deserialize(SerializationReader reader)
		{
			NS_Deserialize(reader);
		}
		#endregion

		#region IDocumentLocation
		int IDocumentLocation.PageIndex
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rect = RectangleD.Empty;
				// -1 means the vector has not been rendered or cannot be located.
				if (!TryGetFragment(ref fragment, ref rect))
					return -1;
				return fragment.Page.Index;
			}
		}

		int IDocumentLocation.PageNo
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rect = RectangleD.Empty;
				if (!TryGetFragment(ref fragment, ref rect))
					return -1;
				return fragment.Page.PageNo;
			}
		}

		RectangleD IDocumentLocation.Location
		{
			get
			{
				RenderTableFragment fragment = null;
				RectangleD rect = RectangleD.Empty;
				if (!TryGetFragment(ref fragment, ref rect))
					return RectangleD.Empty;

				// The rectangle is fragment-relative. It is first moved by the fragment's logical
				// offset and then to the fragment's position on the page.
				rect.Offset(fragment.LocOffsetX, fragment.LocOffsetY);
				rect.Offset(fragment.BoundsOnPage.TopLeft);
				return rect;
			}
		}

		UnitTypeEnum IDocumentLocation.LocationUnit
		{
			get { return Table.Document.ResolvedUnit; }
		}

		float IDocumentLocation.LocationDpi
		{
			get { return Table.Document.CreationDpi; }
		}
		#endregion

		#region IScriptContext implementation
		C1PrintDocument IScriptContext.Document
		{
			get { return Table.Document; }
		}

		C1Page IScriptContext.Page
		{
			get { return null; }
		}

		C1DataBinding IScriptContext.GetActiveDataBinding()
		{
			return GetActiveDataBinding();
		}

		C1Hyperlink IScriptContext.Hyperlink	
		{
			get { return null; }
		}
		C1LinkTarget IScriptContext.LinkTarget
		{
			get { return null; }
		}
		#endregion

	}

	/// <summary>
	/// Represents a row of a cell in a RenderTable
	/// </summary>
	public class TableRow: TableVector, IScriptContext
	{
		[XmlAttribute("Stretch")]
		[DefaultValue(StretchRowEnum.Default)]
		private StretchRowEnum _stretch;

		internal const StretchRowEnum DefaultStretch = StretchRowEnum.Default;

		#region NativeSerialization
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal new const int box = 1001;
		/// <summary>
		/// The row and column stretch properties share id 1001. This is well clear of the base ids
		/// 1 to 8, so the overrides can intercept it before delegating to the base.
		/// </summary>
		private const int StretchPropId = 1001;
		
		internal override void NS_Serialize(SerializationWriter writer)
		{
			base.NS_Serialize(writer);
			writer.WriteInt64(StretchPropId, (long)_stretch, 0L);
		}
		internal override void NS_DeserializeProp(SerializationReader reader)
		{
			if (reader.PropId == StretchPropId)
				_stretch = (StretchRowEnum)reader.ReadInt64();
			else
				base.NS_DeserializeProp(reader);
		}
		#endregion

		internal TableRow()
		{
		}

		internal TableRow(TableVectorCollection owner, int ordinal):	
			base(owner, ordinal)
		{
		}

		internal override TableCell GetCell(int col)
		{
			return Table.Cells[Ordinal, col];
		}

		/// <summary>
		/// Copies the contents of the <see cref="TableRow"/> object.
		/// </summary>
		public override void AssignFrom(TableVector source)
		{
			base.AssignFrom(source);
			TableRow tableRow = source as TableRow;
			if (tableRow != null)
			{
				_stretch = tableRow._stretch;
			}
		}

		/// <summary>
		/// Gets a reference to the owning <see cref="TableRowCollection"/>.
		/// </summary>
		public new TableRowCollection Owner
		{
			get { return (TableRowCollection)base.Owner; }
		}

		/// <summary>
		/// Gets or set height of the table row.
		/// </summary>
		public Unit Height
		{
			get { return Size; }
			set { Size = value; }
		}

		/// <summary>
		/// Gets or sets row stretch mode.
		/// </summary>
		public StretchRowEnum Stretch
		{
			get { return _stretch; }
			set { _stretch = value; }
		}

		/// <summary>
		/// Gets table cell with specified colume index.
		/// </summary>
		public TableCell this[int col]
		{
			get { return Owner.Owner.Cells[Ordinal, col]; }
		}

		internal override C1DataBinding GetActiveDataBinding()
		{
			var db = Table.RowGroups.GetDataBinding(Ordinal);
			if (db != null)
				return db;
			return Table.GetActiveDataBinding();
		}


		internal override bool TryGetFragment(ref RenderTableFragment fragment, ref RectangleD rect)
		{
			fragment = null;
			double x = 0, height = 0;
			// The row rectangle spans the fragment's first logical width. Here x receives the
			// vertical offset, and it is used as the rectangle's top.
			if (!Table.GetRenderedRowLocation(Ordinal, 1, ref fragment, ref x, ref height))
				return false;
			rect = new RectangleD(0, x, fragment.FragmentLogicalFirstWidth, height);
			return true;
		}

		internal override StretchKind GetStretchKind()
		{
			return (StretchKind)_stretch;
		}
	}

	/// <summary>
	/// Represents a column of a cell in a RenderTable
	/// </summary>
	public class TableCol : TableVector, IScriptContext
	{
		[XmlAttribute("Stretch")]
		[DefaultValue(StretchColumnEnum.Default)]
		private StretchColumnEnum _stretch;

		internal const int ColumnFlag = 0x4;
		#region NativeSerialization
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		internal new const int box = 1001;
		private const int StretchPropId = 1001;
		internal const StretchColumnEnum DefaultStretch = StretchColumnEnum.Default;

		internal override void NS_Serialize(SerializationWriter writer)
		{
			base.NS_Serialize(writer);
			writer.WriteInt64(StretchPropId, (long)_stretch, 0L);
		}
		internal override void NS_DeserializeProp(SerializationReader reader)
		{
			if (reader.PropId == StretchPropId)
				_stretch = (StretchColumnEnum)reader.ReadInt64();
			else
				base.NS_DeserializeProp(reader);
		}
		#endregion

		internal TableCol()
		{
		}

		internal TableCol(TableVectorCollection owner, int ordinal):
			base(owner, ordinal)
		{
		}

		internal override TableCell GetCell(int row)
		{
			return Table.Cells[row, Ordinal];
		}

		/// <summary>
		/// Copies the contents of the <see cref="TableCol"/> object.
		/// </summary>
		public override void AssignFrom(TableVector source)
		{
			base.AssignFrom(source);
			TableCol tableCol = source as TableCol;
			if (tableCol != null)
			{
				_stretch = tableCol._stretch;
			}
		}


		/// <summary>
		/// Gets a reference to the owning <see cref="TableColCollection"/>.
		/// </summary>
		public new TableColCollection Owner
		{
			get { return (TableColCollection)base.Owner; }
		}

		/// <summary>
		/// Gets or set width of the table column.
		/// </summary>
		public Unit Width
		{
			get { return Size; }
			set { Size = value; }
		}

		/// <summary>
		/// Gets or sets column stretch mode.
		/// </summary>
		public StretchColumnEnum Stretch
		{
			get { return _stretch; }
			set { _stretch = value; }
		}

		/// <summary>
		/// Gets table cell with specified row index.
		/// </summary>
		public TableCell this[int row]
		{
			get { return Owner.Owner.Cells[row, Ordinal]; }
		}

		internal override C1DataBinding GetActiveDataBinding()
		{
			var db = Table.ColGroups.GetDataBinding(Ordinal);
			if (db != null)
				return db;
			return Table.GetActiveDataBinding();
		}


		internal override bool TryGetFragment(ref RenderTableFragment fragment, ref RectangleD rect)
		{
			fragment = null;
			double x = 0, width = 0;
			if (!Table.GetRenderedColLocation(Ordinal, 1, ref fragment, ref x, ref width))
				return false;
			rect = new RectangleD(x, 0, width, fragment.FragmentLogicalHeight);
			return true;
		}

		internal override StretchKind GetStretchKind()
		{
			return (StretchKind)_stretch;
		}
	}

	/// <summary>
	/// Represents a collection of <see cref="TableVector" /> objects.
	/// </summary>
	[C1ClassSerialization(true)]
	public abstract class TableVectorCollection : Util.FastList
	{
		#region NativeSerialization

		private RenderTable _owner;

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract void DeleteCells(int ordinal, int count);
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract void DeleteUserCellGroups(int ordinal, int count);
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract void InsertCells(int ordinal, int count);
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract void InsertUserCellGroups(int ordinal, int count);
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract int GetMaxCell();
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract int GetMaxUserCellGroup();

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected abstract TableVector CreateVector(int ordinal);

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal abstract TableSizingModeEnum GetDefaultSizingMode();
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal abstract SplitBehaviorEnum GetDefaultSplitBehavior();

		/// <summary>
		/// Gets the groups collection that corresponds to this collection.
		/// </summary>
		public abstract TableVectorGroupCollection Groups
		{
			get;
		}

		/// <summary>
		/// -1 means no explicit count. Count is then derived only from the cells, groups and stored
		/// vectors.
		/// </summary>
		private int _explicitCount = -1;

		internal TableVectorCollection()
		{
		}

		internal TableVectorCollection(RenderTable owner)
		{
			_owner = owner;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected TableCellCollection Cells
		{
			get
			{
				return _owner.Cells;
			}
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected UserCellGroupCollection UserGroups
		{
			get
			{
				return _owner.UserCellGroups;
			}
		}

		// if necessary create and insert TableVector, return TableVector 
		internal TableVector GetOrCreateVector(int ordinal)
		{
			// The inner list is kept sorted by ordinal. FindObjectIndex returns the insertion
			// index when there is no match, and inserting there keeps the order.
			int pos;
			if (FindObjectIndex(ordinal, out pos))
				return (TableVector)InnerList[pos];

			TableVector vector = CreateVector(ordinal);
			// A new vector takes the table-level split default at creation rather than the field
			// default of Never.
			vector.SplitBehavior = GetDefaultSplitBehavior();
			InnerList.Insert(pos, vector);
			return vector;
		}

		internal int GetNextOrdinal()
		{
			// An empty list returns -1, so it contributes nothing to the Count maximum.
			if (InnerList.Count == 0)
				return -1;
			return ((TableVector)InnerList[InnerList.Count - 1]).Ordinal + 1;
		}

		internal bool IsAutoSized(int ordinal)
		{
			// A vector that is not stored follows the collection default. A stored vector with a
			// fixed size is never auto-sized, whatever its SizingMode is.
			TableVector vector = FindVector(ordinal);
			if (vector == null)
			{
				return GetDefaultSizingMode() == TableSizingModeEnum.Auto;
			}
			if (!vector.Size.IsAuto)
			{
				return false;
			}
			TableSizingModeEnum sizingMode = vector.SizingMode;
			if (sizingMode == TableSizingModeEnum.Default)
			{
				sizingMode = GetDefaultSizingMode();
			}
			return sizingMode == TableSizingModeEnum.Auto;
		}

		internal int ExplicitCount
		{
			get { return _explicitCount; }
			set { _explicitCount = value; }
		}
		#endregion

		#region API
		#region TableVector get

		/// <summary>
		/// Finds vector with specified index.
		/// </summary>
		/// <param name="ordinal">Index of vector to be found.</param>
		/// <returns>Vector if presented or null reference in other case.</returns>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public TableVector FindVector(int ordinal)
		{
			int pos;
			if (FindObjectIndex(ordinal, out pos))
				return (TableVector)InnerList[pos];
			return null;
		}
		#endregion

		#region Access

		/// <summary>
		/// Gets the size of the vector at the specified position.
		/// </summary>
		public LengthBase GetVectorSize(int index)
		{
			TableVector vector = FindVector(index);
			return vector == null ? LengthBase.Auto : vector.Size.AsUnit;
		}

		/// <summary>
		/// Gets the split attribute of the vector at the specified position.
		/// </summary>
		public bool GetVectorCanSplit(int index)
		{
			// A vector counts as splittable for SplitIfLarge, SplitIfNeeded or SplitNewPage. A
			// missing vector uses the table default.
			TableVector vector = FindVector(index);
			SplitBehaviorEnum split = vector == null ? 
				GetDefaultSplitBehavior() : vector.SplitBehavior;
			return (split == SplitBehaviorEnum.SplitIfLarge || 
				split == SplitBehaviorEnum.SplitIfNeeded || 
				split == SplitBehaviorEnum.SplitNewPage);
		}

		/// <summary>
		/// Gets the visibility attribute of the vector at the specified position.
		/// </summary>
		public bool GetVectorVisible(int index)
		{
			TableVector vector = FindVector(index);
			return vector == null ? true : vector.Visible;
		}

		/// <summary>
		/// Gets the page break behavior attribute of the vector at the specified position.
		/// </summary>

		public PageBreakBehaviorEnum GetVectorPageBreakBehavior(int index)
		{
			TableVector vector = FindVector(index);
			return vector == null ?
				PageBreakBehaviorEnum.Default : vector.PageBreakBehavior;
		}

		/// <summary>
		/// Gets the sizing mode.
		/// </summary>
		public TableSizingModeEnum GetVectorSizingMode(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
			{
				return GetDefaultSizingMode();
			}
			// Default on the vector defers to the collection default. Row collections fall back to
			// Auto, and column collections fall back to Fixed.
			if (vector.SizingMode != TableSizingModeEnum.Default)
			{
				return vector.SizingMode;
			}
			return GetDefaultSizingMode();
		}
		#endregion

		#region AssignFrom
		/// <summary>
		/// Copies the contents of the <see cref="TableVectorCollection" /> object.
		/// </summary>
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public virtual void AssignFrom(TableVectorCollection source)
		{
			// The collection is rebuilt from scratch. Each source vector is recreated through this
			// collection's CreateVector, so the copies belong to this collection, and the source
			// order is kept.
			Clear();
			_explicitCount = source._explicitCount;
			foreach (TableVector vector in source)
			{
				TableVector newVector = CreateVector(vector.Ordinal);
				newVector.AssignFrom(vector);
				InnerList.Add(newVector);
			}
		}
		#endregion
		#region Insert/Delete
		/// <summary>
		/// Inserts <paramref name="count"/> rows or columns at the specified position.
		/// </summary>
		/// <param name="position">Position at which to insert new rows or columns.</param>
		/// <param name="count">The number of rows/columns to be inserted</param>
		public void Insert(int position, int count)
		{
			// Insert accepts a position from zero up to the current Count, so a position equal to
			// Count appends. A position past Count is rejected with ArgumentException.
			int visible = Count;
			if (position < 0 || position > visible)
				throw new ArgumentException();

			// adjust
			int pos;
			// FindObjectIndex yields the list index of the first stored vector whose ordinal is at
			// or after the position, whether or not that ordinal exists. Every vector from there
			// on is shifted by count.
			FindObjectIndex(position, out pos);
			if (_explicitCount != -1)
				_explicitCount += count;
			for (; pos < InnerList.Count; pos++)
				((TableVector)InnerList[pos]).Position += count;

			// insert cells
			InsertCells(position, count);
			Groups.AddVectorsAndReorder(position, count);
			InsertUserCellGroups(position, count);
		}

		/// <summary>
		/// Deletes the row(s) or column(s) at the specified position.
		/// </summary>
		/// <param name="position">The index of the row or column to be deleted.</param>
		/// <param name="count">The number of rows/columns to be deleted</param>
		public void Delete(int position, int count)
		{
			int visible = Count;
			// The whole range from position to position + count must lie inside Count. For
			// example, with Count 5, Delete(3, 2) is allowed and Delete(4, 2) throws.
			if (position < 0 || position + count > visible)
				throw new ArgumentException();

			// re adjust
			if (_explicitCount != -1)
				_explicitCount -= count;
			int pos;
			FindObjectIndex(position, out pos);
			// Stored vectors whose ordinal falls inside the deleted range are removed. Later ones
			// are moved down by count, so ordinals stay sorted and free of duplicates.
			while (pos < InnerList.Count)
			{
				if (((TableVector)InnerList[pos]).Ordinal < position + count)
					InnerList.RemoveAt(pos);
				else
				{
					((TableVector)InnerList[pos]).Position -= count;
					pos++;
				}
			}

			// delete cells
			DeleteCells(position, count);
			Groups.RemoveVectorsAndReorder(position, count);
			DeleteUserCellGroups(position, count);
		}

		/// <summary>
		/// Deletes the row(s) or column(s) at the specified position.
		/// </summary>
		/// <param name="position">The index of the row or column to be deleted.</param>
		public void Delete(int position)
		{
			Delete(position, 1);
		}

		/// <summary>
		/// Inserts one row or column at the specified position.
		/// </summary>
		/// <param name="position">Position at which to insert the new row or column.</param>
		public void Insert(int position)
		{
			Insert(position, 1);
		}
		#endregion

		#region TableOwner
		/// <summary>
		/// Gets the owner table of this collection.
		/// </summary>
		public RenderTable Owner
		{
			get { return _owner; }
		}
		#endregion

		#region Rows/Cols Count
		/// <summary>
		/// Gets(sets) the number of the Rows/Columns.
		/// </summary>
		/// <value>If value was explicitly specified with setter, it will be returned.
		/// Otherwise it will be returned auto calculated as follows:<seealso cref="TableVectorCollection.ExplicitCount"/>,  
		/// <seealso cref="TableVectorGroupCollection.GetBound"/>, <seealso cref="TableCellCollection.GetRightBottomBounds"/>, 
		/// <seealso cref="TableVectorCollection.GetNextOrdinal"/>.
		///  <para>Notice, explicitly set value is not automatically updated 
		/// when cells or groups are changed, but is checked for validity. If value became invalid by 
		/// shrinking of cells&#160;(groups), then actual count value will be re-calculated
		/// to be minimal and valid (it will be the same for each setter call for given cells set).</para>
		/// </value>
		public int Count
		{
			get
			{
				// Count is the largest of the user cell group bound, the group bound, the cell
				// bound, the explicit count and one past the last stored ordinal. For example,
				// cells reaching row 4, groups reaching 6 and an explicit count of 5 give 6. An
				// unset explicit count is -1, so it never raises the result.
				return Math.Max(GetMaxUserCellGroup(),
					Math.Max(Groups.GetBound(),
					Math.Max(GetMaxCell(), Math.Max(_explicitCount, GetNextOrdinal()))));
			}
			set
			{
				// Setting the current explicit value again does nothing. Setting -1 only clears
				// the explicit count and leaves vectors, cells and groups untouched.
				if (value == _explicitCount)
					return;
				if (value == -1)
				{
					_explicitCount = value;
					return;
				}

				// remove vectors
				int pos;
				// Setting a count truncates the table. Stored vectors at or beyond the new count
				// are removed, and so are cells, user groups and groups from that ordinal up to
				// int.MaxValue. The length int.MaxValue - value keeps ordinal plus length from
				// overflowing.
				FindObjectIndex(value, out pos);
				while (pos < InnerList.Count)
					InnerList.RemoveAt(pos);

				// delete cells
				DeleteCells(value, int.MaxValue - value);
				DeleteUserCellGroups(value, int.MaxValue - value);
				Groups.RemoveVectorsAndReorder(value, int.MaxValue - value);
				_explicitCount = value;
			}
		}
		#endregion rows/cols count

		#region Vector Count
		/// <summary>
		/// Returns the number of vectors in collection.
		/// </summary>
		public int VectorCount
		{
			get { return InnerList.Count; }
		}
		#endregion
		#endregion

		#region GetRenderedBands
		internal List<int> GetHiddenOrdinals()
		{
			List<int> invisibleVectors = new List<int>();
			// Only stored vectors can be hidden, because a missing vector defaults to visible.
			foreach (TableVector vector in InnerList)
				if (!vector.Visible)
					invisibleVectors.Add(vector.Ordinal);
			return invisibleVectors;
		}
		internal StretchKind GetVectorStretch(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
			{
				return StretchKind.Default;
			}
			return vector.GetStretchKind();
		}

		internal SplitBehaviorEnum GetVectorSplitBehavior(int index)
		{
			TableVector vector = FindVector(index);
			if (vector == null)
			{
				return GetDefaultSplitBehavior();
			}
			return vector.SplitBehavior;
		}
		#endregion
	}

	/// <summary>
	/// A collection of rows.
	/// </summary>
	public class TableRowCollection : TableVectorCollection
	{
		internal TableRowCollection()
		{
		}

		internal TableRowCollection(RenderTable owner)
			: base(owner)
		{
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void DeleteCells(int ordinal, int count)
		{
			// Rows are deleted along the second axis pair. The column arguments 0,0 leave columns
			// untouched.
			Cells.Delete(0, 0, ordinal, count);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void DeleteUserCellGroups(int ordinal, int count)
		{
			UserGroups.Delete(0, 0, ordinal, count);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override int GetMaxCell()
		{
			return Cells.GetRightBottomBounds().Height;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override int GetMaxUserCellGroup()
		{
			return UserGroups.GetRightBottomBounds().Height;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override TableVector CreateVector(int ordinal)
		{
			return new TableRow(this, ordinal);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void InsertCells(int ordinal, int count)
		{
			Cells.Insert(0, 0, ordinal, count);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void InsertUserCellGroups(int ordinal, int count)
		{
			UserGroups.Insert(0, 0, ordinal, count);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal override TableSizingModeEnum GetDefaultSizingMode()
		{
			if (Owner.RowSizingMode != TableSizingModeEnum.Default)
			{
				return Owner.RowSizingMode;
			}
			return TableSizingModeEnum.Auto;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal override SplitBehaviorEnum GetDefaultSplitBehavior()
		{
			return Owner.RowsSplitBehavior;
		}

		#region API
		#region TableRow Find
		/// <summary>
		/// <para>Returns the row by specified index</para>
		/// <para>Returns the existing row or null if the row with specified index does not exist</para>
		/// </summary>
		/// <param name="index">Index of the row.</param>
		public TableRow FindRow(int index)
		{
			return (TableRow)FindVector(index);
		}
		#endregion TableRow Find

		#region Access

		/// <summary>
		/// Gets groups collection that corresponds to the collection of rows.
		/// </summary>
		public override TableVectorGroupCollection Groups
		{
			get { return Owner.RowGroups; }
		}
		#endregion
		#endregion API

		#region overrides
		/// <summary>
		/// Gets the specified table row.
		/// </summary>
		/// <remarks> Getter returns the existing row or creates a row if row with specified index
		/// does not exist.</remarks>
		/// <param name="index">Index of the row to access.</param>
		public TableRow this[int index]
		{
			// The indexer creates and stores a missing row, which can raise Count. Use FindRow to
			// look a row up without creating it.
			get { return (TableRow)GetOrCreateVector(index); }
		}
		#endregion overrides
	}

	/// <summary>
	/// A collection of columns.
	/// </summary>
	public class TableColCollection : TableVectorCollection
	{
		internal TableColCollection()
		{
		}

		internal TableColCollection(RenderTable owner)
			: base(owner)
		{
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void DeleteCells(int ordinal, int count)
		{
			// Columns are deleted along the first axis pair. The row arguments 0,0 leave rows
			// untouched.
			Cells.Delete(ordinal, count, 0, 0);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void DeleteUserCellGroups(int ordinal, int count)
		{
			UserGroups.Delete(ordinal, count, 0, 0);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override int GetMaxCell()
		{
			return Cells.GetRightBottomBounds().Width;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override int GetMaxUserCellGroup()
		{
			return UserGroups.GetRightBottomBounds().Width;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override TableVector CreateVector(int ordinal)
		{
			return new TableCol(this, ordinal);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void InsertCells(int ordinal, int count)
		{
			Cells.Insert(ordinal, count, 0, 0);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected override void InsertUserCellGroups(int ordinal, int count)
		{
			UserGroups.Insert(ordinal, count, 0, 0);
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal override TableSizingModeEnum GetDefaultSizingMode()
		{
			if (Owner.ColumnSizingMode != TableSizingModeEnum.Default)
			{
				return Owner.ColumnSizingMode;
			}
			return TableSizingModeEnum.Fixed;
		}

		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		protected internal override SplitBehaviorEnum GetDefaultSplitBehavior()
		{
			return Owner.ColsSplitBehavior;
		}

		#region API
		#region TableColFind
		/// <summary>
		/// Returns the column by specified index
		/// </summary>
		/// <param name="index">Index of the column to retrieve</param>
		public TableCol FindCol(int index)
		{
			return (TableCol)FindVector(index);
		}
		#endregion TableColFind

		#region Access

		/// <summary>
		/// Gets the groups collection that corresponds to the collection of columns.
		/// </summary>
		public override TableVectorGroupCollection Groups
		{
			get { return Owner.ColGroups; }
		}
		#endregion
		#endregion API

		#region overrides
		/// <summary>
		/// Gets the specified table column.
		/// </summary>
		/// <remarks> Getter returns the existing column or creates a column if column with specified index
		/// does not exist.</remarks>
		/// <param name="index">Index of the column to access.</param>
		public new TableCol this[int index]
		{
			// The indexer creates and stores a missing column, which can raise Count. Use FindCol
			// to look a column up without creating it.
			get { return (TableCol)GetOrCreateVector(index); }
		}
		#endregion overrides
	}
}
