/*
 * Stores the settings of one barcode and passes measuring and drawing on to a renderer object that
 * is replaced whenever Symbology changes. Width, Height, SupportsMeasure and IsLineBased are read
 * from and written to that renderer. Style is the settings object that renderer created, so both
 * last only until the next symbology change. TryDraw rescales the caller's device coordinates to
 * 300 dpi before the renderer sees them.
 */
using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Drawing.Imaging;

/// <summary>
/// Holds the caption, colours, angle and symbology for one barcode and forwards measuring and
/// drawing to the renderer picked by Symbology.
/// </summary>
internal class TextStyle
{
  internal const float DefaultAngle = 0.0f;
  internal const BarcodeSymbology DefaultSymbology = BarcodeSymbology.Composite;
  internal const bool DefaultShowText = false;

  internal const string DefaultFontName = "Courier New";
  internal const float DefaultFontSize = 8f;

  private string _text;
  private float _angle;
  private bool _showText;
  private BarcodeErrorCode _errorCode;
  private int _errorIndex;
  private BarcodeSettings _style;
  private DigitValidator _renderer;
  private Color _foreColor = DefaultForeColor;
  private Color _backColor = DefaultBackColor;
  private BarcodeSymbology _symbology = BarcodeSymbology.Composite;
  private Font _font = DefaultFont;

  public TextStyle ()
  {
    // An impossible value makes the Symbology setter's change check pass, so a renderer and style
    // exist from construction. Without it the Composite field initializer would skip creation and
    // leave _renderer null.
    _symbology = (BarcodeSymbology)(-1);
    Symbology = BarcodeSymbology.Composite;
  }

  /// <summary>
  /// Stores a failure code and position for ErrorCode and ErrorIndex until the next TryMeasure or
  /// TryDraw clears them.
  /// </summary>
  protected internal void SetError (BarcodeErrorCode error, int index)
  {
    _errorCode = error;
    _errorIndex = index;
  }

  internal bool SupportsMeasure
  {
    get
    {
      return _renderer.SupportsMeasure;
    }
  }
  internal bool IsLineBased
  {
    get
    {
      return _renderer.IsLineBased;
    }
  }
  internal float Width
  {
    set
    {
      _renderer.Width = value;
    }
    get
    {
      return _renderer.Width;
    }
  }
  internal float Height
  {
    set
    {
      _renderer.Height = value;
    }
    get
    {
      return _renderer.Height;
    }
  }

  /// <summary>
  /// ErrorCode and ErrorIndex are reset on every call so they only describe the latest measure or draw.
  /// </summary>
  public bool TryMeasure (out SizeF size)
  {
    _errorCode = BarcodeErrorCode.None;
    _errorIndex = -1;
    return _renderer.TryMeasure (out size);
  }

  public bool TryDraw (Graphics g, float x, float y)
  {
    _errorCode = BarcodeErrorCode.None;
    _errorIndex = -1;

    // convert position - we use 300 dpi internally
    x = x / g.DpiX * 300;
    y = y / g.DpiY * 300;

    return _renderer.TryDraw (g, x, y);
  }

  public Image RenderMetafile (Graphics g, EmfType emfType)
  {
    SizeF size;
    if (!TryMeasure (out size))
    {
      return null;
    }

    // The measured size is in 300-dpi units, so it is scaled to device pixels and padded by one: a
    // width of 600 on a 96-dpi device gives 600*96/300 = 192, plus 1 = 193.
    Rectangle rect = new Rectangle (0, 0, (int)(size.Width * g.DpiX / 300) + 1, (int)(size.Height * g.DpiY / 300) + 1);
    Metafile mf = new Metafile (g.GetHdc (), rect, MetafileFrameUnit.Pixel, emfType);
    // The device context is only needed as the metafile's reference, and the Graphics cannot draw
    // while its HDC is held.
    g.ReleaseHdc ();

    using (Graphics gMf = Graphics.FromImage (mf))
    {
      TryDraw (gMf, 0, 0);
    }

    return mf;
  }

