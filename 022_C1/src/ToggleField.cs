/*
 * Toggle fields keep their checked state as a Boolean in OverrideValue, and Text reports it as
 * "Yes" or "Off". Setting Text writes OverrideValue, while setting RawText writes StoredValue.
 * Both setters treat only "Yes" or "True" as checked. Role falls back to a value inferred from the
 * subclass when none has been set.
 */
using System;

abstract class ToggleField : FormFieldBase
{
	private FieldRole role;

	public FieldRole Role
	{
		get
		{
			// An explicitly set role wins; otherwise radio buttons and check boxes report their
			// own kind, and other subclasses report the default.
			return default(FieldRole) != role ? role : // return correct property value 
				this is RadioButtonField ? FieldRole.RadioButton : // case the control is Radio button
				 this is CheckBoxField ? FieldRole.CheckBox : // case the control is Check box 
				 default(FieldRole);
		}

		set
		{
			this.role = value;
		}
	}

	public Boolean IsChecked
	{
		get
		{
			return OverrideValue is Boolean && (Boolean)this.OverrideValue;
		}

		set
		{
			this.OverrideValue = value;
		}
	}

	public override String Text
	{
		get
		{
			return OverrideValue is Boolean && (Boolean)OverrideValue ? "Yes" : "Off";
		}

		set
		{
			// The match is exact and case-sensitive, so "yes", "true" or null all store false.
			this.OverrideValue = null != value && (value.Equals("Yes") || value.Equals("True"));
		}
	}

	public override String RawText
	{
		get
		{
			return OverrideValue is Boolean && (Boolean)OverrideValue ? "Yes" : "Off";
		}

		set
		{
			this.StoredValue = null != value && (value.Equals("Yes") || value.Equals("True"));
		}
	}
}
