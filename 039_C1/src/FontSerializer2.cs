/*
 * Provides extension methods that write and read an ElementSize and a FontHolder. The ElementSize
 * goes through a small wrapper that stores its SizeType and Value as two named properties. The
 * FontHolder is written only while it has a current font.
 */
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport;
using C1.Chart;

static partial class FontSerializer2
{
	public static void WriteElementSize(this C1WriterBase _this, string name, ElementSize value)
	{
		if (value == null)
		{
			// A null size is still written, as a null object, so that ReadElementSize can restore
			// null.
			_this.WriteObject(name, (IC1Serializable)null, false, false);
			return;
		}

		_this.WriteObject(name, (IC1Serializable)new ElementSizeSerializer(value), false, false);
	}

	/// <summary>
	/// A non-null value keeps its reference, which is the instance the wrapper passed to ReadObject
	/// holds. A null value takes the Size of the wrapper that is returned.
	/// </summary>
	public static void ReadElementSize(this C1ReaderBase _this, ref ElementSize value)
	{
		var eh = new ElementSizeSerializer(value);
		// A null result means a null size was stored, so value becomes null.
		eh = (ElementSizeSerializer)_this.ReadObject(eh, null);
		if (eh == null)
		{
			value = null;
			return;
		}
		if (value == null)
			value = eh.Size;
	}

	class ElementSizeSerializer : IC1Serializable
	{
		const string ProductSizeTypeSerializeId = "SizeType";
		const string ValueSerializeId = "Value";

		public ElementSize Size;

		public ElementSizeSerializer(ElementSize size)
		{
			// A null size gets a fresh ElementSize so that Deserialize has an object to fill.
			Size = size == null ? new ElementSize() : size;
		}

		public void Deserialize(C1ReaderBase _this)
		{
			while (_this.ReadProp())
			{
				// Property names other than these two ids match no case and are passed over.
				switch (_this.PropName)
				{
					case ProductSizeTypeSerializeId:
						Size.SizeType = _this.ReadEnum<ElementSizeType>();
						break;

					case ValueSerializeId:
						Size.Value = _this.ReadDouble();
						break;
				}
			}
		}

		public void ReadProp(C1ReaderBase reader)
		{
		}

		public void Serialize(C1WriterBase _this)
		{
			_this.WriteEnum<ElementSizeType>(ProductSizeTypeSerializeId, Size.SizeType);
			_this.WriteDouble(ValueSerializeId, Size.Value);
		}
	}

	public static void WriteFontHolder(this C1WriterBase _this, string name, FontHolder value)
	{
		// A holder with no current font writes nothing at all under this name.
		if (value.CurrentFont != null)
		{
			_this.WriteObject(name, (IC1Serializable)value, false, false);
		}
	}

	public static void ReadFontHolder(this C1ReaderBase _this, FontHolder value)
	{
		_this.ReadObject(value, null);
	}
}
