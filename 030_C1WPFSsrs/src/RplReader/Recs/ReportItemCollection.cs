/*
 * Indexes report items by the Name in their properties. An item without properties gets a null
 * key, and the lookup dictionary never holds it.
 */
using System.Collections.Generic;

namespace C1.WPF.Ssrs.RplReader.Recs
{
	public class ReportItemCollection : System.Collections.ObjectModel.KeyedCollection<string, ReportItem>
	{
		public bool TryGetValue(string name, out ReportItem ri)
		{
			// KeyedCollection creates its dictionary lazily, so before one is created a lookup
			// reports not found.
			if (Dictionary == null)
			{
				ri = null;
				return false;
			}
			return Dictionary.TryGetValue(name, out ri);
		}

		protected override string GetKeyForItem(ReportItem item)
		{
			if (item.Properties != null)
				return item.Properties.Name;
			
			return null;
		}
	}
}
