/*
 * Reads an Int64 parent offset, then an Int32 count, then that many Measurement records with no
 * type bytes between them.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Measurements : RplRec
	{
		public long ParentOffset; // as DocumentMapNode.ParentOffset
		public List<Measurement> Items = new List<Measurement>();

		override protected void Read(RplReader rr)
		{
			ParentOffset = rr.ReadInt64();
			int cnt = rr.ReadInt32();
			for (int itm = 0; itm < cnt; itm++)
			{
				Measurement m = new Measurement();
				m.ReadRec(rr);
				Items.Add(m);
			}
		}
	}
}
