#pragma warning disable 1591

namespace C1.C1Preview
{
	using C1.C1Preview.Serialization;
	using C1.C1Preview.NativeSerialization;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Linq;
	using System.Security.Permissions;

	/// <summary>
	/// Base class for all dictionary item links. 
	/// </summary>
	[C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class DictionaryItemLink : IC1NativeSerializable
	{
		[C1ParentReference]
		private IDictionaryItemLinkOwner _owner = null;
		[System.Xml.Serialization.XmlAttribute("Name")]
		private string _itemName = null;
		private object _dataInt = null;

		#region NativeSerialization

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal const int nsVersion = 1;

		private const int sPropTo_ItemName = 1;

		internal DictionaryItemLink()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryItemLink"/> class. 
		/// </summary>
		/// <param name="owner">Owner of this link object.</param>
		public DictionaryItemLink(IDictionaryItemLinkOwner owner)
		{
			this._owner = owner;
		}

		internal virtual bool HasContent()
		{
			// A link has content when it either names a dictionary entry or holds data itself; an
			// empty name counts as no name.
			return !string.IsNullOrEmpty(_itemName) ||  _dataInt != null;
		}

		internal virtual void NS_Serialize(SerializationWriter serializer)
		{
			serializer.WriteStr(sPropTo_ItemName, this._itemName);
		}

		internal virtual void NS_Deserialize(SerializationReader deserializer)
		{
			// The owner is not stored in the stream; it is restored from the parent of the section
			// being read.
			this._owner = deserializer.c1Section.NS_Parent as IDictionaryItemLinkOwner;

			// Each property is read in turn by id, so a derived class only needs to handle its own
			// ids and pass the rest down.
			while (deserializer.Read())
			{
				NS_DeserializeProp(deserializer);
			}
		}

		internal virtual void NS_DeserializeProp(SerializationReader deserializer)
		{
			switch (deserializer.PropId)
			{
				case sPropTo_ItemName:
					this._itemName = deserializer.ReadStr();
					break;
			}
		}

		#endregion

		/// <summary>
		/// Gets the data of the linked item from the dictionary.
		/// </summary>
		protected abstract object GetItemData();

		/// <summary>
		/// Data of this item link.
		/// </summary>
		protected object DataInt
		{
			get
			{
				return _dataInt;
			}
			set
			{
				_dataInt = value;
			}
		}

		/// <summary>
		/// Sets properties of this object from specified object.
		/// </summary>
		/// <param name="source">Source object.</param>
		public virtual void AssignFrom(DictionaryItemLink source)
		{
			// Data and name are kept exclusive: when the source holds data the name is dropped,
			// otherwise the name is copied and data stays null.
			_dataInt = source._dataInt;

			if (_dataInt == null)
			{
				_itemName = source._itemName;
			}
			else
			{
				_itemName = null;
			}
		}


		/// <summary>
		/// Owner of this link object.
		/// </summary>
		public IDictionaryItemLinkOwner Owner
		{
			get
			{
				return _owner;
			}
			internal set
			{
				_owner = value;
			}
		}

		/// <summary>
		/// Gets the document this link belongs to.
		/// </summary>
		public C1PrintDocument Document
		{
			get
			{
				if (_owner == null || _owner.Dictionary == null)
				{
					return null;
				}

				return _owner.Dictionary.Document;
			}
		}

		/// <summary>
		/// Gets or sets data of this link object. If <see cref="ItemName"/> if specified and this
		/// property is <b>null</b>, then data is searched in dictionary using <see cref="ItemName"/> name.
		/// The type of value in this property depends on the type of this link. For example,
		/// <see cref="DictionaryImageLink"/> class has this property of type <see cref="System.Drawing.Image"/>,
		/// but <see cref="DictionaryIconLink"/> has this property of type <see cref="System.Drawing.Icon"/>.
		/// </summary>
		public object Data
		{
			get
			{
				// Stored data wins over the name; only when no data is held is the dictionary
				// searched.
				if (_dataInt == null)
				{
					return GetItemData();
				}

				return _dataInt;
			}
			set
			{
				// Setting data clears the name so the two never both hold a value.
				_dataInt = value;
				_itemName = null;
			}
		}

		/// <summary>
		/// Gets or sets name of item in dictionary with data. If this property is an empty string or
		/// null and <see cref="Data"/> property is <b>null</b>, then NULL value is will be output.
		/// If this property is specified and data is not found in dictionary, then <see cref="Data"/>
		/// property remains to be <b>null</b>.<BR></BR>
		/// Storing data directly in this link object causes greate memory consumption. It is better to 
		/// store data in dictionary and link it here with this property.
		/// </summary>
		public string ItemName
		{
			get
			{
				return _itemName;
			}
			set
			{
				// Setting a name clears stored data, otherwise the getter would keep returning the
				// old data and ignore the name.
				_itemName = value;
				_dataInt = null;
			}
		}

		/// <summary>
		/// Indicates whether this link contains data to draw.
		/// </summary>
		public bool HasData
		{
			get
			{
				// Goes through Data, so a link that only names an entry reports true only if the
				// dictionary lookup finds it.
				return Data != null;
			}
		}

		void IC1NativeSerializable.Serialize(SerializationWriter serializer)
		{
			NS_Serialize(serializer);
		}

		void IC1NativeSerializable.Deserialize(SerializationReader deserializer)
		{
			NS_Deserialize(deserializer);
		}
	}
}
