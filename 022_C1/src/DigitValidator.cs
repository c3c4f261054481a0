using System.Drawing;

/// <summary>
/// Base of the barcode renderers. It reads caption, colours, angle and style from the TextStyle that
/// owns it, and holds the digit checks the numeric symbologies share.
/// </summary>
internal abstract class DigitValidator
{
  private readonly TextStyle _owner;
  private float _width;
  private float _height;

  protected DigitValidator (TextStyle style)
  {
    _owner = style;
  }

  /// <summary>
  /// True when the characters from start to start + count exist and are all ASCII digits; the text
  /// may be longer.
  /// </summary>
  internal static bool Is_Numeric_Text (string text, int start, int count)
  {
    if (text == null || start < 0 || text.Length < start + count)
    {
      return false;
    }
    for (int i = start; i < start + count; i++)
    {
      if (text[i] < '0' || text[i] > '9')
      {
        return false;
      }
    }
    return true;
  }

  /// <summary>
  /// True when the text holds exactly start + count characters and the counted ones are all digits.
  /// </summary>
  internal static bool Is_Check_Number_Bits_Correct (string text, int start, int count)
  {
    return text != null && text.Length == start + count && Is_Numeric_Text (text, start, count);
  }

  protected internal abstract BarcodeSettings CreateStyle ();

  public abstract bool TryMeasure (out SizeF size);

  public abstract bool TryDraw (Graphics g, float x, float y);

  public virtual bool SupportsMeasure
  {
    get
    {
      return true;
    }
  }

  public virtual bool IsLineBased
  {
    get
    {
      return false;
    }
  }

  public virtual float Width
  {
    get
    {
      return _width;
    }
    set
    {
      _width = value;
    }
  }

  public virtual float Height
  {
    get
    {
      return _height;
    }
    set
    {
      _height = value;
    }
  }

  protected void SetError (BarcodeErrorCode error, int index)
  {
    _owner.SetError (error, index);
  }

  public BarcodeSettings Style
  {
    get
    {
      return _owner.Style;
    }
  }

  public string Text
  {
    get
    {
      return _owner.Text;
    }
  }

  public float Angle
  {
    get
    {
      return _owner.Angle;
    }
  }

  public Color ForeColor
  {
    get
    {
      return _owner.ForeColor;
    }
  }

  public Color BackColor
  {
    get
    {
      return _owner.BackColor;
    }
  }

  public bool ShowText
  {
    get
    {
      return _owner.ShowText;
    }
  }

  public Font Font
  {
    get
    {
      return _owner.Font;
    }
  }
}
