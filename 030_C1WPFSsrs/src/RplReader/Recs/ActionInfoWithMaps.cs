/*
 * Pairs an action's content (type byte 2) with its image map areas (type byte 10) as children of
 * one container, using a table private to this type.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ActionInfoWithMaps : RplContainerRec
	{
		public const int c_ActionInfoContent = 2;
		public const int c_ImageMapAreas = 10;
		private static readonly RecTable ChildTable;

		static ActionInfoWithMaps()
		{
			ChildTable = new RecTable();
			ChildTable.Add(c_ActionInfoContent, () => new ActionInfoContent());
			ChildTable.Add(c_ImageMapAreas, () => new ImageMapAreas());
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
