using System;
using System.Drawing;

/// <summary>
/// Represents an Image.
/// </summary>
internal class ImageShape2 : GroupShape2 {
    private Image image;
    private PictureLayout layout;
    private float centerX;
    private float centerY;
    private float overflowLeft;
    private float overflowTop;
    private float overflowRight;
    private float overflowBottom;
    private string text;

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    public ImageShape2()
        : this(null, null, 0, 0, -1, -1) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="img">The <see cref="Image" /> associated with this element.</param>
    public ImageShape2(Image img)
        : this(null, img, 0, 0, -1, -1) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="img">The <see cref="Image" /> associated with this element.</param>
    /// <param name="x">The x-coordinate of the location for this element.</param>
    /// <param name="y">The y-coordinate of the location for this element.</param>
    public ImageShape2(Image img, int x, int y)
        : this(null, img, x, y, -1, -1) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="img">The <see cref="Image" /> associated with this element.</param>
    /// <param name="x">The x-coordinate of the location for this element.</param>
    /// <param name="y">The y-coordinate of the location for this element.</param>
    /// <param name="width">The width of this element.</param>
    /// <param name="height">The height of this element.</param>
    public ImageShape2(Image img, int x, int y, int width, int height)
        : this(null, img, x, y, width, height) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="img">The <see cref="Image" /> associated with this element.</param>
    /// <param name="bounds">The bounds of this element.</param>
    public ImageShape2(Image img, Rectangle bounds)
        : this(null, img, bounds.X, bounds.Y, bounds.Width, bounds.Height) { }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="img">The <see cref="Image" /> associated with this element.</param>
    /// <param name="size">The maximum size for this element.</param>
    /// <param name="align">The <see cref="ContentAlignment" /> for this element.</param>
    /// <param name="scale">The <see cref="ImageScaling" /> for this element.</param>
    public ImageShape2(Image img, System.Drawing.Size size, ContentAlignment align, ImageScaling scale)
        : this(null, img, 0, 0, -1, -1) {
        // The picture's natural size in twips, taken from its pixel count and resolution, is the
        // starting point for every scaling mode.
        Size bmpSize = GetTwipsSize(img);

        switch (scale) {
        case ImageScaling.Stretch:
            // Stretch takes the target size exactly, so the picture's aspect ratio is not kept.
            bmpSize = size;
            break;
        case ImageScaling.Scale:
            // A fractional factor that fits both axes keeps the aspect ratio. For example, an
            // area of 3000x2000 and a picture of 1000x900 give min(3, 2.22) = 2.22. A picture
            // larger than the area is shrunk by a factor below 1.
            float i = Math.Min((float)size.Width / bmpSize.Width, (float)size.Height / bmpSize.Height);
            bmpSize.Width = (int)((bmpSize.Width * i) + 0.5f);
            bmpSize.Height = (int)((bmpSize.Height * i) + 0.5f);
            break;
        case ImageScaling.Clip:
            // no need to do anything
            break;
        }

        // The rectangle starts at the origin with the picture's size. The alignment steps below
        // move only its X and Y, never its height or width.
        RectangleF location = new RectangleF(System.Drawing.Point.Empty, bmpSize);
        switch (align) {
        case ContentAlignment.BottomLeft:
        case ContentAlignment.BottomCenter:
        case ContentAlignment.BottomRight:
            // For bottom alignment, the top moves down by the whole leftover space. The leftover is
            // negative when the picture is taller than the area.
            location.Y += (size.Height - bmpSize.Height);
            break;
        case ContentAlignment.MiddleLeft:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.MiddleRight:
            // For middle alignment, half the leftover space is added, using integer division. For
            // example, a leftover of 5 adds 2.
            location.Y += (size.Height - bmpSize.Height) / 2;
            break;
        }
        switch (align) {
        case ContentAlignment.TopRight:
        case ContentAlignment.MiddleRight:
        case ContentAlignment.BottomRight:
            location.X += (size.Width - bmpSize.Width);
            break;
        case ContentAlignment.TopCenter:
        case ContentAlignment.MiddleCenter:
        case ContentAlignment.BottomCenter:
            location.X += (size.Width - bmpSize.Width) / 2;
            break;
        }

        // Only Clip records overflow. Each side that passes the target area stores how far it
        // passes in the Overflow properties, and the rectangle is trimmed to the area.
        if (scale == ImageScaling.Clip) {
            if (location.Y < 0) {
                OverflowTop = -location.Y;
                location.Height += location.Y;
                location.Y = 0;
            }
            if (location.X < 0) {
                OverflowLeft = -location.X;
                location.Width += location.X;
                location.X = 0;
            }
            // Right overflow is measured against the target width, the same width the alignment
            // steps use.
            if (location.Right > size.Width) {
                OverflowRight = location.Right - size.Width;
                location.Width = size.Width - location.X;
            }
            if (location.Bottom > size.Height) {
                OverflowBottom = location.Bottom - size.Height;
                location.Height = size.Height - location.Y;
            }
        }

        // Round moves each fractional edge to the nearest whole twip before it becomes the element
        // bounds.
        Bounds = System.Drawing.Rectangle.Round(location);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ImageShape2" /> class.
    /// </summary>
    /// <param name="contentSection">A <see cref="Canvas2" /> indication the parent section.</param>
    /// <param name="img">The <see cref="Image" /> representing the image of an image.</param>
    /// <param name="locX">The horizontal location for this element.</param>
    /// <param name="locY">The vertical location for this element.</param>
    /// <param name="sizeWidth">The width attribute of this element.</param>
    /// <param name="sizeHeight">The height attribute of this element.</param>
    public ImageShape2(Canvas2 contentSection, Image img, int locX, int locY, int sizeWidth, int sizeHeight)
        : this(contentSection, img) {
        // A negative width or height means "use the picture's natural size". Only the negative
        // axis is replaced from the image.
        if (img != null) {
            if (sizeWidth < 0 || sizeHeight < 0) {
                Size imageSize = GetTwipsSize(img);
                if (sizeWidth < 0) {
                    sizeWidth = imageSize.Width;
                }
                if (sizeHeight < 0) {
                    sizeHeight = imageSize.Height;
                }
            }
        }
        // With no image, or if a negative size is still left, it is clamped to zero so that Bounds
        // never gets a negative extent.
        if (sizeWidth < 0) {
            sizeWidth = 0;
        }
        if (sizeHeight < 0) {
            sizeHeight = 0;
        }
        Bounds = new System.Drawing.Rectangle(locX, locY, sizeWidth, sizeHeight);
    }

    /// <summary>
    /// All public constructors pass through here. The center is preset to the middle (0.5, 0.5)
    /// before any bounds are set.
    /// </summary>
    internal ImageShape2(Canvas2 contentSection, Image img)
        : base(contentSection) {
        centerX = 0.5f;
        centerY = 0.5f;
        image = img;
    }

    public bool IsMissing {
        get {
            return image == null;
        }
    }

    /// <summary>
    /// Gets the <see cref="Image" /> used for this element.
    /// </summary>
    public Image Picture {
        get {
            return image;
        }
        internal set {
            image = value;
        }
    }

    /// <summary>
    /// Gets or sets the layout for the image represented by this <see cref="ImageShape2" />.
    /// </summary>
    public PictureLayout Layout {
        get {
            return layout;
        }
        set {
            layout = value;
        }
    }

    /// <summary>
    /// Gets or sets the horizontal position for the image represented by this <see cref="ImageShape2" />.
    /// </summary>
    public float CenterX {
        get {
            return centerX;
        }
        set {
            // The value is clamped to the 0 to 1 range. For example, 1.4 is stored as 1 and -0.2
            // as 0.
            centerX = Math.Max(0.0f, Math.Min(1.0f, value));
        }
    }

    /// <summary>
    /// Gets or sets the vertical position for the image represented by this <see cref="ImageShape2" />.
    /// </summary>
    public float CenterY {
        get {
            return centerY;
        }
        set {
            centerY = Math.Max(0.0f, Math.Min(1.0f, value));
        }
    }

    public float OverflowLeft {
        get {
            return overflowLeft;
        }
        set {
            overflowLeft = value;
        }
    }

    public float OverflowRight {
        get {
            return overflowRight;
        }
        set {
            overflowRight = value;
        }
    }

    public float OverflowTop {
        get {
            return overflowTop;
        }
        set {
            overflowTop = value;
        }
    }

    public float OverflowBottom {
        get {
            return overflowBottom;
        }
        set {
            overflowBottom = value;
        }
    }

    public string Text2 {
        get {
            // A null text is read back as an empty string, so callers never see null.
            if (text == null) {
                return string.Empty;
            }
            return text;
        }
        set {
            text = value;
        }
    }

    internal override ShapeKind Kind {
        get {
            return ShapeKind.Image;
        }
    }

    internal override ShapeCategory Category {
        get {
            return ShapeCategory.Image;
        }
    }

    /// <summary>
    /// The result is in twips, at 1440 per inch. A resolution of 0 is treated as 96 dpi, which
    /// keeps the division off zero. For example, 192 pixels at 96 dpi gives 2880.
    /// </summary>
    internal static System.Drawing.Size GetTwipsSize(Image img) {
        float hres = img.HorizontalResolution;
        float vres = img.VerticalResolution;
        if (hres == 0)
            hres = 96;
        if (vres == 0)
            vres = 96;
        // The pixel count is multiplied by 1440 before dividing, and the result is rounded to the
        // nearest twip.
        int x = (int)Math.Round(img.Width * 1440 / hres);
        int y = (int)Math.Round(img.Height * 1440 / vres);
        return new System.Drawing.Size(x, y);
    }
}
