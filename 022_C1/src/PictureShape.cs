using System.Drawing;
using System.Collections;
using System;
using System.Collections.Generic;
using C1.C1Excel;

/// <summary>
/// PictureFrame shape class
/// </summary>
internal class PictureShape : ShapeBase {
    PictureColorMode _colorMode;
    string _title;
    string _description;
    Color _lineColor;
    float _brightnessRatio;
    float _contrastRatio;
    internal Image image;
    internal float cropLeftRatio;
    internal float cropTopRatio;
    internal float cropRightRatio;
    internal float cropBottomRatio;

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class and associates one specific
    /// picture with it.
    /// </summary>
    /// <param name="img">Internal data part of new shape</param>
    /// <param name="offsetX">X-axis position in document, in twips</param>
    /// <param name="offsetY">Y-axis position in document, in twips</param>
    public PictureShape(Image img, int offsetX, int offsetY) : this(null, img, offsetX, offsetY, -1, -1) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class and associates one specific
    /// picture with it.
    /// </summary>
    /// <param name="img">Internal data part of new shape</param>
    /// <param name="offsetX">X-axis position in document, in twips</param>
    /// <param name="offsetY">Y-axis position in document, in twips</param>
    /// <param name="width">Width to scale image to, or -1 to use the default width</param>
    /// <param name="height">Height to scale image to, or -1 to use the default height</param>
    public PictureShape(Image img, int offsetX, int offsetY, int width, int height) : this(null, img, offsetX, offsetY, width, height) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class and associates one specific
    /// picture with it, placed in the specified rectangle.
    /// </summary>
    /// <param name="img">Internal data part of new shape</param>
    /// <param name="rect">Position and size in document, in twips</param>
    public PictureShape(Image img, Rectangle rect) : this(null, img, rect.X, rect.Y, rect.Width, rect.Height) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class and associates one specific
    /// picture with it.
    /// </summary>
    /// <param name="img">Internal data part of new shape</param>
    public PictureShape(Image img) : this(null, img, 0, 0, -1, -1) {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class and associates one specific
    /// picture with it and aligns the picture in the specified position.
    /// In <see cref="PictureSizeMode"/>.Stretch mode uses the image directly.
    /// </summary>
    /// <param name="img">Internal data part of new shape</param>
    /// <param name="size">Size of Shape.</param>
    /// <param name="align">Specified position of the image</param>
    /// <param name="method">Align image method</param>
    public PictureShape(Image img, Size size, ContentAlignment align, PictureSizeMode method)
        : this(null, img, 0, 0, -1, -1) {

        // Natural size of the picture in twips, taken from its pixel size and resolution.
        Size s = GetImageSize(img);
        switch (method) {
            case PictureSizeMode.Stretch:
                s = size;
                break;
            case PictureSizeMode.Contain:
                // Contain scales by the smaller ratio so the whole image fits. For example, a
                // 2000x1000 image in a 1000x1000 area gives sc 0.5 and a result of 1000x500.
                float sc = Math.Min((float)size.Width / (float)s.Width, (float)size.Height / (float)s.Height);
                s.Width = (int)Math.Round(s.Width * sc);
                s.Height = (int)Math.Round(s.Height * sc);
                break;
            // Cover keeps the natural size. Any part outside the area is cropped further down.
            case PictureSizeMode.Cover:
                break;
        }

        Rectangle r = new Rectangle(Point.Empty, s);
        switch (align) {
            case ContentAlignment.BottomLeft:
            case ContentAlignment.BottomCenter:
            case ContentAlignment.BottomRight:
                // The vertical and horizontal offsets are applied in two separate switches, so
                // each alignment moves on both axes independently.
                r.Offset(0, size.Height - s.Height);
                break;
            case ContentAlignment.MiddleLeft:
            case ContentAlignment.MiddleCenter:
            case ContentAlignment.MiddleRight:
                r.Offset(0, (size.Height - s.Height) / 2);
                break;
        }
        switch (align) {
            case ContentAlignment.TopRight:
            case ContentAlignment.MiddleRight:
            case ContentAlignment.BottomRight:
                r.Offset(size.Width - s.Width, 0);
                break;
            case ContentAlignment.TopCenter:
            case ContentAlignment.MiddleCenter:
            case ContentAlignment.BottomCenter:
                r.Offset((size.Width - s.Width) / 2, 0);
                break;
        }

        // When the image overflows the area, each edge sticks out by a crop amount, and the
        // rectangle is clipped back to 0..size.
        if (method == PictureSizeMode.Cover) {
            if (r.Y < 0) {
                // This must run before r.Y is reset, because the overflow amount is taken from the
                // negative offset.
                CropTop = -r.Y;
                r.Height += r.Y;
                r.Y = 0;
            }
            if (r.X < 0) {
                CropLeft = -r.X;
                r.Width += r.X;
                r.X = 0;
            }
            if (r.Right > size.Width) {
                CropRight = r.Right - size.Width;
                r.Width = size.Width - r.X;
            }
            if (r.Bottom > size.Height) {
                CropBottom = r.Bottom - size.Height;
                r.Height = size.Height - r.Y;
            }
        }

        Bounds = r;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PictureShape"/> class.
    /// </summary>
    /// <param name="sheet">Worksheet the shape belongs to.</param>
    /// <param name="img">Internal data part of new shape</param>
    /// <param name="offsetX">X-axis position in document, in twips</param>
    /// <param name="offsetY">Y-axis position in document, in twips</param>
    /// <param name="width">Width, in twips</param>
    /// <param name="height">Height, in twips</param>
    public PictureShape(Worksheet sheet, Image img, int offsetX, int offsetY,
        int width, int height) : this(sheet, img) {
        // A negative width or height is replaced by the image's natural size in twips. A null
        // image keeps the negative values in Bounds.
        if (img != null) {
            if (width < 0 || height < 0) {
                var size = GetImageSize(img);
                if (width < 0) {
                    width = size.Width;
                }
                if (height < 0) {
                    height = size.Height;
                }
            }
        }
        Bounds = new Rectangle(offsetX, offsetY, width, height);
    }

    internal PictureShape(Worksheet sheet) : base(sheet) {
        _lineColor = Color.Empty;
        // 0.5 is the neutral value for both ratios, and WriteOptions omits a ratio equal to it.
        _brightnessRatio = 0.5f;
        _contrastRatio = 0.5f;
    }

    internal PictureShape(Worksheet sheet, Image img) :
        this(sheet) {
        image = img;
    }

    /// <summary>
    /// Gets whether this <see cref="PictureShape"/> instance has no picture.
    /// </summary>
    public override bool IsVisible {
        // True when no picture is attached; ShapeCollection.Insert rejects such a shape.
        get { return image == null; }
    }

    /// <summary>
    /// Gets (if applicable) the main picture of this shape.
    /// </summary>
    public Image Image {
        get { return image; }
    }

    /// <summary>
    /// Gets or sets the color mode of the picture.
    /// </summary>
    public PictureColorMode ColorMode {
        get { return _colorMode; }
        set { _colorMode = value; }
    }

    /// <summary>
    /// Gets or sets the brightness of the picture ranges form 0.0 to 1.0.
    /// </summary>
    public float BrightnessRatio {
        get { return _brightnessRatio; }
        set {
            // Out-of-range values are clamped to 0..1 rather than rejected.
            _brightnessRatio = Math.Max(0.0f, Math.Min(1.0f, value));
        }
    }

    /// <summary>
    /// Gets or sets the contrast of the picture ranges form 0.0 to 1.0.
    /// </summary>
    public float ContrastRatio {
        get { return _contrastRatio; }
        set {
            _contrastRatio = Math.Max(0.0f, Math.Min(1.0f, value));
        }
    }

    /// <summary>
    /// Gets or sets the (Brightness - 0.5) x 200
    /// </summary>
    public float Brightness { get { return (_brightnessRatio - 0.5f) * 200; } set { BrightnessRatio = value / 200 + 0.5f; } }

    /// <summary>
    /// Gets or sets the (Contrast - 0.5) x 200
    /// </summary>
    public float Contrast { get { return (_contrastRatio - 0.5f) * 200; } set { ContrastRatio = value / 200 + 0.5f; } }

    /// <summary>
    /// Gets or sets the recolor color.
    /// </summary>
    public Color LineColor {
        get { return _lineColor; }
        set { _lineColor = value; }
    }

    /// <summary>
    /// Gets or sets the left cut.
    /// </summary>
    public int CropLeft {
        // Stored as a fraction of DisplaySize, clamped above at 1. The division is in float
        // because Width is a float. The getter rounds, so reading back may differ by one twip.
        set { cropLeftRatio = (float)Math.Min(1.0f, value / DisplaySize.Width); }
        get { return (int)Math.Round(cropLeftRatio * DisplaySize.Width); }
    }

    /// <summary>
    /// Gets or sets the right cut.
    /// </summary>
    public int CropRight {
        set { cropRightRatio = (float)Math.Min(1.0f, value / DisplaySize.Width); }
        get { return (int)Math.Round(cropRightRatio * DisplaySize.Width); }
    }

    /// <summary>
    /// Gets or sets the top cut.
    /// </summary>
    public int CropTop {
        set { cropTopRatio = (float)Math.Min(1.0f, value / DisplaySize.Height); }
        get { return (int)Math.Round(cropTopRatio * DisplaySize.Height); }
    }

    /// <summary>
    /// Gets or sets the bottom cut.
    /// </summary>
    public int CropBottom {
        set { cropBottomRatio = (float)Math.Min(1.0f, value / DisplaySize.Height); }
        get { return (int)Math.Round(cropBottomRatio * DisplaySize.Height); }
    }

    /// <summary>
    /// Gets the physical image size.
    /// </summary>
    public SizeF DisplaySize {
        get {
            if (image == null)
                return Bounds.Size;
            return GetImageSize(image);
        }
    }

    /// <summary>
    /// Gets or sets the title of the picture.
    /// </summary>
    public string Title {
        get {
            if (_title == null) return string.Empty;
            return _title;
        }
        set { _title = value; }
    }

    /// <summary>
    /// Gets or sets the description of the picture.
    /// </summary>
    public string Description {
        get {
            if (_description == null) return string.Empty;
            return _description;
        }
        set { _description = value; }
    }

    internal override ShapeType Kind {
        get { return ShapeType.PictureFrame; }
    }

    internal override AnchorType Anchor {
        get { return AnchorType.Picture; }
    }

    internal override bool IsGroup {
        get { return false; }
    }

    protected internal override IDictionary ReadOptions(IDictionary data) {
        Dictionary<ushort, int> processed = new Dictionary<ushort, int>();

        // process known records
        data = base.ReadOptions(data);
        foreach (ushort key in data.Keys) {
            int val = (int)data[key];
            // The top two bits of the key are masked off, so a record matches whether or not they
            // are set.
            int id = key & 0x3fff;

            switch (id) {
                // 65535 means the full extent. For example, 32768 gives a crop ratio of about 0.5.
                case 0x0100: cropTopRatio = (float)Math.Min(1.0f, val / 65535.0f); break;
                case 0x0101: cropBottomRatio = (float)Math.Min(1.0f, val / 65535.0f); break;
                case 0x0102: cropLeftRatio = (float)Math.Min(1.0f, val / 65535.0f); break;
                case 0x0103: cropRightRatio = (float)Math.Min(1.0f, val / 65535.0f); break;
                // 0x0104: blip record index
                case 0x0104: if (val > 0 && val <= Palette.Blips.Count) image = Palette.Blips[val - 1]; break;
                case 0x0107: _lineColor = Color.FromArgb(val); break;
                case 0x0108: _contrastRatio = FromFixed(val); break;
                // Brightness is stored as a signed offset from 0.5 in units of 1/65536. For
                // example, 16384 gives 0.75.
                case 0x0109: _brightnessRatio = 0.5f + (float)val / (float)0x10000; break;
                case 0x013f:
                    switch (val & 0xff) {
                        case 4: _colorMode = PictureColorMode.Grayscale; break;
                        case 6: _colorMode = PictureColorMode.BlackAndWhite; break;
                        // Any other low byte, besides 4 and 6, reads as Auto.
                        default:
                        case 0: _colorMode = PictureColorMode.Auto; break;
                    }
                    break;
                default:
                    // Records not handled here are returned to the caller as unprocessed.
                    processed.Add(key, val);
                    break;
            }
        }

        return processed;
    }

    protected internal override void WriteOptions(IDictionary data) {
        // Always written, as the one-based blip position. WriteOptions and ReadOptions must agree
        // on this offset.
        data.Add((ushort)0x0104, 1 + Palette.Blips.IndexOf(image));

        // Zero crops are omitted, so a record is missing rather than 0 after a round trip.
        if (cropTopRatio > 0) data.Add((ushort)0x0100, (int)Math.Round(cropTopRatio * 65535));
        if (cropBottomRatio > 0) data.Add((ushort)0x0101, (int)Math.Round(cropBottomRatio * 65535));
        if (cropLeftRatio > 0) data.Add((ushort)0x0102, (int)Math.Round(cropLeftRatio * 65535));
        if (cropRightRatio > 0) data.Add((ushort)0x0103, (int)Math.Round(cropRightRatio * 65535));

        if (_lineColor != Color.Empty) data.Add((ushort)0x0107, _lineColor.ToArgb());
        if (_contrastRatio != 0.5f) data.Add((ushort)0x0108, ToFixed(_contrastRatio));
        if (_brightnessRatio != 0.5f) data.Add((ushort)0x0109, (int)Math.Round((_brightnessRatio - 0.5f) * 65536));
        if (_colorMode != PictureColorMode.Auto) {
            int val = 0x60000;
            if (_colorMode == PictureColorMode.Grayscale) {
                val |= 4;
            } else {
                if (_colorMode == PictureColorMode.BlackAndWhite) {
                    val |= 6;
                }
            }
            data.Add((ushort)0x013f, val);
        }

        base.WriteOptions(data);
    }

    /// <summary>
    /// Converts pixels to twips (1440 per inch). For example, 192 px at 96 dpi gives 2880 twips. A
    /// resolution of 0 is treated as 96 dpi.
    /// </summary>
    internal static Size GetImageSize(Image img) {
        // resolution in dots/inch
        float xRes = img.HorizontalResolution;
        float yRes = img.VerticalResolution;

        // default resolutions if none provided
        if (xRes == 0) xRes = 96.0f;
        if (yRes == 0) yRes = 96.0f;

        // size in inches, then convert that into twips:
        int cx = (int)Math.Round(img.Width * 1440 / xRes);
        int cy = (int)Math.Round(img.Height * 1440 / yRes);

        return new Size(cx, cy);
    }

    /// <summary>
    /// Inverse of ToFixed. 65536 gives 0.5, 131072 gives 0.75, 32768 gives 0.25, and int.MaxValue
    /// gives 1.
    /// </summary>
    internal static float FromFixed(int val) {
        if (val == int.MaxValue)
            return 1;

        float result = (float)val / (float)0x10000;
        if (result == 1.0)
            result = 0.5f;
        else {
            if (result > 1.0f)
                result = 1f - 1f / (result * 2f);
            else {
                if (result < 1.0f)
                    result /= 2f;
            }
        }
        return result;
    }

    /// <summary>
    /// Maps a 0..1 ratio to 16.16 fixed point. Below 0.5 the scale is linear up to 1.0; above 0.5
    /// it grows as 1/(2-2r); 1.0 itself becomes int.MaxValue. For example, 0.75 gives 2.0, stored
    /// as 131072.
    /// </summary>
    internal static int ToFixed(float val) {
        double result = (double)Math.Max(0.0f, Math.Min(val, 1.0f));
        if (result == 1.0)
            return int.MaxValue;
        if (result == 0.5)
            result = 1.0;
        else {
            if (result > 0.5)
                result = 1 / (2 - result * 2);
            else {
                if (result < 0.5)
                    result *= 2;
            }
        }
        return (int)Math.Round(result * (double)0x10000);
    }
}
