/*
 * Reads the actions behind one action info: an Int32 count, then for each entry a type byte that
 * must be 3 followed by an Action record, collected in order into Items.
 */
using System;
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ActionInfoContent : RplRec
	{
		public const byte c_Action = 3;

		public Action[] Items;

		protected override void Read(RplReader rr)
		{
			int cnt = rr.ReadInt32();
			if (cnt < 0)
				throw new RplParsingException();
		
			List<Action> items = new List<Action>();
			byte type;
			for (int itm = 0; itm < cnt; itm++)
			{
				if (rr.Eof)
					throw new RplParsingException();

				type = rr.ReadByte();
				if (type != c_Action)
					throw new RplParsingException(RplStrings.KeyUnexpectedRec, GetType().Name);

				Action action = new Action();
				action.ReadRec(rr);
				items.Add(action);
			}
			Items = items.ToArray();
		}
	}
}
