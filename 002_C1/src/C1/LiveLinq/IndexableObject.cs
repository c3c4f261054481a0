using System.ComponentModel;

namespace C1.LiveLinq
{
	/// <summary>
	/// Base class for items that an indexed collection can index by identity: the collection
	/// gives each item a unique Id when the item is added and frees it when the item is removed.
	/// Changes of the item's properties are reported through PropertyChanged.
	/// </summary>
	public abstract class IndexableObject : INotifyPropertyChanged
	{
		private PropertyChangedEventHandler _propertyChanged;

		/// <summary>
		/// The Id that the owning collection gave this item.
		/// </summary>
		internal int Id;

		/// <summary>
		/// True while the item belongs to a collection.
		/// </summary>
		internal bool HasId;

		public virtual event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			var handler = _propertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}
