/*
 * Decodes the style, page-layout and section-element records of an RPL stream into record objects.
 * Container records override Table to return a static RecTable that maps a one-byte record code to
 * a record factory and a value listed beside it, and derived tables start from a base table before
 * adding their own codes. Image data and element properties come in three shapes chosen by a
 * leading byte: an inline shared block that the reader registers by its stream offset, a
 * use-shared record holding an 8-byte offset that is resolved through the reader, and a non-shared
 * block. GetChild and GetValue on element properties look in the non-shared records first, then
 * the shared ones, then use the caller's default.
 */
using System.IO;
using System.Windows;

namespace C1.WPF.Ssrs.RplReader.Recs
{
    /// <summary>
    /// Image data read in the non-shared form: the records of the inline shared form plus image
    /// consolidation offsets.
    /// </summary>
    public class NonSharedImageDataProperties : InlineSharedImageDataProperties
    {
        #region ** fields
        /// <summary>
        /// Hides the base class's ChildTable; the Table override below returns this one, so reads
        /// of this type use the extended set of codes.
        /// </summary>
        protected static readonly RecTable ChildTable;

        /// <summary>
        /// Two codes lead to the same ImageConsolidationOffsetsRec record; both are registered so
        /// either one is accepted in the stream.
        /// </summary>
        public const byte c_ImageConsolidationOffsets_10_3_1 = 37;
        public const byte c_ImageConsolidationOffsets_10_6 = 49;

        #endregion
        static NonSharedImageDataProperties()
        {
            ChildTable = new RecTable();
            // Brings in the base table's entries first, so every code the inline form accepts is
            // also accepted here.
            ChildTable.Add(InlineSharedImageDataProperties.ChildTable);
            ChildTable.Add(c_ImageConsolidationOffsets_10_3_1, ImageConsolidationOffsetsRec.Create<ImageConsolidationOffsetsRec>, Rect.Empty);
            ChildTable.Add(c_ImageConsolidationOffsets_10_6, ImageConsolidationOffsetsRec.Create<ImageConsolidationOffsetsRec>, Rect.Empty);
        }

        protected override RecTable Table
        {
            get { return ChildTable; }
        }

        /// <summary>
        /// Adds no work of its own; reading goes entirely through the base class, driven by this
        /// type's Table.
        /// </summary>
        protected override void Read(RplReader rr)
        {
            base.Read(rr);
        }
    }

    /// <summary>
    /// Record whose whole body is an offset that ImageDataProperties hands to the reader to look up
    /// shared image data.
    /// </summary>
    public class UseSharedImageDataProperties : RplRec
    {
        public long Offset;

        protected override void Read(RplReader rr)
        {
            // Read as a 64-bit integer, matching the long keys under which ImageDataProperties
            // registers inline shared blocks.
            Offset = rr.ReadInt64();
        }
    }

    /// <summary>
    /// style imageDataProperties
    /// </summary>
    public class ImageDataProperties : RplRec
    {
        #region ** fields

        public const byte c_UseSharedImageDataProperties = 0x02;
        public const byte c_InlineSharedImageDataProperties = 0;
        public const byte c_NonSharedImageDataProperties = 0x01;

        /// <summary>
        /// The leading byte that picks which one of the reference fields below gets filled; the
        /// others stay null.
        /// </summary>
        public byte ImagePropertiesType;

        /// <summary>
        /// Key for this record in rr.SharedImages when it holds an inline shared block.
        /// </summary>
        public long Offset;

        /// <summary>
        /// Filled only in the use-shared form, with the record the reader returns for the
        /// referenced offset.
        /// </summary>
        public ImageDataProperties SharedImageDataProperties;
        public UseSharedImageDataProperties UseSharedImageDataProperties;
        public InlineSharedImageDataProperties InlineSharedImageDataProperties;
        public NonSharedImageDataProperties NonSharedImageDataProperties;

        #endregion
        #region ** public methods
        #endregion
        #region ** protected methods

