/*
 * Reads one area of an image map: a shape byte, a counted list of float coordinates, and then
 * either the end flag or a tooltip.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ImageMapArea : RplRec
	{
		public ShapeType ShapeType;
		public float[] Coordinates;
		public string ToolTip;

		override protected void Read(RplReader rr)
		{
			ShapeType = (ShapeType)rr.ReadByte();
			int crdLen = rr.ReadInt32();
			if (crdLen < 0)
				throw new RplParsingException();
			List<float> coordinates = new List<float>();
			for (int i = 0; i < crdLen; i++)
			{
				if (rr.Eof)
					throw new RplParsingException();
				coordinates.Add(rr.ReadFloat());
			}
			Coordinates = coordinates.ToArray();
			
			// When the byte after the coordinates is the end flag, ToolTip stays null. When it is
			// the tooltip type byte, a string follows. Any other byte is an error.
			byte type = rr.ReadByte();
			if (type == c_RetypeFlag)
				return;
			if (type != ReportItemProperties.c_ToolTip)
				throw new RplParsingException(RplStrings.KeyUnexpectedRec, GetType().Name);
			ToolTip = rr.ReadString();
		}
	}
}
