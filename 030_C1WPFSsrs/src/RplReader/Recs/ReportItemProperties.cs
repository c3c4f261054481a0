/*
 * Defines the property records every report item shares, from identifiers and tooltip to bookmark,
 * label, toggle target and style. They sit in a static table that subclasses add to their own.
 * Read fills the table-driven values first. It then copies the name, ID, unique name and toggle
 * item into plain fields, passing null as the default for each.
 */
using System;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	// (= Style excluding its inheritance)
	public abstract class ReportItemProperties : ElementProperties
    {
		public const byte c_UniqueName = 0; // [String]! non-shared
		public const byte c_ID = 1; // [String]! non-shared
		public const byte c_Name = 2; // [String] - ! = (UniqueName + "_DV"
		public const byte c_ToolTip = 5; // [String]
		public const byte c_Bookmark = 4; // [String]
		public const byte c_Label = 3; // [String]
		public const byte c_ToggleItem = 8; // [UniqueName] Reference to another item, not really a string

		public const byte c_Style = 6; // [SharedReference]

		protected static readonly RecTable m_Table;

		static ReportItemProperties()
		{
			m_Table = new RecTable();

			m_Table.Add(c_UniqueName, () => new StringRec());
			m_Table.Add(c_ID, () => new StringRec());
			m_Table.Add(c_Name, () => new StringRec());
			m_Table.Add(c_ToolTip, () => new StringRec());
			m_Table.Add(c_Bookmark, () => new StringRec());
			m_Table.Add(c_Label, () => new StringRec());
			m_Table.Add(c_ToggleItem, () => new StringRec());
			m_Table.Add(c_Style, () => new ElementStyle());
		}

		protected override void Read(RplReader rr)
        {
			base.Read(rr);

			// These lookups depend on base.Read having already collected the child records.
			Name = GetValue<string>(c_Name, null);
			ID = GetValue<string>(c_ID, null);
			UniqueName = GetValue<string>(c_UniqueName, null);
			ToggleItem = GetValue<string>(c_ToggleItem, null);
        }

		/// <summary>
		/// Both style getters pass type byte 6 to the base class helpers.
		/// </summary>
		public ElementStyle GetSharedStyle()
		{
			return GetSharedStyle(c_Style);
		}

		public ElementStyle GetNonSharedStyle()
		{
			return GetNonSharedStyle(c_Style);
		}

		public string GetToolTip()
		{
			return GetValue<string>(c_ToolTip, null);
		}

		public string Name;
        public string ID;
        public string UniqueName;
        public string ToggleItem;
    }
}
