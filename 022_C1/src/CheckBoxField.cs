/// <summary>
/// A toggle field that reports the check-box field type; ToggleField.Role infers CheckBox for it
/// when no role is set.
/// </summary>
class CheckBoxField : ToggleField
{
	 public CheckBoxField()
	{
	}

	 internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.CheckBox;
		}
	 }
}
