/*
 * Keeps a list of XLStyle objects alongside a dictionary mapping style names to list positions, so
 * FindIndexByName avoids a scan; insert, replace, remove and clear each update the dictionary to
 * match.
 */
using System.Collections.ObjectModel;

namespace C1.WPF.Excel
{
	internal class StyleCollection : Collection<XLStyle>
	{
		private System.Collections.Generic.Dictionary<string, int> _sdict;
        internal StyleCollection()
		{
			_sdict = new System.Collections.Generic.Dictionary<string, int>();
        }

        public int FindIndexByName(string name)
		{
			if (_sdict.ContainsKey(name))
			{
				return _sdict[name];
			}
			return -1;
		}

        protected override void InsertItem(int index, XLStyle item)
        {
			string name = item._name;
			base.InsertItem(index, item);
			// Entries at or after the insertion point move up by one, e.g. inserting at 1 turns a
			// stored 1 into 2; a name already present keeps its existing entry.
			ShiftIndices(index, 1);
			if (!_sdict.ContainsKey(name))
			{
				_sdict.Add(name, index);
			}
		}
		protected override void SetItem(int index, XLStyle item)
		{ 
			//remove existing one
			string name = this.Items[index]._name;
			if (_sdict.ContainsKey(name))
			{
				_sdict.Remove(name);
			}

			//add the new one
			base.SetItem(index, item);
			_sdict.Add(item._name, index);
		}

		protected override void RemoveItem(int index)
		{
			string name = Items[index]._name;
			base.RemoveItem(index);
			if (_sdict.ContainsKey(name))
			{
                _sdict.Remove(name);
			}
			// Removing index 1 moves a name stored at 2 down to 1.
			ShiftIndices(index + 1, -1);
		}

		private void ShiftIndices(int from, int delta)
		{
			// Keys are copied first because changing values while enumerating the live key
			// collection would invalidate the enumerator.
			foreach (string key in new System.Collections.Generic.List<string>(_sdict.Keys))
			{
				if (_sdict[key] >= from)
				{
					_sdict[key] = _sdict[key] + delta;
				}
			}
		}

		protected override void ClearItems()
		{
			base.ClearItems();
			_sdict.Clear();
		}
	}
}
