/// <summary>
/// A toggle field that reports the radio-button type and keeps a reference to its RadioGroup.
/// </summary>
class RadioButtonField : ToggleField
{
	internal RadioGroup Group;

	public RadioButtonField()
	{
	}

	internal override C1.WPF.Pdf.PdfFieldType FieldType
	{
		get
		{
			return C1.WPF.Pdf.PdfFieldType.RadioButton;
		}
	}
}