        protected override void Read(RplReader rr)
        {
            // Taken as rr.Offset minus one at entry, e.g. 501 gives 500; the inline branch below
            // uses this value as its key in rr.SharedImages.
            Offset = rr.Offset - 1;
            ImagePropertiesType = rr.ReadByte();
            switch (ImagePropertiesType)
            {
                // Use-shared form: read the 8-byte offset, then resolve it to an
                // ImageDataProperties through the reader.
                case c_UseSharedImageDataProperties:
                    UseSharedImageDataProperties = new UseSharedImageDataProperties();
                    UseSharedImageDataProperties.ReadRec(rr);
                    SharedImageDataProperties = rr.GetImageData(UseSharedImageDataProperties.Offset);
                    break;
                // Inline shared form: read the block in place, then register this whole record,
                // not just the inner block, under Offset.
                case c_InlineSharedImageDataProperties:
                    InlineSharedImageDataProperties = new InlineSharedImageDataProperties();
                    InlineSharedImageDataProperties.ReadRec(rr);
                    rr.SharedImages.Add(Offset, this);
                    break;
                // Non-shared form: read in place with the extended table and register nothing.
                case c_NonSharedImageDataProperties:
                    NonSharedImageDataProperties = new NonSharedImageDataProperties();
                    NonSharedImageDataProperties.ReadRec(rr);
                    break;
                // Any other type byte ends parsing with an exception instead of skipping the
                // record.
                default:
                    throw new RplParsingException();
            }
        }
        #endregion
    }

    /// <summary>
    /// style backgroundImage
    /// </summary>
    public class BackgroundImage : RplRec
    {
        #region ** fields

        /// <summary>
        /// Marker byte that must open a background image record; it has the same value as
        /// StyleProps.c_ImageDataProperties.
        /// </summary>
        public const byte c_ImageDataProperties = 0x2A;

        public ImageDataProperties ImageDataProperties;

        #endregion

        #region ** protected methods

        protected override void Read(RplReader rr)
        {
            // The marker is checked and then dropped; any other value in that byte throws before
            // any image data is read.
            if (rr.ReadByte() != c_ImageDataProperties)
                throw new RplParsingException();
            ImageDataProperties = new ImageDataProperties();
            ImageDataProperties.ReadRec(rr);
        }

        #endregion
    }

    /// <summary>
    /// style style
    /// </summary>
    public class StyleProps : RplContainerRec
    {
        /// <summary>
        /// Codes 0x00 through 0x26 and 0x2A name style attributes; 0x27 to 0x29 are not defined
        /// here, so the table below has no entry for them.
        /// </summary>
        public const byte c_BorderColor = 0x00;
        public const byte c_BorderColorLeft = 0x01;
        public const byte c_BorderColorRight = 0x02;
        public const byte c_BorderColorTop = 0x03;
        public const byte c_BorderColorBottom = 0x04;
        public const byte c_BorderStyle = 0x05;
        public const byte c_BorderStyleLeft = 0x06;
        public const byte c_BorderStyleRight = 0x07;
        public const byte c_BorderStyleTop = 0x08;
        public const byte c_BorderStyleBottom = 0x09;
        public const byte c_BorderWidth = 0x0a;
        public const byte c_BorderWidthLeft = 0x0b;
        public const byte c_BorderWidthRight = 0x0c;
        public const byte c_BorderWidthTop = 0x0d;
        public const byte c_BorderWidthBottom = 0x0e;
        public const byte c_PaddingLeft = 0x0f;
        public const byte c_PaddingRight = 0x10;
        public const byte c_PaddingTop = 0x11;
        public const byte c_PaddingBottom = 0x12;
        public const byte c_FontStyle = 0x13;
        public const byte c_FontFamily = 0x14;
        public const byte c_FontSize = 0x15;
        public const byte c_FontWeight = 0x16;
        public const byte c_Format = 0x17;
        public const byte c_TextDecoration = 0x18;
        public const byte c_TextAlign = 0x19;
        public const byte c_VerticalAlign = 0x1a;
        public const byte c_Color = 0x1b;			// styleColor
        public const byte c_LineHeight = 0x1c;
        public const byte c_Direction = 0x1d;
        public const byte c_WritingMode = 0x1e;
        public const byte c_UnicodeBiDi = 0x1f;
        public const byte c_Language = 0x20;
        public const byte c_BackgroundImage = 0x21;
        public const byte c_BackgroundColor = 0x22;         // styleColor
        public const byte c_BackgroundRepeat = 0x23;
        public const byte c_NumeralLanguage = 0x24;
        public const byte c_NumeralVariant = 0x25;
        public const byte c_Calendar = 0x26;
        public const byte c_ImageDataProperties = 0x2A;

        /// <summary>
        /// One table for every StyleProps instance, built once in the static constructor.
        /// </summary>
        static readonly RecTable s_Table;

