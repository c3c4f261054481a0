/*
 * Measures and draws line barcodes from a pattern string in which each character is one bar or
 * gap. Style classes are layered alongside matching renderer bases: each base overrides
 * CreateStyle to return its style class and re-exposes Style cast to that class. CharWidth, Height
 * and WidthScale then feed GetCharWidth and GetCharHeight. TryMeasure adds up character widths,
 * takes the tallest character and widens the box for rotation. TryDraw works in 1/300-inch
 * Document units, fills the background, optionally prints the caption, then steps along the
 * pattern filling bars.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class CharWidthStyle : BarcodeSettings
{
  internal const float DefaultWidth = 3.125f;

  private float _charWidth = DefaultWidth;

  public CharWidthStyle ()
  {
    // The virtual call lets a subclass supply its own default, and it runs before any subclass
    // constructor body.
    _charWidth = GetDefaultWidth ();
  }

  protected virtual float GetDefaultWidth ()
  {
    return DefaultWidth;
  }

  public float CharWidth
  {
    set
    {
      _charWidth = value;
    }
    get
    {
      return _charWidth;
    }
  }
}

internal abstract class TextRendererBase : DigitValidator
{
  protected static readonly StringFormat TextFormat;

  protected abstract string GetText ();

  protected abstract float GetCharHeight (char ch);

  static TextRendererBase ()
  {
    TextFormat = new StringFormat (StringFormat.GenericTypographic);
    TextFormat.FormatFlags |= StringFormatFlags.NoWrap;
  }

  public TextRendererBase (TextStyle style) : base (style)
  {
  }

  private SizeF MeasureText (string text)
  {
    SizeF size = SizeF.Empty;

    foreach (char theChar in text)
    {
      size.Width += GetCharWidth (theChar);
      // Width accumulates while height is the maximum, so an empty pattern measures zero by zero.
      size.Height = Math.Max (size.Height, GetCharHeight (theChar));
    }

    return size;
  }

  private void GetRotation (out float degree, out float sin, out float cos)
  {
    degree = NormalizeDegree (Angle);
    // Absolute values keep the rotated bounding box positive in every quadrant.
    float angle = (float)(Math.PI * degree / 180);
    sin = Math.Abs ((float)Math.Sin (angle));
    cos = Math.Abs ((float)Math.Cos (angle));
  }

  // normalize a degree to (0, 360]
  private static float NormalizeDegree (float degree)
  {
    float normalizedDegree = degree % 360;

    // C# 的 mode运算，对于小于 0 的数，是返回负数

    if (normalizedDegree < 0)
    {
      normalizedDegree = degree + 360;
    }

    // An Angle of 90 returns 270 and 0 returns 360, so the rotation applied in TryDraw turns
    // opposite to a positive Angle.
    return 360.0f - normalizedDegree;
  }

  /// <summary>
  /// Rewrites a narrow/wide pattern into alternating bars and gaps by position. Even indexes become
  /// bars ('n' narrow, 'w' wide) and odd indexes gaps ('s' narrow, 'd' wide), and any character
  /// other than 'n' counts as wide: "nwn" becomes "ndn".
  /// </summary>
  protected string AlternateStrokes (string text)
  {
    // create you string
    StringBuilder gmwgStr = new StringBuilder (text.Length);
    for (int i = 0; i < text.Length; i++)
    {
      if (text[i] == 'n')
      {
        gmwgStr.Append (i % 2 == 0 ? 'n' : 's');
      }
      else
      {
        gmwgStr.Append (i % 2 == 0 ? 'w' : 'd');
      }
    }

    return gmwgStr.ToString ();
  }

  protected internal override BarcodeSettings CreateStyle ()
  {
    return new CharWidthStyle ();
  }


  protected virtual float GetCharWidth (char ch)
  {
    switch (ch)
    {
      // Only narrow elements are sized here; any other character throws unless a subclass such as
      // WidthScaleRendererBase handles it first.
      case 'N':
      case 'n':
      case 's':
        return Style.CharWidth;
    }

    throw new ArgumentException ();
  } 

  protected virtual void DrawChar (Graphics g, Brush fg, char ch, ref float x, float y)
  {
    float width = GetCharWidth (ch);
    float height = GetCharHeight (ch);

    // Only bars are painted; gaps just advance x and leave the background fill visible.
    if (ch == 'n' || ch == 'w')
    {
      g.FillRectangle (fg, x, y, width, height);
    }

    // advance pos
    x += width;
  }

  protected void DrawTextBox (Graphics g, Brush fg, string text, float x, float y, float w, float h, float margin)
  {
    SizeF size = g.MeasureString (text, Font, PointF.Empty, TextFormat);
    size.Width += margin;    // we expand right to leave some marign. since we afraid that the glyph don't be filled all
    RectangleF rect = RectangleF.Empty;

    // The caption is clamped to the box when too wide, otherwise centred: w = 200 and a measured
    // width of 88 plus the margin of 12 give rect.X = x + 50.
    if (w < size.Width)
    {
      rect.X = x;
      rect.Width = w;
    }
    else
    {
      rect.X = x + (w - size.Width) / 2;
      rect.Width = size.Width;
    }

    if (h < size.Height)
    {
      rect.Y = y;
      rect.Height = h;
    }
    else
    {
      // Text that fits vertically sits at the bottom of the box.
      rect.Y = y + h - size.Height;
      rect.Height = size.Height;
    }

    // The caption is drawn before its rectangle, grown by 2 units, is excluded from the clip, so
    // later bar fills skip it and leave the text readable.
    g.DrawString (text, Font, fg, rect.X, rect.Y, TextFormat);

    // avoid over draw
    g.ExcludeClip (new Rectangle ((int)rect.X, (int)rect.Y, (int) rect.Width + 2, (int)rect.Height + 2));
  }

  protected virtual void DrawText (Graphics g, Brush fg, float x, float y, SizeF size, string text)
  {
    DrawTextBox (g, fg, Text, x, y, size.Width, size.Height, 12f);
  }

  public override bool TryMeasure (out SizeF size)
  {
    size = SizeF.Empty;
    String text = GetText ();

    if (text == null)
    {
      return false;
    }

    size = MeasureText (text);

    // Deal with Angle rotate. 
    if (Angle != 0f)     // if not default angle, recalc them..
    {
      float degree, sin, cos;
      GetRotation (out degree, out sin, out cos);

      // Bounding box of the rotated rectangle: at 90 degrees sin is 1 and cos 0, so width and
      // height swap.
      size = new SizeF (size.Width * cos + size.Height * sin, 
        size.Width * sin + size.Height * cos);
    }

    return true;
  }

  public override bool TryDraw (Graphics g, float x, float y)
  {
    string text = GetText ();

    if (text == null)
    {
      return false;
    }

    // Calc request size
    SizeF size = MeasureText (text);

    // switch the measure unit
    GraphicsUnit oldPageUnit = g.PageUnit;
    // Document units are 1/300 inch, matching the 300-dpi coordinates TextStyle.TryDraw passes in.
    g.PageUnit = GraphicsUnit.Document;

    Matrix saveTransform = null;
    Matrix RotatorTransform = null;
    try
    {
      if (Angle != 0f)
      {
        saveTransform = g.Transform;
        RotatorTransform = new Matrix ();

        float degree, sin, cos;
        GetRotation (out degree, out sin, out cos);

        // calc offset for rotatoring
        if (degree <= 90)
        {
          // Each quadrant translates by the amount that keeps the rotated box's top-left corner at
          // x, y.
          RotatorTransform.Translate (x + size.Height * sin, y);
        }
        else if (degree <= 180)
        {
          RotatorTransform.Translate (x + size.Width * cos + size.Height * sin,
            y + size.Height * cos);
        }
        else if (degree <= 270)
        {
          RotatorTransform.Translate (x + size.Width * cos,
            y + size.Width * sin + size.Height * cos);
        }
        else
        {
          RotatorTransform.Translate (x, y + size.Width * sin);
        }

        // rotatering by degree
        RotatorTransform.Rotate (degree);

        // set matirx
        g.Transform = RotatorTransform;

        // The position now lives in the transform, so drawing continues from the rotated origin.
        x = y = 0;    // reset x/y
      }

      using (SolidBrush bg = new SolidBrush (BackColor))
      {
        // The background covers the unrotated pattern size and turns with the bars under the
        // transform.
        g.FillRectangle (bg, x, y, size.Width, size.Height);
      }

      using (SolidBrush fg = new SolidBrush (ForeColor))
      {
        if (ShowText)
        {
          DrawText (g, fg, x, y, size, text);
        }

        foreach (char ch in text)
        {
          DrawChar (g, fg, ch, ref x, y);
        }
      }
    }
    finally
    {
      // restore Measurement unit
      g.PageUnit = oldPageUnit;

      if (saveTransform != null)
      {
        // Restoring in finally keeps the caller's page unit and transform even when drawing
        // throws.
        g.Transform = saveTransform;
        saveTransform.Dispose ();
      }

      if (RotatorTransform != null)
      {
        RotatorTransform.Dispose ();
      }
    }

    return true;
  }

  public new CharWidthStyle Style
  {
    get
    {
      return (CharWidthStyle)base.Style;
    }
  }
}

internal class HeightStyle : CharWidthStyle
{
  internal const float DefaultHeight = 125f;

  public float Height
  {
    set
    {
      _height = value;
    }
    get
    {
      return _height;
    }
  }
  private float _height = DefaultHeight;

  public HeightStyle () : base () {}
}

internal abstract class HeightRendererBase : TextRendererBase
{
  public HeightRendererBase (TextStyle style) : base (style) {}

  protected internal override BarcodeSettings CreateStyle ()
  {
    return new HeightStyle ();
  }

  protected override float GetCharHeight (char ch)
  { 
    // Every element has the same height, Style.Height, which is 125 by default.
    return Style.Height;
  }

  public new HeightStyle Style
  {
    get
    {
      return (HeightStyle)base.Style;
    }
  }

  public override bool IsLineBased
  {
    get
    {
      return true;
    }
  }

  /// <summary>
  /// Forwarding to the style makes TextStyle.Height read and write the same HeightStyle value.
  /// </summary>
  public override float Height
  {
    get
    {
      return Style.Height;
    }
    set
    {
      Style.Height = value;
    }
  }
}

internal class WidthScaleStyle : HeightStyle
{
  internal const float DefaultWidthScale = 2f;

  public float WidthScale
  {
    set
    {
      _widthScale = value;
    }
    get
    {
      return _widthScale;
    }
  }
  private float _widthScale = DefaultWidthScale;

  public WidthScaleStyle ()
  {
  }
}

internal abstract class WidthScaleRendererBase : HeightRendererBase
{
  public WidthScaleRendererBase (TextStyle style) : base (style) {}

  protected internal override BarcodeSettings CreateStyle ()
  {
    return new WidthScaleStyle ();
  }

  protected override float GetCharWidth (char ch)
  {
    switch (ch)
    {
      case 'W':
      case 'd':
      case 'w':
        // Wide elements are CharWidth times WidthScale: with the defaults, 3.125 * 2 = 6.25 units,
        // against 3.125 for narrow ones.
        return Style.CharWidth * Style.WidthScale;
    }
   
    return base.GetCharWidth (ch);
  } 

  public new WidthScaleStyle Style
  {
    get
    {
      return (WidthScaleStyle)base.Style;
    }
  }
}
