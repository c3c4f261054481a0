/*
 * Reads an Int32 count followed by that many ImageMapArea records, with no type byte between them,
 * and appends each to Items.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ImageMapAreas : RplRec
	{
		public List<ImageMapArea> Items = new List<ImageMapArea>();

		override protected void Read(RplReader rr)
		{
			int cnt = rr.ReadInt32();
			for (int itm = 0; itm < cnt; itm++)
			{
				ImageMapArea ima = new ImageMapArea();
				ima.ReadRec(rr);
				Items.Add(ima);
			}
		}
	}
}
