/*
 * Lists the page-level property records: two string identifiers, page height and width, the four
 * margins, and the column count and spacing, each numeric entry registered with zero as its extra
 * table value, plus a style record. The type bytes are not in numeric order; the ID is 1 and the
 * unique name is 0.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class PageProperties : RplContainerRec
	{
		public const byte c_ID = 1; // [String]! non-shared // not sure about the name
		public const byte c_UniqueName = 0; // [String]! non-shared // not sure about the name
		public const byte c_PageHeight = 16; // [Float]
		public const byte c_PageWidth = 17; // [Float]
		public const byte c_MarginTop = 18; // [Float]
		public const byte c_MarginLeft = 19; // [Float]
		public const byte c_MarginBottom = 20; // [Float]
		public const byte c_MarginRight = 21; // [Float]
		public const byte c_Style = 6; // [SharedReference]
		public const byte c_Columns = 23; // [Int32]
		public const byte c_ColumnSpacing = 22; // [Float]

		public static readonly RecTable ChildTable;

		static PageProperties()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_ID, () => new StringRec());
			ChildTable.Add(c_UniqueName, () => new StringRec());
			ChildTable.Add(c_PageHeight, () => new FloatRec(), 0f);
			ChildTable.Add(c_PageWidth, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginTop, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginLeft, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginBottom, () => new FloatRec(), 0f);
			ChildTable.Add(c_MarginRight, () => new FloatRec(), 0f);
			// Columns is the only Int32 entry; every other numeric entry is a float registered
			// with 0f.
			ChildTable.Add(c_Columns, () => new Int32Rec(), 0);
			ChildTable.Add(c_ColumnSpacing, () => new FloatRec(), 0f);
			ChildTable.Add(c_Style, () => new Style());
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
