using System;
using System.Drawing;

/// <summary>
/// Represents a custom text.
/// </summary>
internal class TextShape2 : GroupShape2 {
    private int leftInset;
    private int topInset;
    private int rightInset;
    private int bottomInset;
    private TextDirection alignment;
    private TextShape2 linkedText;

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape2" /> class.
    /// </summary>
    public TextShape2()
        : this(null, null, 0, 0, -1, -1) { }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape2" /> class.
    /// </summary>
    public TextShape2(string text)
        : this(null, text, 0, 0, -1, -1) { }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape2" /> class.
    /// </summary>
    public TextShape2(string text, int locX, int locY)
        : this(null, text, locX, locY, -1, -1) { }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape2" /> class.
    /// </summary>
    public TextShape2(string text, int locX, int locY, int offX, int offY)
        : this(null, text, locX, locY, offX, offY) { }

    /// <summary>
    /// Creates a new instance of the <see cref="TextShape2" /> class.
    /// </summary>
    public TextShape2(Canvas2 contentSection, string text, int locX, int locY, int offX, int offY)
        : base(contentSection) {
        // A null text is measured as an empty string, so measuring always receives a string.
        string txt = (text != null) ? text : string.Empty;
        // A negative offset means "size from the text". Only the negative axis takes the measured
        // value, using Times New Roman at 10 points, rounded to whole units.
        if (offX < 0 || offY < 0) {
            Font fnt = new System.Drawing.Font("Times New Roman", 10);
            SizeF siz = DocumentSettings.MeasureText(txt, fnt);
            if (offX < 0) {
                offX = (int)Math.Round(siz.Width);
            }
            if (offY < 0) {
                offY = (int)Math.Round(siz.Height);
            }
        }
        Bounds = new System.Drawing.Rectangle(locX, locY, offX, offY);
        // These starting values must match the DefaultValue attributes on LeftInset, TopInset,
        // RightInset and BottomInset, or the attributes will report the wrong defaults.
        leftInset = 4500;
        topInset = 2340;
        rightInset = 4500;
        bottomInset = 2340;
        alignment = TextDirection.Default;
    }

    /// <summary>
    /// This constructor sets no bounds or inset fields. The four text insets
    /// stay 0, not the attribute defaults, and Alignment keeps its type default.
    /// </summary>
    internal TextShape2(Canvas2 contentSection)
        : base(contentSection) { }

    internal TextShape2(Canvas2 contentSection, ShapeList children)
        : base(contentSection) {
        // The list passed in is stored as the children as given. This constructor also leaves the
        // size fields at 0.
        Children = children;
    }

    /// <summary>
    /// Gets or sets the alignment of the text in this element.
    /// </summary>
    [System.ComponentModel.DefaultValue(TextDirection.Default)]
    public TextDirection Alignment {
        get {
            return alignment;
        }
        set {
            alignment = value;
        }
    }

    [System.ComponentModel.DefaultValue(4500)]
    public int LeftInset {
        get {
            return leftInset;
        }
        set {
            leftInset = value;
        }
    }

    [System.ComponentModel.DefaultValue(2340)]
    public int TopInset {
        get {
            return topInset;
        }
        set {
            topInset = value;
        }
    }

    [System.ComponentModel.DefaultValue(4500)]
    public int RightInset {
        get {
            return rightInset;
        }
        set {
            rightInset = value;
        }
    }

    [System.ComponentModel.DefaultValue(2340)]
    public int BottomInset {
        get {
            return bottomInset;
        }
        set {
            bottomInset = value;
        }
    }

    public TextShape2 LinkedText {
        get {
            return linkedText;
        }
        set {
            linkedText = value;
        }
    }

    internal override ShapeKind Kind {
        get {
            return ShapeKind.Text;
        }
    }

    internal override ShapeCategory Category {
        get {
            return ShapeCategory.Drawing;
        }
    }
}
