/*
 * Holds the state shared by all form fields: flag bits, colors, font, rotation, action, tooltip
 * and two value slots. StoredValue is the raw value. OverrideValue, when non-null, takes
 * precedence through EffectiveValue and Text. Boolean options such as IsReadOnly and IsRequired
 * only set or clear their bit in Flags, which subclass constructors also extend. Rotation accepts
 * only right angles and stores them as 0, 90, 180 or 270.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using PdfAcrofieldFlags = C1.WPF.Pdf.PdfAcrofieldFlags;

abstract class FormFieldBase
{
	internal PdfAcrofieldFlags Flags;
	internal String Label;
	internal FieldBorderStyle Mode;
	internal FieldFillMode Border;
	internal Color FillColor;
	internal Color BorderTint;
	internal Color TextTint;
	internal Font TextFont;
	internal float RotationAngle;
	internal FieldAction ActionObject;
	internal String ToolTipText;

	internal object StoredValue;
	internal object OverrideValue;

	internal abstract C1.WPF.Pdf.PdfFieldType FieldType { get; }

	protected FormFieldBase()
	{
		// All three colors start as white with alpha 0, that is, fully transparent.
		FillColor = Color.FromArgb(0, 255, 255, 255);
		BorderTint = Color.FromArgb(0, 255, 255, 255);
		TextTint = Color.FromArgb(0, 255, 255, 255);
	} 
	public String Name
	{
		get
		{
			return null == Label ? String.Empty : Label;
		}

		set
		{
			this.Label = value;
		}
	}

	public object EffectiveValue
	{
		get
		{
			// The setter writes only OverrideValue, so assigning null here makes reads fall back
			// to RawValue again.
			return null != OverrideValue ? OverrideValue : RawValue;
		}

		set
		{
			this.OverrideValue = value;
		}
	}

	public virtual object RawValue
	{
		get
		{
			return StoredValue;
		}

		set
		{
			this.StoredValue = value;
		}
	}

	public Boolean IsReadOnly
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.ReadOnly);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.ReadOnly;
			else
				Flags &= ~PdfAcrofieldFlags.ReadOnly;
		}
	}

	public Boolean IsRequired
	{
		get
		{
			return 0 != (Flags & PdfAcrofieldFlags.Required);
		}

		set
		{
			if (value)
				Flags |= PdfAcrofieldFlags.Required;
			else
				Flags &= ~PdfAcrofieldFlags.Required;
		}
	}

	public FieldBorderStyle State
	{
		get
		{
			return Mode;
		}

		set
		{
			this.Mode = value;
		}
	}

	public FieldFillMode BorderValue
	{
		get
		{
			return Border;
		}

		set
		{
			this.Border = value;
		}
	}

	public Color ActiveFillColor
	{
		get
		{
			// While Mode still holds its default value, the border color is reported instead of
			// FillColor. The setter always writes FillColor, so what is read back depends on Mode.
			return default(FieldBorderStyle) == Mode ? BorderTint : FillColor;
		}

		set
		{
			this.FillColor = value;
		}
	}

	public Color BorderColor
	{
		get
		{
			return BorderTint;
		}

		set
		{
			this.BorderTint = value;
		}
	}

	public Color TextColor
	{
		get
		{
			return TextTint;
		}

		set
		{
			this.TextTint = value;
		}
	}

	public Font Font
	{
		get
		{
			return TextFont;
		}

		set
		{
			this.TextFont = value;
		}
	}

	public virtual Single Rotation
	{
		get
		{
			return RotationAngle;
		}

		set
		{
			// The value is rounded first, so 89.6 is accepted as 90, while 45 throws. Negative
			// angles map to their positive equivalent, so -90 gives 270, and ±360 gives 0.
			var angle = (Int32)Math.Round(value);
			switch (angle)
			{
			case 0:
			case  360:
			case -360:
				RotationAngle = 0f;
				break;
			case  90:
			case -270:
				RotationAngle = 90f;
				break;
			case 180:
			case -180:
				RotationAngle = 180f;
				break;
			case 270:
			case  -90:
				RotationAngle = 270f;
				break;
			default:
				throw new ArgumentOutOfRangeException(C1.WPF.Pdf.Strings.Errors.UnsupportedRotationAngle);
			}
		}
	}

	public FieldAction Action
	{
		get
		{
			return ActionObject;
		}

		set
		{
			this.ActionObject = value;
		}
	}

	/// <summary>
	/// The name of the group of fields this field belongs to, as the page recorded it.
	/// </summary>
	public String GroupName { get; set; }

	public String ToolTip
	{
		get
		{
			return null == ToolTipText ? String.Empty : ToolTipText;
		}

		set
		{
			this.ToolTipText = value;
		}
	}

	public virtual String Text
	{
		get
		{
			// A non-null override is shown through its ToString; otherwise RawText supplies the
			// text, which subclasses can translate.
			return null != OverrideValue && !(this is ToggleField) ? OverrideValue.ToString() : RawText;
		}

		set
		{
			this.OverrideValue = value;
		}
	}

	public virtual String RawText
	{
		get
		{
			// The RawText setter stores the string itself in StoredValue, so for the base class
			// RawText reads it back unchanged.
			return null != StoredValue &&  !(this is ToggleField) ? StoredValue.ToString() : String.Empty;
		}

		set
		{
			this.StoredValue = value;
		}
	}

	internal bool IsRadioGroup
	{
		get
		{
			// True only for a RadioButtonField whose Role resolves to RadioButton, which is also
			// what an unset Role resolves to for radio buttons.
			return (this is RadioButtonField) && ((RadioButtonField)this).Role == FieldRole.RadioButton;
		}
	}
}