        static StyleProps()
        {
            s_Table = new RecTable();
            // Each entry pairs a code with the record type that reads it and a value listed beside
            // it, such as black for border colors, None for border styles and RplSize.Empty for
            // widths and padding.
            s_Table.Add(c_BorderColor, ColorRec.Create<ColorRec>, C1Colors.Black);
            s_Table.Add(c_BorderColorLeft, ColorRec.Create<ColorRec>, C1Colors.Black);
            s_Table.Add(c_BorderColorRight, ColorRec.Create<ColorRec>, C1Colors.Black);
            s_Table.Add(c_BorderColorTop, ColorRec.Create<ColorRec>, C1Colors.Black);
            s_Table.Add(c_BorderColorBottom, ColorRec.Create<ColorRec>, C1Colors.Black);

            s_Table.Add(c_BorderStyle, EnumRec<BorderStyle>.Create<EnumRec<BorderStyle>>, BorderStyle.None);
            s_Table.Add(c_BorderStyleLeft, EnumRec<BorderStyle>.Create<EnumRec<BorderStyle>>, BorderStyle.None);
            s_Table.Add(c_BorderStyleRight, EnumRec<BorderStyle>.Create<EnumRec<BorderStyle>>, BorderStyle.None);
            s_Table.Add(c_BorderStyleTop, EnumRec<BorderStyle>.Create<EnumRec<BorderStyle>>, BorderStyle.None);
            s_Table.Add(c_BorderStyleBottom, EnumRec<BorderStyle>.Create<EnumRec<BorderStyle>>, BorderStyle.None);

            s_Table.Add(c_BorderWidth, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_BorderWidthLeft, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_BorderWidthRight, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_BorderWidthTop, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_BorderWidthBottom, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);

            s_Table.Add(c_PaddingLeft, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_PaddingRight, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_PaddingTop, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_PaddingBottom, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);

            s_Table.Add(c_FontStyle, EnumRec<RplFontStyle>.Create<EnumRec<RplFontStyle>>, RplFontStyle.Normal);
            // Font family and size are listed with concrete values, Arial and
            // RplSize.Def_FontSize, rather than empty ones.
            s_Table.Add(c_FontFamily, StringRec.Create<StringRec>, "Arial");
            s_Table.Add(c_FontSize, RplSizeRec.Create<RplSizeRec>, RplSize.Def_FontSize);
            s_Table.Add(c_FontWeight, EnumRec<FontWeight>.Create<EnumRec<FontWeight>>, FontWeight.Normal);
            s_Table.Add(c_Format, StringRec.Create<StringRec>, "");
            s_Table.Add(c_TextDecoration, EnumRec<TextDecoration>.Create<EnumRec<TextDecoration>>, TextDecoration.None);
            s_Table.Add(c_TextAlign, EnumRec<TextAlign>.Create<EnumRec<TextAlign>>, TextAlign.General);
            s_Table.Add(c_VerticalAlign, EnumRec<VerticalAlign>.Create<EnumRec<VerticalAlign>>, VerticalAlign.Top);
            s_Table.Add(c_Color, ColorRec.Create<ColorRec>, C1Colors.Black);
            s_Table.Add(c_LineHeight, RplSizeRec.Create<RplSizeRec>, RplSize.Empty);
            s_Table.Add(c_Direction, EnumRec<Direction>.Create<EnumRec<Direction>>, Direction.LTR);
            s_Table.Add(c_WritingMode, EnumRec<WritingMode>.Create<EnumRec<WritingMode>>, WritingMode.Horizontal);
            s_Table.Add(c_UnicodeBiDi, EnumRec<UnicodeBiDi>.Create<EnumRec<UnicodeBiDi>>, UnicodeBiDi.Normal);
            s_Table.Add(c_Language, StringRec.Create<StringRec>, "");
            // Both image entries have null beside them; a background image is read through
            // BackgroundImage, which checks the 0x2A marker before the image data.
            s_Table.Add(c_BackgroundImage, BackgroundImage.Create<BackgroundImage>, null);
            // Background color is listed with transparent, while the foreground and border colors
            // are listed with black.
            s_Table.Add(c_BackgroundColor, ColorRec.Create<ColorRec>, C1Colors.Transparent);
            s_Table.Add(c_BackgroundRepeat, EnumRec<BackgroundRepeatType>.Create<EnumRec<BackgroundRepeatType>>, BackgroundRepeatType.Repeat);
            s_Table.Add(c_NumeralLanguage, StringRec.Create<StringRec>, "");
            s_Table.Add(c_NumeralVariant, EnumRec<NumeralVariantType>.Create<EnumRec<NumeralVariantType>>, NumeralVariantType.Default);
            s_Table.Add(c_Calendar, EnumRec<CalendarType>.Create<EnumRec<CalendarType>>, CalendarType.Gregorian);
            s_Table.Add(c_ImageDataProperties, ImageDataProperties.Create<ImageDataProperties>, null);
        }

