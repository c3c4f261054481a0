/*
 * Extends the common report item properties with one rectangle-specific record, a link-to-child
 * string (43). Read defers entirely to the base reader.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class RectangleProperties : ReportItemProperties
	{
		public const byte c_LinkToChild = 43; // [String]

		public static readonly RecTable ChildTable;

		static RectangleProperties()
		{
			ChildTable = new RecTable();

			ChildTable.Add(m_Table);
			ChildTable.Add(c_LinkToChild, () => new StringRec());
		}

		override protected ElementProperties CreateSame()
		{
			return new RectangleProperties();
		}

		protected override RecTable SharedTable
		{
			get { return ChildTable; }
		}

		override protected void Read(RplReader rr)
		{
			base.Read(rr);
		}
	}
}
