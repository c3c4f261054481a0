/*
 * Collects PdfObject entries for one PdfWriter; Reset empties the list and zeroes the separate
 * ObjectCount field.
 */
using System.Collections.ObjectModel;
using C1.WPF.Pdf;

internal class PdfObjectList : Collection<PdfObject>
{
	internal PdfObjectList(PdfWriter writer)
	{
		this.Writer = writer;
	}

	public void Reset()
	{
		base.Clear();
		this.ObjectCount = 0;
	}

	internal PdfWriter Writer;

	internal int ObjectCount;
}