        protected override RecTable Table
        {
            get { return s_Table; }
        }
    }

    /// <summary>
    /// Style container whose children are StyleProps records, held under either a shared or a
    /// non-shared code.
    /// </summary>
    public class Style : RplContainerRec
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        public const byte c_SharedStyleProperties = 0x00;
        public const byte c_NonSharedStyleProperties = 0x01;
        #endregion
        #region ** ctor
        static Style()
        {
            ChildTable = new RecTable();
            // Both codes produce the same StyleProps type; only the code tells shared and
            // non-shared apart.
            ChildTable.Add(c_SharedStyleProperties, StyleProps.Create<StyleProps>, null);
            ChildTable.Add(c_NonSharedStyleProperties, StyleProps.Create<StyleProps>, null);
        }
        #endregion
        #region ** public methods

        /// <summary>
        /// Returns the shared properties when present, else the non-shared ones, else null; when
        /// both exist, the non-shared set is not returned.
        /// </summary>
        public StyleProps GetProps()
        {
            StyleProps props = Children.FindByRecType(c_SharedStyleProperties) as StyleProps;
            if (props != null)
                return props;
            props = Children.FindByRecType(c_NonSharedStyleProperties) as StyleProps;
            return props;
        }
        #endregion
        #region ** Protected method

        protected override RecTable Table
        {
            get { return ChildTable; }
        }
        #endregion
    }

    /// <summary>
    /// element style
    /// </summary>
    public class ElementStyle : RplRec
    {
        #region ** fields

        /// <summary>
        /// Same code values that Style uses; here they only gate the read and are not stored.
        /// </summary>
        public const byte c_SharedStyleProperties = 0x00;
        public const byte c_NonSharedStyleProperties = 0x01;

        public StyleProps Props;

        #endregion

        #region ** protected methods

        protected override void Read(RplReader rr)
        {
            // The leading byte must be 0x00 or 0x01 and is then dropped, so a shared and a
            // non-shared style are read the same way into Props.
            byte toc = rr.ReadByte();
            // Any other byte throws an unknown-record error that names both accepted codes.
            if (toc != c_SharedStyleProperties && toc != c_NonSharedStyleProperties)
                throw RplReader.UnknownRecType(RecType, c_SharedStyleProperties, c_NonSharedStyleProperties);

            Props = new StyleProps();
            Props.ReadRec(rr);
        }

        #endregion
    }

    /// <summary>
    /// report pageLayout
    /// </summary>
    public class PageLayout : RplContainerRec
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        /// <summary>
        /// Page size and margins are read as floats with zero listed beside them; the margin codes
        /// run top 0x12, left 0x13, bottom 0x14, right 0x15.
        /// </summary>
        public const byte c_PageHeight = 0x10;
        public const byte c_PageWidth = 0x11;
        public const byte c_MarginTop = 0x12;
        public const byte c_MarginLeft = 0x13;
        public const byte c_MarginRight = 0x15;
        public const byte c_MarginBottom = 0x14;
        /// <summary>
        /// Style sits at 0x06, outside the 0x10 to 0x15 size range, and reads as a nested Style
        /// container.
        /// </summary>
        public const byte c_Style = 0x06;
        public const byte c_PageName = 0x30;

        #endregion
        #region ** ctor

        static PageLayout()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_PageHeight, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_PageWidth, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_MarginTop, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_MarginLeft, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_MarginRight, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_MarginBottom, FloatRec.Create<FloatRec>, 0);
            ChildTable.Add(c_Style, Style.Create<Style>, null);
            ChildTable.Add(c_PageName, StringRec.Create<StringRec>, "");
        }
        #endregion
        #region ** public methods
        #endregion

        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// report sectionProperties
    /// </summary>
    public class SectionProperties : RplContainerRec
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        public const byte c_ID = 0x00;
        /// <summary>
        /// Written with three digits, but each fits in a byte: 0x001 is 1 and 0x002 is 2.
        /// </summary>
        public const byte c_ColumnCount = 0x001;
        public const byte c_ColumnSpacing = 0x002;
        
        #endregion
        #region ** ctor
        static SectionProperties()
        {
            ChildTable = new RecTable();
            ChildTable.Add(c_ID, StringRec.Create<StringRec>, "");
            // Column count reads as a 32-bit integer and column spacing as a float; zero is listed
            // beside both.
            ChildTable.Add(c_ColumnCount, Int32Rec.Create<Int32Rec>, 0);
            ChildTable.Add(c_ColumnSpacing, FloatRec.Create<FloatRec>, 0);
        }
        #endregion
        #region ** public methods
        #endregion
        #region ** protected methods

        protected override RecTable Table
        {
            get { return ChildTable; }
        }
        #endregion
    }

    /// <summary>
    /// report useSharedSectionElementProperties
    /// </summary>
    public class UseSharedElementProperties : RplRec
    {
        #region ** fields

        /// <summary>
        /// A 64-bit offset that ElementProperties passes to the reader to find shared properties
        /// stored under that offset.
        /// </summary>
        public long Offset;

        #endregion
        #region ** public methods
        #endregion

        #region ** protected methods

        protected override void Read(RplReader rr)
        {
            Offset = rr.ReadInt64();
        }

        #endregion
    }

    /// <summary>
    /// sectoinElementCommonProperties and sectionElementCommonProperties
    /// </summary>
    public class ValueRec:RplRec
    {
        /// <summary>
        /// Cast straight from the leading byte; a value with no case in Read throws.
        /// </summary>
        public TypeCode TypeCode;
        public object Value;

        /// <summary>
        /// A type code byte, then the value in that type's binary form; a date is its ticks.
        /// </summary>
        protected override void Read(RplReader rr)
        {
            // For example, an Int32 code is followed by four little-endian bytes read through
            // BinaryReader, and the result is boxed into Value.
            TypeCode = (TypeCode)rr.ReadByte();
            BinaryReader br = rr.BinaryReader;
            switch (TypeCode)
            {
                case TypeCode.Boolean: Value = br.ReadBoolean(); break;
                case TypeCode.Char: Value = br.ReadChar(); break;
                case TypeCode.SByte: Value = br.ReadSByte(); break;
                case TypeCode.Byte: Value = br.ReadByte(); break;
                case TypeCode.Int16: Value = br.ReadInt16(); break;
                case TypeCode.UInt16: Value = br.ReadUInt16(); break;
                case TypeCode.Int32: Value = br.ReadInt32(); break;
                case TypeCode.UInt32: Value = br.ReadUInt32(); break;
                case TypeCode.Int64: Value = br.ReadInt64(); break;
                case TypeCode.UInt64: Value = br.ReadUInt64(); break;
                case TypeCode.Single: Value = br.ReadSingle(); break;
                case TypeCode.Double: Value = br.ReadDouble(); break;
                case TypeCode.Decimal: Value = br.ReadDecimal(); break;
                // Dates and strings go through the reader's own helpers instead of the
                // BinaryReader, so their encoding is whatever RplReader defines.
                case TypeCode.DateTime: Value = rr.ReadDateTime(); break;
                case TypeCode.String: Value = rr.ReadString(); break;
                default: throw new RplParsingException();
            }
        }
    }

    /// <summary>
    /// report sectionElementCommonProperties & sectionElementNonSharedProperties
    /// </summary>
    public abstract class ElementProperties : RplRec
    {
        #region ** fields
        /// <summary>
        /// The three sub-record codes inside a properties block; they are private because only Read
        /// below interprets them.
        /// </summary>
        private const byte c_UseSharedElementProperties = 0x02;
        private const byte c_SharedElementProperties = 0;
        private const byte c_NonSharedElementProperties = 0x01;
        /// <summary>
        /// Offset of the referenced shared block, or -1 when the shared block was read inline in
        /// this record.
        /// </summary>
        long _offset;
        /// <summary>
        /// Records of the shared part, whether read here or taken from a referenced instance; stays
        /// null if neither form appears.
        /// </summary>
        RplRecs _shared;

        /// <summary>
        /// Records of the non-shared part; stays null if that block is absent.
        /// </summary>
        RplRecs _nonShared;

        #endregion
        #region ** protected methods

        /// <summary>
        /// Subclasses supply the table for shared records and a new instance of their own type for
        /// resolving references.
        /// </summary>
        protected abstract RecTable SharedTable { get; }
        protected abstract ElementProperties CreateSame();


        /// <summary>
        /// By default non-shared records decode with the same table as shared ones; override only
        /// when the two differ.
        /// </summary>
        protected virtual RecTable NonSharedTable
        {
            get { return SharedTable; }
        }

        /// <summary>
        /// Reads sub-records until the terminator byte, so a block may hold a shared part or a
        /// reference to one, plus a non-shared part; a repeated code replaces what the earlier one
        /// filled.
        /// </summary>
        protected override void Read(RplReader rr)
        {
            // Captured before any byte is read, so the key used below is start - 1, e.g. 200 gives
            // 199, and not the position where the shared part begins.
            var start = rr.Offset;
            while (true)
            {
                byte childToc = rr.ReadByte();
                if (childToc == c_RecType_Terminator)
                    break;

                switch (childToc)
                {
                    case c_UseSharedElementProperties:
                        UseSharedElementProperties useSharedData = new UseSharedElementProperties();
                        useSharedData.ReadRec(rr);
                        _offset = useSharedData.Offset;

                        // The reader is given the offset and a new instance of the same type; only
                        // the shared records of the returned properties are taken, not its
                        // non-shared ones.
                        ElementProperties sharedData = rr.GetSharedProperties(_offset, CreateSame());
                        _shared = sharedData._shared;

                        break;

                    case c_SharedElementProperties:
                        _offset = -1;   // we read it in from here - no reference
                        _shared = new RplRecs();
                        // Shared children are decoded with SharedTable until a terminator.
                        ReadChildren(rr, _shared, SharedTable, c_RecType_Terminator);
                        // Registered after its children are read, so the stored instance already
                        // holds its full shared list when a reference is resolved through the
                        // reader.
                        rr.SetSharedProperties(start - 1, this);
                        break;

                    case c_NonSharedElementProperties:
                        _nonShared = new RplRecs();
                        ReadChildren(rr, _nonShared, NonSharedTable, c_RecType_Terminator);
                        break;

                    default:
                        // Any other code throws, naming the three accepted codes.
                        throw RplReader.UnknownRecType(RecType,
                        c_UseSharedElementProperties, c_SharedElementProperties, c_NonSharedElementProperties);
                }
            }
        }
        #endregion
        #region ** public methods

        public RplRecs Shared
        {
            get { return _shared; }
        }

        public RplRecs NonShared
        {
            get { return _nonShared; }
        }
        #endregion

        /// <summary>
        /// Looks only in the shared list; returns null when that list is missing, the code is
        /// absent, or the record there is not an ElementStyle.
        /// </summary>
        public ElementStyle GetSharedStyle(byte styleRecType)
        {
            if (Shared == null)
                return null;

            return Shared.FindByRecType(styleRecType) as ElementStyle;
        }

        /// <summary>
        /// Counterpart of GetSharedStyle that looks only in the non-shared list, with the same null
        /// cases.
        /// </summary>
        public ElementStyle GetNonSharedStyle(byte styleRecType)
        {
            if (NonShared == null)
                return null;

            return NonShared.FindByRecType(styleRecType) as ElementStyle;
        }

        /// <summary>
        /// Non-shared records take precedence over shared ones with the same code; returns null
        /// when neither list has the code.
        /// </summary>
        public RplRec GetChild(byte childRecType)
        {
            if (NonShared != null)
            {
                var rec = NonShared.FindByRecType(childRecType);
                if (rec != null)
                    return rec;
            }

            if (Shared != null)
                return Shared.FindByRecType(childRecType);

            return null;
        }

        /// <summary>
        /// Same order as GetChild, but a found record must be an RplValueRec&lt;T&gt; or it throws
        /// instead of falling back; defValue is returned only when neither list holds the code. For
        /// example, a code present only in the shared list yields that record's Value even when a
        /// non-shared list exists.
        /// </summary>
        public T GetValue<T>(byte childRecType, T defValue)
        {
            if (NonShared != null)
            {
                var rec = NonShared.FindByRecType(childRecType);
                if (rec != null)
                {
                    var val = rec as RplValueRec<T>;
                    if (val == null)
                        throw new RplParsingException(RplStrings.KeyNotValue, GetType().Name, childRecType);
                    return val.Value;
                }
            }

            if (Shared != null)
            {
                var rec = Shared.FindByRecType(childRecType);
                if (rec != null)
                {
                    var val = rec as RplValueRec<T>;
                    if (val == null)
                        throw new RplParsingException(RplStrings.KeyNotValue, GetType().Name, childRecType);
                    return val.Value;
                }
            }

            return defValue;
        }
    }

    /// <summary>
    /// report sectionElementCommonPrtoperties
    /// </summary>
    public abstract class SectionElementProperties : ElementProperties
    {
        #region ** fields

        /// <summary>
        /// UniqueName is 0x00, ID 0x01 and Style 0x06; Style reads as an ElementStyle, not as a
        /// Style container.
        /// </summary>
        public const byte c_ID = 0x01;
        public const byte c_Style = 0x06;
        public const byte c_UniqueName = 0x00;

        /// <summary>
        /// Base table that body, page header and page footer properties build on; null is listed
        /// beside all three entries.
        /// </summary>
        protected static readonly RecTable m_Table;
        #endregion

        #region ** ctor

        static SectionElementProperties()
        {
            m_Table = new RecTable();
            m_Table.Add(c_ID, StringRec.Create<StringRec>, null);
            m_Table.Add(c_Style, ElementStyle.Create<ElementStyle>, null);
            m_Table.Add(c_UniqueName, StringRec.Create<StringRec>, null);
        }
        #endregion
    }

    /// <summary>
    /// use with ChildInfo.
    /// </summary>
    public class ChildInfo
    {
        #region ** fields

        /// <summary>
        /// Pairs a child record with its Measurement.
        /// </summary>
        public RplRec Child;
        public Measurement Measurement;

        #endregion
    }

    public abstract class SectionElementBase : ReportElementBase
    {
        /// <summary>
        /// Code under which each section element keeps its properties record; GetProperties
        /// searches for it.
        /// </summary>
        public const byte c_ElementProperties = 0x0F;

        #region ** fields

        /// <summary>
        /// Maps element codes inherited from the base class to record types; the page header, page
        /// footer and body element tables start from it.
        /// </summary>
        protected static readonly RecTable m_Table;
        #endregion
        #region ** ctor

        static SectionElementBase()
        {
            // line = sectionElementCommonProperties sectionElementNonSharedProperties
            m_Table = new RecTable();
            m_Table.Add(c_Line, Line.Create<Line>, null);
            m_Table.Add(c_Image, Image.Create<Image>, null);
            m_Table.Add(c_Rectangle, Rectangle.Create<Rectangle>, null);
            m_Table.Add(c_RichTextBox, RichTextBox.Create<RichTextBox>, null);
            // Sub-reports, gauge panels, tablixes, maps and charts are mapped to NotSupportedRec
            // rather than left out of the table.
            m_Table.Add(c_SubReport, NotSupportedRec.Create<NotSupportedRec>, null);
            m_Table.Add(c_GaugePanel, NotSupportedRec.Create<NotSupportedRec>, null);
            m_Table.Add(c_Tablix, NotSupportedRec.Create<NotSupportedRec>, null);
            m_Table.Add(c_Map, NotSupportedRec.Create<NotSupportedRec>, null);
            m_Table.Add(c_Chart, NotSupportedRec.Create<NotSupportedRec>, null);
            m_Table.Add(c_Measurements, Measurements.Create<Measurements>, null);
        }
        #endregion

        #region ** public methods

        /// <summary>
        /// Returns null when there is no child under 0x0F or when that child is not a
        /// SectionElementProperties.
        /// </summary>
        public SectionElementProperties GetProperties()
        {
            return Children.FindByRecType(c_ElementProperties) as SectionElementProperties;
        }

        #endregion
    }

    /// <summary>
    /// body = bodyElementCommonProperties bodyElementNonSharedProperties bodyElement
    /// </summary>
    public class BodyElementProperties : SectionElementProperties
    {
        /// <summary>
        /// Gives ElementProperties.Read a body instance to pass to the reader when it resolves a
        /// shared-properties reference.
        /// </summary>
        protected override ElementProperties CreateSame()
        {
            return new BodyElementProperties();
        }

        protected override RecTable SharedTable
        {
            // Body properties add nothing to the base table, and non-shared records use it too
            // through the default NonSharedTable.
            get { return SectionElementProperties.m_Table; }
        }
    }

    public class BodyElement : SectionElementBase
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        #endregion
        #region ** ctor

        static BodyElement()
        {
            ChildTable = new RecTable();
            // Starts from the section-element table so a body element can hold lines, images,
            // rectangles and the rest, then adds the properties code.
            ChildTable.Add(SectionElementBase.m_Table);
            ChildTable.Add(c_ElementProperties, BodyElementProperties.Create<BodyElementProperties>, null);
        }
        #endregion
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// body bodyArea
    /// </summary>
    public class BodyAreaElement : SectionElementBase
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        /// <summary>
        /// Same value, 0x06, as the Style codes in other tables; in this table it leads to a
        /// BodyElement.
        /// </summary>
        public const byte c_BodyElement = 0x06;

        #endregion
        #region ** ctor

        static BodyAreaElement()
        {
            ChildTable = new RecTable();
            // Only the body element and measurements are registered; unlike the header, footer and
            // body element tables, this one does not bring in the base element table.
            ChildTable.Add(BodyAreaElement.c_BodyElement, BodyElement.Create<BodyElement>, null);
            ChildTable.Add(BodyAreaElement.c_Measurements, Measurements.Create<Measurements>, null);
        }
        #endregion
        #region ** public methods
        #endregion

        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// report pageFooterElementProperties
    /// </summary>
    public class PageFooterElementProperties : SectionElementProperties
    {
        #region ** fields
        public static readonly RecTable ChildTable;

        /// <summary>
        /// Print flags read as ByteBool with False listed beside them; 0x2C and 0x2F sit well above
        /// the codes of the base table.
        /// </summary>
        public const byte c_PrintOnFirstPage = 0x2C;
        public const byte c_PrintBetweenSections = 0x2F;

        #endregion
        #region ** ctor

        static PageFooterElementProperties()
        {
            ChildTable = new RecTable();
            // Copies the base section-element property codes before adding the print flags, so
            // both sets are accepted.
            ChildTable.Add(m_Table);
            ChildTable.Add(c_PrintOnFirstPage, EnumRec<ByteBool>.Create<EnumRec<ByteBool>>, ByteBool.False);
            ChildTable.Add(c_PrintBetweenSections, EnumRec<ByteBool>.Create<EnumRec<ByteBool>>, ByteBool.False);
        }
        #endregion

        protected override ElementProperties CreateSame()
        {
            return new PageFooterElementProperties();
        }

        protected override RecTable SharedTable
        {
            // The full table with print flags serves shared records and, through the default
            // NonSharedTable, non-shared ones too.
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// report pageFooterElement
    /// </summary>
    public class PageFooterElement : SectionElementBase
    {
        #region ** fields
        public static readonly RecTable ChildTable;
        #endregion
        #region ** ctor

        static PageFooterElement()
        {
            ChildTable = new RecTable();
            // Element codes first, then code 0x0F mapped to footer properties so GetProperties
            // finds them.
            ChildTable.Add(m_Table);
            ChildTable.Add(c_ElementProperties, PageFooterElementProperties.Create<PageFooterElementProperties>, null);
        }
        #endregion
        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// report pageHeaderElementProperties
    /// </summary>
    public class PageHeaderElementProperties : SectionElementProperties
    {
        #region ** fields

        public static readonly RecTable ChildTable;

        /// <summary>
        /// Same codes and listed values as the page footer properties.
        /// </summary>
        public const byte c_PrintOnFirstPage = 0x2C;
        public const byte c_PrintBetweenSections = 0x2F;

        #endregion
        #region ** ctor

        static PageHeaderElementProperties()
        {
            ChildTable = new RecTable();
            ChildTable.Add(m_Table);
            ChildTable.Add(c_PrintOnFirstPage, EnumRec<ByteBool>.Create<EnumRec<ByteBool>>, ByteBool.False);
            ChildTable.Add(c_PrintBetweenSections, EnumRec<ByteBool>.Create<EnumRec<ByteBool>>, ByteBool.False);
        }
        #endregion
        #region ** public methods
        #endregion

        /// <summary>
        /// Supplies a header instance for resolving a shared-properties reference in
        /// ElementProperties.Read.
        /// </summary>
        protected override ElementProperties CreateSame()
        {
            return new PageHeaderElementProperties();
        }

        protected override RecTable SharedTable
        {
            get { return ChildTable; }
        }
    }

    /// <summary>
    /// report pageHeaderElement
    /// </summary>
    public class PageHeaderElement : SectionElementBase
    {
        #region ** fields
        public static readonly RecTable ChildTable;
        #endregion
        #region ** ctor
        static PageHeaderElement()
        {
            ChildTable = new RecTable();
            ChildTable.Add(m_Table);
            // Mirrors PageFooterElement, with header properties under 0x0F.
            ChildTable.Add(c_ElementProperties, PageHeaderElementProperties.Create<PageHeaderElementProperties>, null);
        }
        #endregion
        #region ** public methods
        #endregion

        protected override RecTable Table
        {
            get { return ChildTable; }
        }
    }
}
