/*
 * Lists the property records a static image may carry on top of the common report item entries:
 * sizing, a single action info, action image map areas, and the image data properties.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ImageProperties : ReportItemProperties
	{
		public const byte c_Sizing = 41; // [SizingType?]
		public const byte c_ActionInfo = 7; // [ActionInfo]
		public const byte c_ActionImageMapAreas = 38; // [ActionImageMapAreas] with ActionInfoMaps
		public const byte c_ImageDataProperties = 42; // data String, MIMEType, Transparent, Height, Width

		public static readonly RecTable ChildTable;

		static ImageProperties()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);
			// Sizing is read as an enum record, and AutoSize is registered for it as the extra
			// value in the table entry.
			ChildTable.Add(c_Sizing, () => new EnumRec<SizingType>(), SizingType.AutoSize);
			ChildTable.Add(c_ActionInfo, () => new ActionInfo());
			ChildTable.Add(c_ActionImageMapAreas, () => new ActionImageMapAreas());
			ChildTable.Add(c_ImageDataProperties, () => new ImageDataProperties());
		}

		override protected ElementProperties CreateSame()
		{
			return new ImageProperties();
		}

		protected override RecTable SharedTable
		{
			get { return ChildTable; }
		}
	}
}
