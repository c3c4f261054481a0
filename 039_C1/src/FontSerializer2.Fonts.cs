using C1.WPF.Document.Serialization;
using C1.WPF.FlexReport;

static partial class FontSerializer2
{
	/// <summary>
	/// Writes a font holder's own font; a holder that only follows its parent's font writes nothing.
	/// </summary>
	public static void WriteFont(this C1WriterBase _this, string name, FontHolder font)
	{
		if (font != null && font.ShouldSerialize())
		{
			_this.WriteObject(name, font);
		}
	}

	/// <summary>
	/// Reads a font into an existing font holder.
	/// </summary>
	public static void ReadFont(this C1ReaderBase _this, FontHolder font)
	{
		_this.ReadObject(font);
	}
}
