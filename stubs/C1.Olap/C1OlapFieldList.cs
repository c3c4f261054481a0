// Stand-in for the pivot engine's field lists (C1.Olap.C1OlapFieldList): the engine's list of all fields and its
// four area lists. A field sits in one area at a time: adding it to an area takes it out of the one it was in.
using System.Collections.ObjectModel;

namespace C1.Olap
{
    /// <summary>
    /// A list of <see cref="C1OlapField"/> objects.
    /// </summary>
    public class C1OlapFieldList : ObservableCollection<C1OlapField>
    {
        C1OlapEngine _engine;
        bool _isArea;

        internal C1OlapFieldList(C1OlapEngine engine, bool isArea)
        {
            _engine = engine;
            _isArea = isArea;
        }

        /// <summary>
        /// Gets the field with the given name, or null.
        /// </summary>
        public C1OlapField this[string name]
        {
            get
            {
                int index = IndexOf(name);
                return index > -1 ? this[index] : null;
            }
        }

        /// <summary>
        /// Gets the index of the field with the given name, or -1.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].Name == name)
                    return i;
            return -1;
        }

        /// <summary>
        /// Inserts a field; in an area list, the field leaves its previous area.
        /// </summary>
        protected override void InsertItem(int index, C1OlapField item)
        {
            if (!_isArea)
            {
                item._engine = _engine;
                base.InsertItem(index, item);
                return;
            }
            _engine.BeginUpdate();
            try
            {
                var old = item.ParentList;
                if (old == this)
                {
                    int oldIndex = IndexOf(item);
                    if (oldIndex < index)
                        index--;
                    base.RemoveItem(oldIndex);
                }
                else if (old != null)
                {
                    old.Remove(item);
                }
                base.InsertItem(index, item);
                item.ParentList = this;
                item.OnListChanged();
                _engine.Update();
            }
            finally
            {
                _engine.EndUpdate();
            }
        }

        /// <summary>
        /// Removes a field; in an area list, the field is no longer in any area.
        /// </summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            if (_isArea && item.ParentList == this)
            {
                item.ParentList = null;
                item.OnListChanged();
                _engine.Update();
            }
        }

        /// <summary>
        /// Removes all fields; in an area list, they are no longer in any area.
        /// </summary>
        protected override void ClearItems()
        {
            var items = new C1OlapField[Count];
            CopyTo(items, 0);
            base.ClearItems();
            if (_isArea)
            {
                foreach (var item in items)
                {
                    item.ParentList = null;
                    item.OnListChanged();
                }
                _engine.Update();
            }
        }
    }
}
