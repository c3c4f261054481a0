/*
 * A combo-box choice field: its constructor adds the Combo, Edit and Sort bits to Flags, and it
 * reports the combo field type.
 */
using System;
using Boolean = System.Boolean;
using Char = System.Char;
using MouseButtons = System.Windows.Forms.MouseButtons;
using CheckState = System.Windows.Forms.CheckState;
using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

class ListBoxField : ChoiceField
{
	public ListBoxField()
	{
		Flags |= PdfAcrofieldFlags.Combo | PdfAcrofieldFlags.Edit | PdfAcrofieldFlags.Sort;
	}

	internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.Combo;
		}
	}
}
