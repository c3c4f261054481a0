/*
 * A text-entry field whose options live in Flags. Multiline, Password and FileSelect set or clear
 * their own bits directly. Scrollable is stored inverted through DoNotScroll. Alignment starts at
 * Near. MaxLength is a plain integer that starts at 0 and is stored as given, without checks. The
 * field reports the text field type.
 */
using System;
using System.Drawing;
using Double = System.Double;
using Font = System.Drawing.Font;
using Size = System.Drawing.Size;
using Boolean = System.Boolean;
using Char = System.Char;
using MouseButtons = System.Windows.Forms.MouseButtons;
using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

class TextFormField : SpellCheckedField
{
	internal StringAlignment Alignment;
	private int maxLength;

	public TextFormField()
	{
		Alignment = StringAlignment.Near;
	}

	public Boolean Multiline
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.Multiline);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.Multiline;
			else
				Flags &= ~PdfAcrofieldFlags.Multiline;
		}
	}

	public Boolean Password
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.Password);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.Password;
			else
				Flags &= ~PdfAcrofieldFlags.Password;
		}
	}

	public Boolean FileSelect
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.FileSelect);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.FileSelect;
			else
				Flags &= ~PdfAcrofieldFlags.FileSelect;
		}
	}

	public Boolean Scrollable
	{
		get
		{
			// Scrolling is on unless the DoNotScroll bit is set, so a fresh field with no flags
			// reads as scrollable.
			return 0 == (Flags & PdfAcrofieldFlags.DoNotScroll);
		}

		set
		{
			if (!value)
				Flags |= PdfAcrofieldFlags.DoNotScroll;
			else
				Flags &= ~PdfAcrofieldFlags.DoNotScroll;
		}
	}

	public StringAlignment TextAlignment
	{
		get
		{
			return Alignment;
		}

		set
		{
			this.Alignment = value;
		}
	}

	public int MaxLength
	{
		get
		{
			return maxLength;
		}

		set
		{
			// The value is stored without range checks; the default of 0 is kept until this setter
			// is called.
			this.maxLength = value;
		}
	}

	internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.Text;
		}
	}
}
