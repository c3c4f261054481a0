/*
 * Holds a font description (name, size in points, style bits, underline kind, family, charset,
 * colour, theme index and scheme name). It can be built from arguments, from a FONT record through
 * RecordReader, or from a System.Drawing.Font, and WriteFontRecord writes back fields in the same
 * order the record constructor reads them. Setters set _keyDirty so CacheKey rebuilds its string
 * lazily. NativeFont keeps a GDI+ font and rebuilds it when the properties it checks no longer
 * match. MeasureText goes through GDI (LOGFONT, CreateFontIndirect, GetTextExtentPoint32) and
 * converts the pixel result to points with the display DPI.
 */
using System;

/// <summary>
/// Describes a cell font: name, size, style, underline, color and character set.
/// </summary>
internal class FontSpec
{
    #region ** fields
    /// <summary>
    /// These are GetDeviceCaps indexes that GetDpi uses to read the display's horizontal and
    /// vertical logical pixels per inch.
    /// </summary>
    internal const int LogPixelsX = 0x58; // 88
    internal const int LogPixelsY = 0x5a; // 90

    private string _name;
    private float _size;
    private FontStyleFlags _style;
    /// <summary>
    /// Kept raw: a zero ARGB value means no colour was given. The TextColor getter turns that into
    /// opaque black, but WriteFontRecord passes this field to the palette unchanged.
    /// </summary>
    internal System.Drawing.Color textColor;
    private UnderlineKind _underline;
    private FontFamilyKind _family;
    private byte _charSet;
    /// <summary>
    /// This backs ThemeIndex. The record constructor fills it from the record's family byte, and
    /// WriteFontRecord writes it back into that same byte.
    /// </summary>
    private int _ssNumber;
    /// <summary>
    /// This backs SchemeName. Only the exact, case-sensitive value "minor" changes what
    /// WriteFontRecord writes.
    /// </summary>
    private string _ssScheme;
    #endregion
    #region ** P/Invoke definitions
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "GetDC")]
    static extern IntPtr GetDC(IntPtr dummy);
    [System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "ReleaseDC")]
    static extern int ReleaseDC(IntPtr hWnd, IntPtr hdc);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("Gdi32.dll", EntryPoint = "CreateFontIndirect", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal static extern IntPtr CreateFontIndirect(LogFont lParam);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal static extern bool GetTextExtentPoint32(IntPtr hdc, string str, int c, ref System.Drawing.Size size);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "SelectObject")]
    internal static extern IntPtr SelectObject(IntPtr hdc, IntPtr hgdiobj);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
    internal static extern int DeleteObject(IntPtr hObject);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "CreateIC")]
    internal static extern IntPtr CreateIC(string lpszDriverName, IntPtr lpszDeviceName, IntPtr lpszOutput, IntPtr lpInitData);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "GetDeviceCaps")]
    internal static extern int GetDeviceCaps(IntPtr hdc, int riIndex);
    /// <summary/>
    [System.Runtime.InteropServices.DllImport("gdi32.dll", EntryPoint = "DeleteDC")]
    internal static extern IntPtr DeleteDC(IntPtr hdc);
    #endregion

    // constructors -----------------------------------------------------------
    /// <summary/>
    public FontSpec( string name, float size ) 
        : this( name, size, false, false, false, default(FontFamilyKind), default(UnderlineKind), System.Drawing.Color.FromArgb(0, 0, 0, 0), 0 )
    {
    }
    /// <summary/>
    public FontSpec( string name, float size, System.Drawing.Color color) 
        : this( name, size, false, false, false, default(FontFamilyKind), default(UnderlineKind), color, 0)
    {
    }
    /// <summary/>
    public FontSpec( string name, float size, 
        bool bold, bool italic ) 
        : this( name, size, bold, italic, false, default(FontFamilyKind), default(UnderlineKind), System.Drawing.Color.FromArgb(0, 0, 0, 0), 0)
    {
    }
    /// <summary/>
    public FontSpec( string name, float size, 
        bool bold, bool italic, System.Drawing.Color color ) 
        : this( name, size, bold, italic, false, default(FontFamilyKind), default(UnderlineKind), color, 0)
    {
    }
    /// <summary/>
    public FontSpec( string name, float size, 
        bool bold, bool italic, bool strikeout, FontFamilyKind family, UnderlineKind underline, System.Drawing.Color color) 
        : this(name, size,
        bold, italic, strikeout, family, underline, color, 0)
    {
    }
    /// <summary/>
    public FontSpec(string name, float size,
        bool bold, bool italic, bool strikeout, FontFamilyKind family, UnderlineKind underline, System.Drawing.Color color, byte charSet)
    {
        // _style starts at its default, so each true flag below is ORed in and false flags leave
        // it unset.
        _name = name;
        _size = size;
        if (bold)
            _style |= FontStyleFlags.Bold;
        if (italic)
            _style |= FontStyleFlags.Italic;
        if (strikeout)
            _style |= FontStyleFlags.Strikeout;
        _family = family;
        _underline = underline;
        // The shorter overloads pass FromArgb(0,0,0,0), whose ToArgb is 0, so the TextColor getter
        // later reports opaque black for them.
        this.textColor = color;
        _charSet = charSet;
    }
    internal FontSpec(RecordReader br)
    {
        // Fields are read in the exact order WriteFontRecord writes them: height, option flags,
        // colour index, weight, align, underline byte, family byte, charset, one spare byte, then
        // the name. Any change must be made on both sides.
        short size = br.ReadInt16();
        short flags = br.ReadInt16();
        short rgb = br.ReadInt16();
        short bold = br.ReadInt16();
        short align = br.ReadInt16();
        byte uline = br.ReadByte();
        byte family = br.ReadByte();
        byte charSet = br.ReadByte();
        // Skips the byte that WriteFontRecord fills with 0.
        br.ReadByte();
        string name = br.ReadString(true);

        // These are the same bit values WriteFontRecord sets: 1 bold, 2 italic, 4 underline, 8
        // strikeout.
        if ((flags & 1) != 0) _style |= FontStyleFlags.Bold;
        if ((flags & 2) != 0) _style |= FontStyleFlags.Italic;
        if ((flags & 4) != 0) _underline = UnderlineKind.Single;
        if ((flags & 8) != 0) _style |= FontStyleFlags.Strikeout;

        // Bold is turned on if either the flag bit or the weight says so; weight 700 with flags 0
        // still gives bold.
        if (bold >= 700)
            _style |= FontStyleFlags.Bold;

        // The underline byte overrides the flag bit unless it is 0. With 0, a set flag bit 4 keeps
        // Single. Values 2 and 3 both give Double, 4 gives SingleAccounting, 8 gives
        // DoubleAccounting, and any other nonzero value (1, 5, 0x21) gives Single.
        switch (uline)
        {
            case 0:
                break;
            case 2:
            case 3:
                _underline = UnderlineKind.Double;
                break;
            case 4:
                _underline = UnderlineKind.SingleAccounting;
                break;
            case 8:
                _underline = UnderlineKind.DoubleAccounting;
                break;
            default:
                _underline = UnderlineKind.Single;
                break;
        }

        // Only the low byte of align survives the cast, so 0x0102 becomes family 2.
        _family = (FontFamilyKind)(byte)align;
        textColor = CellStyle.IntegerToColor(rgb);
        // NOTE: use Max() to handle outrageous sizes, e.g. 21 cm font in Excel
        this._size = Math.Max(0.1f, size / 20.0f);

        // The record's family byte goes into ThemeIndex, not into _family, which instead comes
        // from align above.
        ThemeIndex = family;
        _charSet = charSet;
        _name = name;
    }// FontSpec()

    // properties -------------------------------------------------------------
    public string FontName { get { return _name; } }
    /// <summary>
    /// Neither this setter nor SchemeName's sets _keyDirty. A ThemeIndex change only appears in
    /// CacheKey once another setter marks the key dirty.
    /// </summary>
    internal int ThemeIndex { get { return _ssNumber; } set { _ssNumber = value; } }
    internal string SchemeName { get { return _ssScheme; } set { _ssScheme = value; }} 
    /// <summary>
    /// Every internal setter below that affects the key sets _keyDirty, so CacheKey rebuilds on its
    /// next read.
    /// </summary>
    public float FontSize { get { return _size; } internal set { _size = value; _keyDirty = true; } }
    /// <summary/>
    public bool IsBold { get { return ((_style & FontStyleFlags.Bold) != 0); } internal set { if (value) _style |= FontStyleFlags.Bold; else _style &= ~FontStyleFlags.Bold; _keyDirty = true; } }
    /// <summary/>
    public bool IsItalic { get { return ((_style & FontStyleFlags.Italic) != 0); } internal set { if (value) _style |= FontStyleFlags.Italic; else _style &= ~FontStyleFlags.Italic; _keyDirty = true; } }
    /// <summary/>
    public bool IsStrikeout { get { return ((_style & FontStyleFlags.Strikeout) != 0); } internal set { if (value) _style |= FontStyleFlags.Strikeout; else _style &= ~FontStyleFlags.Strikeout; _keyDirty = true; } }
    /// <summary/>
    public FontFamilyKind Family { get { return _family; } internal set { _family = value; _keyDirty = true; } }
    /// <summary/>
    public UnderlineKind Underline { get { return _underline; } internal set { _underline = value; _keyDirty = true; } }

    /// <summary/>
    public System.Drawing.Color TextColor 
    {
        get 
        { 
            // Only transparent black (0,0,0,0) has ARGB 0. It stands for "no colour" and is
            // reported as opaque black, so an unset colour and explicit black look the same to
            // callers.
            if (textColor.ToArgb() != 0) 
                return textColor; 
            else 
                return System.Drawing.Color.FromArgb(255, 0, 0, 0);
        }
        internal set
        {
            // The key is invalidated only when the colour actually changes, so assigning the same
            // value keeps the cached key.
            if (this.textColor != value)
            {
                this.textColor = value;
                _keyDirty = true;
            }
        }
    }
    /// <summary/>
    public byte Charset 
    { 
        get { return _charSet; } 
        internal set 
        {
            if (_charSet != value)
            {
                _charSet = value;
                _keyDirty = true;
            }
        } 
    }
    /// <summary/>
    public float BaseSize { get { return _size; } }

    // methods  ---------------------------------------------------------------
    /// <summary/>
    public override int GetHashCode()
    {
        return base.GetHashCode ();
    }
    /// <summary/>
    public override bool Equals(object obj)
    {
        // Compares by value: name with case-sensitive String.Equals, exact float size, theme
        // index, the three style bits, underline kind, family, charset and colour.
        if ( !(obj is FontSpec) )
            return false;
        if ( !this.FontName.Equals(((FontSpec)obj).FontName) )
            return false;
        if ( ((FontSpec)obj).FontSize != this.FontSize )
            return false;
        if ( ((FontSpec)obj).ThemeIndex != this.ThemeIndex )
            return false;
        if ( ((FontSpec)obj).IsBold != this.IsBold )
            return false;
        if ( ((FontSpec)obj).IsItalic != this.IsItalic )
            return false;
        if ( ((FontSpec)obj).IsStrikeout != this.IsStrikeout )
            return false;
        if (((FontSpec)obj).Underline != this.Underline)
            return false;
        if ( ((FontSpec)obj).Family != this.Family )
            return false;
        // Different charsets count as equal only when both are 0 or 1: 0 against 1 matches, 0
        // against 2 does not. This lines up with WriteFontRecord always writing 1.
        if (((FontSpec)obj).Charset != this.Charset)
        {
            if (Charset > 1 || ((FontSpec)obj).Charset > 1) return false;
        }
        // Both sides go through the TextColor getter, so an unset colour and opaque black compare
        // equal.
        if ( CellStyle.ToRgb(((FontSpec)obj).TextColor) != CellStyle.ToRgb(this.TextColor) )
            return false;
        return true;
    }
    string _key;
    /// <summary>
    /// Starts dirty so the first CacheKey read builds the key.
    /// </summary>
    bool _keyDirty = true;
    /// <summary>
    /// The key concatenates, with no separators: name, ThemeIndex only when positive, size in
    /// twentieths, colour key, charset as two hex digits, and a packed property number. For
    /// example, if Underline's byte is 1 and Family's is 2 for bold Arial 10 pt, prop is 0x100 |
    /// 0x20 | 1 = 289, giving "Arial200" + colour key + "00289".
    /// </summary>
    private void _CalcKey()
    {
        System.Text.StringBuilder key = new System.Text.StringBuilder(FontName);
        if (ThemeIndex > 0) key.Append(ThemeIndex);
        // The cast truncates: 10.5 pt gives 210, but 10.01 pt gives 200.2, truncated to 200. Sizes
        // within 0.05 pt of each other can therefore share this part of the key.
        key.Append((int)(20 * _size));
        key.Append(CellStyle.ColorKey(TextColor));
        // Two lowercase hex digits: charset 1 gives "01", 204 gives "cc".
        key.Append(Charset.ToString("x2"));
        UInt16 prop = (UInt16)((byte)Underline << 8);
        prop |= (UInt16)((byte)Family << 4);
        if (IsBold) prop |= 1;
        if (IsItalic) prop |= 2;
        if (IsStrikeout) prop |= 4;
        key.Append(prop);
        _key = key.ToString();
        _keyDirty = false;
    }
    internal string CacheKey
    {
        get { if (_keyDirty) _CalcKey(); return _key; }
    }
    internal void WriteFontRecord(RecordWriter ms, ColorPalette palette)
    {
        int flags = 0;
        if (IsBold) flags |= 1;
        if (IsItalic) flags |= 2;
        // Any nonzero underline kind sets bit 4. The exact kind goes into the separate underline
        // byte written below.
        if ((byte)Underline != 0) flags |= 4;
        if (IsStrikeout) flags |= 8;

        // Converts points to twentieths and truncates: 11.03 pt gives 220.6, which is written as
        // 220.
        Int16 height = (Int16)(_size * 20.0f);
        Int16 sflags = (Int16)flags;
        // Uses the raw field rather than TextColor, so an unset colour reaches GetColorIndex as
        // zero ARGB.
        Int16 rgb = palette.GetColorIndex(textColor);
        // Only weights 700 and 400 are written; any other weight read earlier comes back as one of
        // these two.
        Int16 bldstyle = (Int16)(IsBold ? 700 : 400);
        Int16 align = (byte)Family;
        Byte uline = (byte)_underline;
        byte fmly = (byte)ThemeIndex;
        // The charset byte is written as 1 whatever _charSet holds.
        byte cset = 1;
        string nm = _name;
        // For the "minor" scheme the written name depends on ThemeIndex: 1 gives Cambria, 2 or 3
        // give Calibri, and any other index keeps _name.
        if (SchemeName != null && SchemeName.Equals("minor")) {
            switch (ThemeIndex) {
                case 1:
                    nm = "Cambria";
                    break;
                case 2:
                case 3:
                    nm = "Calibri";
                    break;
                default:
                    break;
            }                
        }

        // Writes fields in the order the record constructor reads them, with the zero byte filling
        // the slot that constructor skips.
        ms.BeginRecord(RecordKind.FONT);
        ms.Write(height);
        ms.Write(sflags);
        ms.Write(rgb);
        ms.Write(bldstyle);
        ms.Write(align);
        ms.Write(uline);
        ms.Write(fmly);
        ms.Write(cset);
        ms.Write((byte)0);
        ms.WriteString(nm);
        ms.EndRecord();
    }// WriteFontRecord()
    System.Drawing.Font _cachedFont;
    /// <summary>
    /// Compares only name, size, italic, bold, underline on/off and strikeout against the cached
    /// font. Switching between Single and Double underline therefore reuses the cached font, and a
    /// change to Family, Charset or colour does not trigger a rebuild.
    /// </summary>
    internal System.Drawing.Font NativeFont {
        get {
            if (_cachedFont != null) {
                if (!_cachedFont.Name.Equals(FontName)) {
                    _cachedFont = null;
                } else if (_cachedFont.Size != FontSize) {
                    _cachedFont = null;
                } else if (_cachedFont.Italic != this.IsItalic) {
                    _cachedFont = null;
                } else if (_cachedFont.Bold != this.IsBold) {
                    _cachedFont = null;
                } else if (_cachedFont.Underline != ((byte)this.Underline != 0)) {
                    _cachedFont = null;
                }
                else if (_cachedFont.Strikeout != this.IsStrikeout) {
                    _cachedFont = null;
                }
            }

            if (_cachedFont == null) {
                System.Drawing.FontStyle s = System.Drawing.FontStyle.Regular;
                if (this.IsBold)
                    s |= System.Drawing.FontStyle.Bold;
                if (this.IsItalic)
                    s |= System.Drawing.FontStyle.Italic;
                if (this.IsStrikeout)
                    s |= System.Drawing.FontStyle.Strikeout;
                if ((byte)this.Underline != 0)
                    s |= System.Drawing.FontStyle.Underline;
                // The size is passed as FontSize with no unit argument, which the Font constructor
                // takes as points.
                _cachedFont = new System.Drawing.Font(FontName, FontSize, s);
            }
            return _cachedFont;
        }
    }
    internal static FontSpec FromFont(System.Drawing.Font font, System.Drawing.Color color) {
        if (font == null)
            return null;
        // Vertical GDI fonts get an "@" prefix. A non-empty OriginalFontName then replaces the
        // whole name, prefix included.
        string fontName = (font.GdiVerticalFont ? "@" : string.Empty) + font.Name;
        if (!string.IsNullOrEmpty(font.OriginalFontName)) {
            fontName = font.OriginalFontName;
        }

        // The new spec gets the default family, charset 0, and Single or None underline, so a
        // Double underline cannot come from a System.Drawing.Font.
        return new FontSpec(fontName, font.Size, font.Bold, font.Italic, font.Strikeout, default(FontFamilyKind),
            font.Underline ? UnderlineKind.Single : UnderlineKind.None, color);
    }
    internal FontSpec Clone() {
        // This is a shallow copy: the clone shares the cached GDI+ font reference and copies _key
        // and _keyDirty as they stand.
        return (FontSpec)MemberwiseClone();
    }
    internal FontSpec CloneWithColor(System.Drawing.Color color) {
        FontSpec xLFont = Clone();
        // Going through the setter marks the clone's key dirty only when the colour differs from
        // the original's.
        xLFont.TextColor = color;
        return xLFont;
    }
    internal FontSpec CloneWithName(string fontName) {
        // Uses the eight-argument constructor, so ThemeIndex, SchemeName and Charset are not
        // carried over; the charset becomes 0.
        return new FontSpec(fontName, FontSize, IsBold, IsItalic, IsStrikeout, Family, Underline, TextColor);
    }

    /// <summary>
    /// Gets the size of a specified string.
    /// </summary>
    /// <param name="text">String to measure.</param>
    /// <returns>The size of the string.</returns>
    public System.Drawing.SizeF MeasureText(string text)
    {
        System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
        if (IsItalic)
            fontStyle |= System.Drawing.FontStyle.Italic;
        if (IsBold)
            fontStyle |= System.Drawing.FontStyle.Bold;
        if (IsStrikeout)
            fontStyle |= System.Drawing.FontStyle.Strikeout;
        if ((byte)Underline != 0)
            fontStyle |= System.Drawing.FontStyle.Underline;

        // Builds a temporary font with the same style mapping as NativeFont and disposes it once
        // measured.
        using (System.Drawing.Font font = new System.Drawing.Font(FontName, FontSize, fontStyle)) {
                return MeasureString(font, text);
        }
    }// MeasureText()

    internal static System.Drawing.PointF GetDpi()
    {
        // Opens an information context for the display just to read its DPI, then deletes it.
        IntPtr hDC = CreateIC("DISPLAY", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        int x = GetDeviceCaps(hDC, LogPixelsX);//LOGPIXELSX
        int y = GetDeviceCaps(hDC, LogPixelsY);//LOGPIXELSY
        DeleteDC(hDC);
        return new System.Drawing.PointF(x, y);
    }

    private static System.Drawing.SizeF MeasureString(System.Drawing.Font font, string text)
    {
        System.Drawing.SizeF size = System.Drawing.SizeF.Empty;
        // The DPI comes from ColorPalette.GetDpi rather than from GetDpi in this class.
        System.Drawing.PointF lcPix = ColorPalette.GetDpi();

        // A throwaway Control provides the Graphics whose HDC the GDI calls draw on.
        using (System.Windows.Forms.Control c = new System.Windows.Forms.Control()) {
            using (System.Drawing.Graphics g = c.CreateGraphics()) {
                IntPtr hdc = g.GetHdc();
                IntPtr hFont = CreateGdiFont(font);
                IntPtr hOldFont = SelectObject(hdc, hFont);
                System.Drawing.Size textsize = new System.Drawing.Size();
                // GetTextExtentPoint32 returns pixels, which are converted to points by 72 / DPI:
                // 96 px at 96 DPI gives 72 pt. If the call fails, size stays SizeF.Empty.
                if (GetTextExtentPoint32(hdc, text, text.Length, ref textsize)) {
                    size = new System.Drawing.SizeF(textsize.Width * 72 / lcPix.X, textsize.Height * 72 / lcPix.Y);
                }
                // The previous font is selected back before the created one is deleted, and only
                // then is the HDC released. The created font must not be deleted while it is still
                // selected.
                SelectObject(hdc, hOldFont);
                DeleteObject(hFont);
                g.ReleaseHdc(hdc);
            }
        }
        return size;
    }

    /// <summary>
    /// Fills a LOGFONT through a 1x1 bitmap Graphics and returns a new HFONT. The caller must free
    /// it with DeleteObject, as MeasureString does.
    /// </summary>
    private static IntPtr CreateGdiFont(System.Drawing.Font font)
    {
        LogFont lf = new LogFont();
        using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(1, 1)) {
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(b)) {
                font.ToLogFont(lf, g);
            }
        }
        return CreateFontIndirect(lf);
    }
    // Win32 LOGFONT structure
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    internal class LogFont
    {
        /// <summary>
        /// Field order and types follow the Win32 LOGFONT layout that CreateFontIndirect reads
        /// sequentially, so none may be reordered or resized.
        /// </summary>
        public int Height;
        public int Width;
        public int Escapement;
        public int Orientation;
        public int Weight;
        public byte Italic;
        public byte Underline;
        public byte StrikeOut;
        public byte CharSet;
        public byte OutPrecision;
        public byte ClipPrecision;
        public byte Quality;
        public byte PitchAndFamily;
        /// <summary>
        /// Face names are marshaled inline as a fixed 32-character buffer, character width chosen
        /// by CharSet.Auto.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValTStr, SizeConst = 32)]
        public string FaceName;
    }
} // FontSpec
