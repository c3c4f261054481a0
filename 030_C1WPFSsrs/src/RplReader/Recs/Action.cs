/*
 * An action record is a container whose children are all strings: a label, a hyperlink, a bookmark
 * link, a drillthrough id or a drillthrough URL. ChildTable maps each of these type bytes to a
 * factory and is built once for the type.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class Action : RplContainerRec
	{
		public const byte c_Label = 4;
		public const byte c_Hyperlink = 6;
		public const byte c_BookmarkLink = 7;
		public const byte c_DrillthroughId = 8;
		public const byte c_DrillthroughUrl = 9;

		public static readonly RecTable ChildTable;

		static Action()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_Label, () => new StringRec());
			ChildTable.Add(c_Hyperlink, () => new StringRec());
			ChildTable.Add(c_BookmarkLink, () => new StringRec());
			ChildTable.Add(c_DrillthroughId, () => new StringRec());
			ChildTable.Add(c_DrillthroughUrl, () => new StringRec());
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
