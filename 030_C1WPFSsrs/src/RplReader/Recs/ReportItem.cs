using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	/// <summary>
	/// m_Table is empty here. Subclasses merge it, then register their own properties record under
	/// c_ElementProperties.
	/// </summary>
	public abstract class ReportItem : ReportElementBase
	{
		public const byte c_ElementProperties = 15; // ElementProperties + Type-Unique Child
		protected static readonly RecTable m_Table;

		public ReportItemProperties Properties;

		static ReportItem()
		{
			m_Table = new RecTable();
		}

		/// <summary>
		/// Properties keeps the last ReportItemProperties child read. ReportItemCollection keys
		/// items by its Name.
		/// </summary>
		protected override void ChildReaded(RplReader rr, RplRec child)
        {
 			base.ChildReaded(rr, child);

            if (child is ReportItemProperties)
                Properties = child as ReportItemProperties;
        }

		/// <summary>
		/// Registers the item by name with the reader the first time the name is read, so that
		/// toggles can find the item they show or hide.
		/// </summary>
		protected override void Read(RplReader rr)
		{
			base.Read(rr);
			if (Properties != null && Properties.Name != null && !rr.ReportItems.Contains(Properties.Name))
				rr.ReportItems.Add(this);
		}

	}
}
