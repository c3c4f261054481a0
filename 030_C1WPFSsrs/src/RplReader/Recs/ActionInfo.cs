/*
 * Wraps an action's content in a container whose only known child, type byte 2, is read as an
 * ActionInfoContent list of actions.
 */
namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ActionInfo : RplContainerRec
	{
		public const byte c_ActionInfoContent = 2; // Container or single if one 

		public static readonly RecTable ChildTable;

		static ActionInfo()
		{
			ChildTable = new RecTable();

			ChildTable.Add(c_ActionInfoContent, () => new ActionInfoContent());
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
