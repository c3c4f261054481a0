/*
 * Keeps an indexed collection in step with a binding list by handling its ListChanged events. A
 * shadow list mirrors the source by position, because a deleted item is already gone from the
 * source when the event arrives and can only be read from the shadow. Moves change no membership
 * and are ignored, and any other change type rebuilds both lists.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace C1.LiveLinq.Collections
{
	/// <summary>
	/// An indexed collection that follows a binding list: it starts with the list's items and
	/// applies the list's changes as the list reports them.
	/// </summary>
	internal sealed class BindingListIndexedCollection<T> : IndexedCollection<T>
	{
		private readonly IBindingList _source;
		private readonly List<T> _shadow;

		public BindingListIndexedCollection(IBindingList source)
			: base(source.Cast<T>().ToList())
		{
			_source = source;
			_shadow = source.Cast<T>().ToList();
			_source.ListChanged += OnSourceListChanged;
		}

		private void OnSourceListChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
				{
					var item = (T)_source[e.NewIndex];
					_shadow.Insert(e.NewIndex, item);
					Insert(e.NewIndex, item);
					break;
				}
				case ListChangedType.ItemDeleted:
				{
					var item = _shadow[e.NewIndex];
					_shadow.RemoveAt(e.NewIndex);
					Remove(item);
					break;
				}
				case ListChangedType.ItemChanged:
				{
					var item = (T)_source[e.NewIndex];
					// An unequal replacement is found in the base by the old value, and is skipped
					// there when the index is -1.
					if (!EqualityComparer<T>.Default.Equals(_shadow[e.NewIndex], item))
					{
						int index = IndexOf(_shadow[e.NewIndex]);
						_shadow[e.NewIndex] = item;
						if (index >= 0)
							this[index] = item;
					}
					break;
				}
				case ListChangedType.ItemMoved:
					break;
				default:
					_shadow.Clear();
					_shadow.AddRange(_source.Cast<T>());
					Clear();
					foreach (var item in _shadow)
						Add(item);
					break;
			}
		}
	}
}
