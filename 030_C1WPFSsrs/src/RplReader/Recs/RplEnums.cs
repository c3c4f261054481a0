/*
 * Names the byte values found in RPL records, so a parsed value can be compared by name instead of
 * by number. A byte-backed enum is read with one byte and an int-backed one with four. RplSizeType
 * is int-backed, and its members follow the unit-name order that RplSize indexes.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	// Value types of the RPL records: each is stored in the stream as one byte.

	public enum ByteBool : byte { False = 0, True = 1 }

	public enum SortType : byte { None = 0, Ascending = 1, Descending = 2 }

	/// <summary>
	/// Type of a text box value, with the numbers of System.TypeCode.
	/// </summary>
	public enum TypeCode : byte
	{
		Empty = 0, Object = 1, DBNull = 2, Boolean = 3, Char = 4, SByte = 5, Byte = 6, Int16 = 7, UInt16 = 8,
		/// <summary>
		/// The numbers follow System.TypeCode, which also has no 17, so String stays 18.
		/// </summary>
		Int32 = 9, UInt32 = 10, Int64 = 11, UInt64 = 12, Single = 13, Double = 14, Decimal = 15, DateTime = 16, String = 18,
	}

	public enum MarkupType : byte { None = 0, HTML = 1 }

	public enum ListType : byte { None = 0, Numbered = 1, Bulleted = 2 }

	/// <summary>
	/// Only None is named, but a cast from a stream byte keeps any bit pattern, so set bits survive
	/// as raw values.
	/// </summary>
	[System.Flags]
	public enum TablixMemberDefState : byte { None = 0 }

	[System.Flags]
	public enum ItemState : byte { None = 0 }

	[System.Flags]
	public enum TablixMemberState : byte { None = 0 }

	[System.Flags]
	public enum RowFlags : byte { None = 0 }

	public enum Direction : byte { LTR = 0, RTL = 1 }

	public enum SizingType : byte { AutoSize = 0, Fit = 1, FitProportional = 2, Clip = 3 }

	public enum SlantType : byte { LeftBottomToRightTop = 0, LeftTopToRightBottom = 1 }

	public enum ShapeType : byte { Rectangle = 0, Polygon = 1, Circle = 2 }

	/// <summary>
	/// BMP, as 0, is the default in the image-data table when the raw-format record is absent.
	/// </summary>
	public enum ImageRawFormat : byte { BMP = 0, JPEG = 1, GIF = 2, PNG = 3 }

	/// <summary>
	/// Units of <see cref="RplSize"/>, in the order of its unit names.
	/// </summary>
	public enum RplSizeType { pt = 0, pc = 1, @in = 2, mm = 3, cm = 4 }

	public enum BorderStyle : byte { None = 0, Dotted = 1, Dashed = 2, Solid = 3, Double = 4 }

	public enum RplFontStyle : byte { Normal = 0, Italic = 1 }

	/// <summary>
	/// These are ordinal steps from lightest to heaviest, not CSS weights: Normal is 3 and Bold is
	/// 6.
	/// </summary>
	public enum FontWeight : byte { Thin = 0, ExtraLight = 1, Light = 2, Normal = 3, Medium = 4, SemiBold = 5, Bold = 6, ExtraBold = 7, Heavy = 8 }

	public enum TextDecoration : byte { None = 0, Underline = 1, Overline = 2, LineThrough = 3 }

	public enum TextAlign : byte { General = 0, Left = 1, Center = 2, Right = 3 }

	public enum VerticalAlign : byte { Top = 0, Middle = 1, Bottom = 2 }

	public enum WritingMode : byte { Horizontal = 0, Vertical = 1, Rotate270 = 2 }

	public enum UnicodeBiDi : byte { Normal = 0, Embed = 1, BiDiOverride = 2 }

	public enum BackgroundRepeatType : byte { Repeat = 0, Clip = 1, RepeatX = 2, RepeatY = 3 }

	public enum NumeralVariantType : byte { Default = 0 }

	/// <summary>
	/// The numbers must match the stream's byte values exactly. A value outside 0 to 13 still
	/// casts, but it matches no name here.
	/// </summary>
	public enum CalendarType : byte
	{
		Default = 0, Gregorian = 1, GregorianArabic = 2, GregorianMiddleEastFrench = 3, GregorianTransliteratedEnglish = 4,
		GregorianTransliteratedFrench = 5, GregorianUSEnglish = 6, Hebrew = 7, Hijri = 8, Japanese = 9, Korea = 10,
		Julian = 11, Taiwan = 12, ThaiBuddhist = 13,
	}
}