  public Bitmap RenderBitmap (Graphics g, EmfType emfType)
  {
    Image mf = RenderMetafile (g, emfType);
    if (mf == null)
    {
      return null;
    }

    // The metafile is disposed once the bitmap copies its pixels, and the bitmap takes the device
    // resolution so its physical size matches.
    using (mf)
    {
      Bitmap bmp = new Bitmap (mf);
      bmp.SetResolution (g.DpiX, g.DpiY);
      return bmp;
    }
  }

  public BarcodeErrorCode ErrorCode
  {
    get
    {
      return _errorCode;
    }
  }

  public int ErrorIndex
  {
    get
    {
      return _errorIndex;
    }
  }

  public string Text
  {
    get
    {
      return _text;
    }
    set
    {
      _text = value;
    }
  }

  public float Angle
  {
    get
    {
      return _angle;
    }
    set
    {
      _angle = value;
    }
  }

  public bool IsRotated
  {
    get
    {
      // Whole turns count as unrotated: 360 or 720 give 0, while -90 gives 90 and counts as
      // rotated. Anything under 0.01 degree is treated as zero.
      return Math.Abs (_angle % 360f) >= 0.01;
    }
  }

  public Color ForeColor
  {
    get
    {
      return _foreColor;
    }
    set
    {
      _foreColor = value;
    }
  }

  public Color BackColor
  {
    get
    {
      return _backColor;
    }
    set
    {
      _backColor = value;
    }
  }

  public BarcodeSymbology Symbology
  {
    get
    {
      return _symbology;
    }
    set
    {
      if (_symbology != value)
      {
        _symbology = value;

        // Each symbology gets a new renderer and a new style, so style settings are lost when
        // Symbology changes.
        switch (_symbology)
        {
          case BarcodeSymbology.Composite:
            _renderer = new CompositeBarcodeBase (this);
            break;
          case BarcodeSymbology.Code39:
            _renderer = new Code39Barcode (this);
            break;
          case BarcodeSymbology.Code93:
            _renderer = new Code93Barcode (this);
            break;
          case BarcodeSymbology.Codabar:
            _renderer = new CodabarBarcode (this);
            break;
          case BarcodeSymbology.Ean13:
            _renderer = new Ean13Barcode (this);
            break;
          case BarcodeSymbology.Ean8:
            _renderer = new Ean8Barcode (this);
            break;
          case BarcodeSymbology.Interleaved2Of5:
            _renderer = new Interleaved2Of5Barcode (this);
            break;
          case BarcodeSymbology.Standard2Of5:
            _renderer = new Standard2Of5Barcode (this);
            break;
          case BarcodeSymbology.UpcA:
            _renderer = new UpcABarcode (this);
            break;
          case BarcodeSymbology.UpcE:
            _renderer = new UpcEBarcode (this);
            break;
          case BarcodeSymbology.Gs1128:
            _renderer = new Gs1128Barcode (this);
            break;

          default:
            // Values without a renderer throw after _symbology is already assigned, and the
            // previous renderer and style stay in place.
            throw new ArgumentException ();
        }

        // The new renderer supplies the object exposed through Style, so its type depends on the
        // chosen symbology.
        _style = _renderer.CreateStyle ();
      }
    }
  }

  public  bool ShowText
  {
    get
    {
      return _showText;
    }
    set
    {
      _showText = value;
    }
  }

  public Font Font
  {
    get
    {
      return _font;
    }
    set
    {
      _font = value;
    }
  }

  [TypeConverter (typeof (ExpandableObjectConverter))]
  public BarcodeSettings Style
  {
    get
    {
      return _style;
    }
  }

  internal static readonly Color DefaultForeColor = Color.Black;
  internal static readonly Color DefaultBackColor = Color.Transparent;
  internal static readonly Font DefaultFont = new Font (DefaultFontName, DefaultFontSize);
}
