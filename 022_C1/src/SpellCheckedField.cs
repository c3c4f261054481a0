/*
 * The base for fields with a SpellCheck switch. It is stored inverted as the DoNotSpellCheck bit:
 * true clears that bit and false sets it.
 */
using System;

using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

abstract class SpellCheckedField : FormFieldBase
{
	public Boolean SpellCheck
	{
		get
		{
			return 0 == (Flags & PdfAcrofieldFlags.DoNotSpellCheck);
		}

		set
		{
			if (!value)
				Flags |= PdfAcrofieldFlags.DoNotSpellCheck;
			else
				Flags &= ~PdfAcrofieldFlags.DoNotSpellCheck;
		}
	}
}
