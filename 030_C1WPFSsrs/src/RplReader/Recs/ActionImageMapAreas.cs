/*
 * Reads a counted list of action-info-with-maps records into Items, and rejects a negative count
 * or input that ends early.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ActionImageMapAreas : RplRec
	{
		public const byte c_ActionInfoWithMaps = 7;

		public ActionInfoWithMaps[] Items;

		override protected void Read(RplReader rr)
		{
			int cnt = rr.ReadInt32();
			if (cnt < 0)
				throw new RplParsingException();

			List<ActionInfoWithMaps> items = new List<ActionInfoWithMaps>();
			byte type;
			for (int itm = 0; itm < cnt; itm++)
			{
				if (rr.Eof)
					throw new RplParsingException();

				// Each entry carries its own type byte, and any value other than 7 stops parsing
				// with an unexpected-record error.
				type = rr.ReadByte();
				if (type != c_ActionInfoWithMaps)
					throw new RplParsingException(RplStrings.KeyUnexpectedRec, GetType().Name);

				ActionInfoWithMaps item = new ActionInfoWithMaps();
				item.ReadRec(rr);
				items.Add(item);
			}
			Items = items.ToArray();
		}
	}
}
