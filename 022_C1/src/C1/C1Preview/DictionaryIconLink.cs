/*
 * Links to an icon that is either stored directly in the link or looked up by name in the owner's
 * dictionary. Native serialization first lets the base class write the item name, then writes the
 * directly stored icon under this class's own property id. Two private properties expose the
 * stored icon to XML serialization: one wraps it in C1DIconData for the C1D format, the other
 * passes the raw Icon for OpenXML. The public Icon property reads and writes through Data, so an
 * empty stored value falls back to the dictionary lookup in GetItemData.
 */
#pragma warning disable 1591

namespace C1.C1Preview
{
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Security.Permissions;
	using C1.C1Preview.NativeSerialization;
	using C1.C1Preview.Serialization;

	/// <summary>
	/// Represents link to icon of dictionary.
	/// </summary>
	[C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DictionaryIconLink : DictionaryItemLink
	{
		#region NativeSerialization

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal new const int nsVersion = 1001;

		const int sPropTo_Data = 1001;

		internal DictionaryIconLink()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryIconLink"/> class. 
		/// </summary>
		/// <param name="owner">Owner of this link object.</param>
		public DictionaryIconLink(IDictionaryItemLinkOwner owner)
			: base(owner)
		{
		}

		internal override void NS_Serialize(SerializationWriter serializer)
		{
			base.NS_Serialize(serializer);

			// DataInt is written, not Data, so an icon reached only through the dictionary is not
			// copied into the stream; only its name was written by the base call.
			serializer.WriteObj(sPropTo_Data, DataInt, false, true);
		}

		internal override void NS_DeserializeProp(SerializationReader deserializer)
		{
			switch (deserializer.PropId)
			{
				case sPropTo_Data:
					DataInt = deserializer.ReadObj(null, null, null);
					break;

				default:
					// Ids this class does not handle, such as the item name, are read by the base
					// class.
					base.NS_DeserializeProp(deserializer);
					break;
			}
		}

		#endregion


		#region Icon

		#region Standard serialization

		protected bool ShouldSerializeIcon()
		{
			// True only when an icon is held directly, so a name-only link emits no Icon element.
			return DataInt != null;
		}

		[System.Xml.Serialization.XmlElement("Icon")]
		[C1C1dOnlySerializable]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DIconData _icon
		{
			get
			{
				return new C1DIconData((Icon)DataInt);
			}
			set
			{
				// Assigns DataInt rather than Data, so reading this element keeps any item name
				// already read.
				DataInt = value.Icon;
			}
		}

		#endregion

		#region OpenXML serialization

		protected bool ShouldSerializeOpenXmlIcon()
		{
			return DataInt != null;
		}


		[System.Xml.Serialization.XmlElement("OpenXmlIcon")]
		[C1OpenXmlOnlySerializable]
		[C1OpenXmlSerialization(true, "/icons")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private System.Drawing.Icon _openXmlIcon
		{
			get
			{
				return (System.Drawing.Icon)DataInt;
			}
			set
			{
				DataInt = value;
			}
		}

		#endregion

		protected override object GetItemData()
		{
			if (Owner == null)
			{
				return null;
			}

			// The as cast yields null when the named entry is missing or is not a DictionaryIcon,
			// and the link then has no data.
			DictionaryIcon item = Owner.Dictionary[ItemName] as DictionaryIcon;
			if (item != null)
			{
				return item.Icon;
			}

			return null;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets image of icon. 
		/// </summary>
		public Icon Icon
		{
			get
			{
				// Data returns the stored icon or, when none is stored, the dictionary icon;
				// setting it clears ItemName.
				return (Icon)Data;
			}
			set
			{
				Data = value;
			}
		}

		#endregion Properties
	}
}
