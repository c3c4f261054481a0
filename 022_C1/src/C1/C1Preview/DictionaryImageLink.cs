/*
 * Links to an image that is stored directly as an Image object, stored as encoded bytes that may
 * be gzip-compressed, or looked up by name in the owner's dictionary. Setting Image stores the
 * object itself when there is no document or the document keeps images. Otherwise the image is
 * encoded and compressed at the document's ImageCompression level, and that level is recorded in
 * _compression. Reading goes through TryGetImage, which returns a stored Image unchanged or
 * decodes stored bytes into a new one. GetImageResult records which case applied, so disposing it
 * frees only decoded images. Both serializations persist the data together with the compression
 * level that is needed to decode it.
 */
#pragma warning disable 1591

using System.IO;

namespace C1.C1Preview
{
	using C1.C1Preview.NativeSerialization;
	using C1.C1Preview.Serialization;
	using C1.C1Preview.Serialization.Serializer;
	using C1.Zip;
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.Linq;
	using System.Security.Permissions;

	/// <summary>
	/// Represents link to image of dictionary. 
	/// </summary>
	[C1ClassSerialization(true)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class DictionaryImageLink : DictionaryItemLink
	{
		/// <summary>
		/// Level at which byte data in DataInt was produced; NoCompression (0) means the bytes are
		/// a plain encoded image, which getGzipImage depends on.
		/// </summary>
		C1.Zip.CompressionLevelEnum _compression;

		#region NativeSerialization

		[EditorBrowsable(EditorBrowsableState.Never)]
		internal new const int nsVersion = 1001;

		const int sPropTo_Data = 1001;
		const int sPropTo_Compression = 1002;

		internal DictionaryImageLink()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DictionaryImageLink"/> class. 
		/// </summary>
		/// <param name="owner">Owner of this link object.</param>
		public DictionaryImageLink(IDictionaryItemLinkOwner owner)
			: base(owner)
		{
		}

		internal override void NS_Serialize(SerializationWriter serializer)
		{
			base.NS_Serialize(serializer);

			// The level is saved with the data because the stored bytes cannot be decoded
			// correctly without it.
			serializer.WriteInt(sPropTo_Compression, (long)_compression);
			serializer.WriteObj(sPropTo_Data, DataInt, false, true);
		}

		internal override void NS_DeserializeProp(SerializationReader deserializer)
		{
			switch (deserializer.PropId)
			{
				case sPropTo_Data:
					DataInt = deserializer.ReadObj(null, null, null);
					break;

				case sPropTo_Compression:
					_compression = (CompressionLevelEnum)deserializer.ReadInt();
					break;

				default:
					base.NS_DeserializeProp(deserializer);
					break;
			}
		}

		#endregion

		private bool ShouldSerializeCompression()
		{
			// The attribute is omitted at the default NoCompression level.
			return _compression != CompressionLevelEnum.NoCompression;
		}

		[System.Xml.Serialization.XmlAttribute("Compression")]
		private string SerializeCompression
		{
			get
			{
				return _compression.ToString();
			}
			set
			{
				try
				{
					// The text is parsed against the private CompressionLevel names, and the
					// result is converted by its number; for example "BestSpeed" gives 1. Null or
					// unknown text falls to DefaultCompression (-1).
					_compression = (CompressionLevelEnum)Enum.Parse(typeof(CompressionLevel), value);
				}
				catch
				{
					_compression = (CompressionLevelEnum)CompressionLevel.DefaultCompression;
				}
			}
		}

		enum CompressionLevel
		{
			//
			// Summary:
			//     No compression.
			NoCompression = 0x00,
			//
			// Summary:
			//     Best speed of compression.
			BestSpeed = 1,
			//
			// Summary:
			//     Best compression.
			BestCompression = 9,
			//
			// Summary:
			//     Default compression.
			DefaultCompression = -1,
		}

		#region Image

		#region Standard serialization

		protected bool ShouldSerializeImage()
		{
			// Only Image objects go to this element; byte data goes to ImageData instead.
			return DataInt is Image;
		}


		[System.Xml.Serialization.XmlElement("Image")]
		[C1C1dOnlySerializable]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DImageData _image
		{
			get
			{
				return new C1DImageData((Image)DataInt);
			}
			set
			{
				DataInt = value.Image;
			}
		}

		#endregion

		#region C1D serialization

		private bool ShouldSerializeImageData()
		{
			return DataInt is byte[];
		}


		[System.Xml.Serialization.XmlElement("ImageData")]
		[C1C1dOnlySerializable]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DData _imageData
		{
			get
			{
				return new C1DData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		#endregion

		#region C1D serialization

		protected bool ShouldSerializeMetafile()
		{
			// Always false, so no Metafile element is written; the setter still stores incoming
			// bytes when one is read.
			return false;
		}

		[System.Xml.Serialization.XmlElement("Metafile")]
		[C1C1dOnlySerializable]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private C1DData _metafile
		{
			get
			{
				return new C1DData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		#endregion

		#region OpenXML serialization

		protected bool ShouldSerializeOpenXmlMetafile()
		{
			// Always false, so no OpenXmlMetafile element is written; reading one still stores its
			// bytes.
			return false;
		}


		[System.Xml.Serialization.XmlElement("OpenXmlMetafile")]
		[C1OpenXmlOnlySerializable]
		[C1OpenXmlSerialization(true, "/images")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private OpenXmlData _openXmlMetafile
		{
			get
			{
				return new OpenXmlData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		private bool ShouldSerializeOpenXmlImageData()
		{
			return DataInt is byte[];
		}


		[System.Xml.Serialization.XmlElement("OpenXmlImageData")]
		[C1OpenXmlOnlySerializable]
		[C1OpenXmlSerialization(true, "/images")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private OpenXmlData _openXmlImageData
		{
			get
			{
				return new OpenXmlData((byte[])DataInt);
			}
			set
			{
				DataInt = value.Data;
			}
		}

		protected bool ShouldSerializeOpenXmlImage()
		{
			return DataInt is Image;
		}


		[System.Xml.Serialization.XmlElement("OpenXmlImage")]
		[C1OpenXmlOnlySerializable]
		[C1OpenXmlSerialization(true, "/images")]
		[C1TypeSerialization(C1TypeSerializationEnum.None)]
		private Image _openXmlImage
		{
			get
			{
				return (Image)DataInt;
			}
			set
			{
				DataInt = value;
			}
		}

		#endregion

		/// <summary>
		/// Encodes the image in its RawFormat and gzips it unless the level is NoCompression. It
		/// also overwrites _compression with the level actually used, taken from the document or 0
		/// when there is none, so the field always matches the bytes returned. Returns null when
		/// encoding yields no stream.
		/// </summary>
		byte[] getCompressedImage(Image image)
		{
			if (this.Document != null)
			{
				this._compression = this.Document.ImageCompression;
			}
			else
			{
				this._compression = 0;
			}
			MemoryStream ms = GraphicsUtils.SaveImageToStream(image, image.RawFormat, true);
			if (ms == null)
			{
				return null;
			}
			byte[] bytes = null;
			if (this._compression == CompressionLevelEnum.NoCompression)
			{
				bytes = ms.ToArray();
			}
			else
			{
				using (MemoryStream gzipS = Utils.GzipCompress(ms, _compression))
				{
					bytes = gzipS.ToArray();
				}
			}
			ms.Dispose();
			return bytes;
		}

		Image getGzipImage(byte[] bytes)
		{
			// Level 0 means the bytes were never gzipped and can be loaded directly.
			if (this._compression == 0)
			{
				return GraphicsUtils.LoadImageFromMemory(bytes);
			}
			using (MemoryStream stream = new MemoryStream(bytes))
			{
				MemoryStream decompressedStream = Utils.GzipUncompress(stream);
				try
				{
					return Image.FromStream(decompressedStream);
				}
				catch
				{
					// A failed decode gives null, so TryGetImage reports no image instead of
					// throwing.
					return null;
				}
			}
		}

		/// <summary>
		/// Reads Data, so the dictionary fallback applies. A stored Image is returned as is with
		/// the flag false, because the caller does not own it. Bytes are decoded into a new Image
		/// with the flag true. Any other value, or a failed decode, gives null and false.
		/// </summary>
		internal void TryGetImage(out Image image , out bool isGzipImage)
		{
			image = null;
			isGzipImage = false;

			object obj = Data;
			image = obj as Image;
			if (image != null)
			{
				return;
			}
			byte[] data = obj as byte[];
			if (data != null)
			{
				image = getGzipImage(data);
				if (image != null)
				{
					isGzipImage = true;
					return;
				}
			}
		}

		internal ImageResult GetImageResult()
		{
			Image image;
			bool isGzipImage;
			TryGetImage(out image, out isGzipImage);
			return new ImageResult(image, isGzipImage);
		}

		internal class ImageResult : IDisposable
		{
			/// <summary>
			/// Shared instance with no picture; disposing it does nothing.
			/// </summary>
			public static readonly ImageResult Empty = new ImageResult(null, false);
			public Image Picture;
			public bool OwnsPicture;
			public ImageResult(Image image, bool isNewImage)
			{
				this.Picture = image;
				this.OwnsPicture = isNewImage;
			}
			public void Dispose()
			{
				// Only pictures the result owns are disposed, and clearing Picture makes a second
				// Dispose a no-op.
				if (OwnsPicture && Picture != null)
				{
					Picture.Dispose();
					Picture = null;
				}
			}
		}


		protected override object GetItemData()
		{
			if (Owner == null)
			{
				return null;
			}

			DictionaryImage item = Owner.Dictionary[ItemName] as DictionaryImage;
			if (item != null)
			{
				return item.Image;
			}

			return null;
		}

		#endregion

		#region Image property

		/// <summary>
		/// Gets or sets image data of this object. 
		/// </summary>
		public Image Image
		{
			get
			{
				Image img;
				bool isGzipImage;
				// Byte data is decoded into a new Image on every read.
				TryGetImage(out img, out isGzipImage);
				return img;
			}
			set
			{
				if (value == null)
				{
					// A null value goes through Data, which clears ItemName as well.
					this.Data = value;
					return;
				}
				var doc = this.Document;
				// True when there is no document or the document's compatibility options keep
				// images, so the object is stored uncompressed.
				if ((doc != null && doc.CompatibilityOptions.KeepImages) || doc == null)
				{
					this.Data = value;
					return;
				}
				// Stored as bytes; a null result from encoding leaves Data empty.
				this.Data = getCompressedImage(value);
			}
		}

		#endregion
	}
}
