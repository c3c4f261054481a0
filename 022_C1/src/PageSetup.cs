/*
 * Holds the print settings of one sheet (margins, paper, scaling, copies, page flags, header and
 * footer text, and up to six header/footer pictures) and converts them to and from a record
 * stream. ReadRecord is called once per record with a RecordReader positioned on it. WriteRecord
 * first calls RefreshHeaderFooter, then emits PrintOptions, the optional HEADER, FOOTER and margin
 * records, SETUP, and a HEADERFOOTER record unless its flags equal 4. Many switches live in three
 * packed values: iFlags through PageFlags with GetFlag and SetFlag, _printOptions through the
 * literal bits 64, 128 and 256, and _headerFooterFlags through bits 1, 2, 4 and 8. Header and
 * footer strings use &L, &C and &R section codes. When a picture is assigned, each string is split
 * into sections, given an &G code where its section has a picture, and rebuilt in L, C, R order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Printing;

/// <summary>
/// Represents page setup settings used when printing a sheet.
/// </summary>
internal class PageSetup : ICloneable
{
    #region ** fields

    /// <summary>
    /// Raw header and footer text. The Header and Footer getters report null as empty, and both
    /// strings may contain &amp;L, &amp;C and &amp;R section codes that RefreshHeaderFooter
    /// rewrites.
    /// </summary>
    string _header;
    string _footer;
    bool _blackAndWhite;
    bool _draftQuality;
    /// <summary>
    /// The constructor sets every margin to -1. WriteRecord treats that as not set, omits the
    /// margin's record, and derives the header and footer margins from it.
    /// </summary>
    double dMarginLeft;
    double dMarginRight;
    double dMarginTop;
    double dMarginBottom;

    bool _differentOddEven;
    bool _differentFirstPage;

    /// <summary>
    /// Raw SETUP values. The getters clamp them, zoom to at least 10 and scale to at least 1, and
    /// WriteRecord saves the clamped figures.
    /// </summary>
    short iZoom;
    short iScale;
    /// <summary>
    /// ResetProperties sets this to -1, meaning no paper chosen, which PaperSize reports as A4.
    /// ReadRecord stores whatever SETUP holds.
    /// </summary>
    internal short paperKind;
    /// <summary>
    /// The constructor sets -1 to mark the count as unset. PagesWide and PagesTall read any
    /// negative as 0.
    /// </summary>
    internal short pagesWide;
    internal short pagesTall;
    /// <summary>
    /// In-memory half of IsDirty. The other half is bit 256 of _printOptions, which is saved with
    /// PrintOptions; ZoomPercent clears only this half.
    /// </summary>
    internal bool DirtyFlag;

    /// <summary>
    /// Bit set of PageFlags values, changed only through GetFlag and SetFlag. Only its low 16 bits
    /// are stored in SETUP.
    /// </summary>
    uint iFlags;

    /// <summary>
    /// Set to 600 by ResetProperties and otherwise copied unchanged between SETUP reads and writes.
    /// </summary>
    short iPaperWidth;
    short iPaperHeight;

    /// <summary>
    /// The constructor sets -1. WriteRecord then substitutes half the top or bottom margin, or 0.5
    /// when that half is also negative.
    /// </summary>
    double dHeaderMargin;
    double dFooterMargin;
    short iPrintNumberOfCopies;
    /// <summary>
    /// Bits 64, 128 and 256 back AutoFitWidth, AutoFitHeight and HasUserChanges/IsDirty. The whole
    /// value is read and written as the PrintOptions record.
    /// </summary>
    short _printOptions;

    /// <summary>
    /// HeaderFooterFlags bits. Bits 1 and 2 track whether odd/even header or footer text exists;
    /// bits 4 and 8 back UseTextOverride and UseCustomFont.
    /// </summary>
    ushort _headerFooterFlags;
    string _headerOddPage;
    string _headerEvenPage;
    string _footerOddPage;
    string _footerEvenPage;

    /// <summary>
    /// One picture slot per header and footer section. PictureCount and RefreshHeaderFooter treat a
    /// slot as filled only when its Image is not null.
    /// </summary>
    PictureShape leftHeaderPicture;
    PictureShape centerHeaderPicture;
    PictureShape rightHeaderPicture;
    PictureShape leftFooterPicture;
    PictureShape centerFooterPicture;
    PictureShape rightFooterPicture;
    #endregion ** fields

    #region ** ICloneable

    /// <summary>
    /// Explicit interface form, so callers holding a PageSetup use the typed CloneSettings instead.
    /// </summary>
    object ICloneable.Clone()
    {
        return CloneSettings();
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>
    /// A new object that is a copy of this instance.
    /// </returns>
    public PageSetup CloneSettings()
    {
        // MemberwiseClone is shallow, so the clone shares the six PictureShape objects with this
        // instance. Changing a shape's image affects both, while reassigning a picture slot on one
        // does not touch the other.
        return (PageSetup)this.MemberwiseClone();
    }
    #endregion ** ICloneable

    #region ** 'constructor'
    /// <summary>
    /// Initializes new instance of <see cref="PageSetup"/> class.
    /// </summary>
    public PageSetup()
    {
        // A negative margin means not set. WriteRecord skips margin records below zero and derives
        // the header and footer margins from them.
        LeftMargin = RightMargin = -1.0;
        TopMargin = BottomMargin = -1.0;

        HeaderMargin = FooterMargin = -1.0;
        // 2 is the UsePrinterDefaults bit, which ResetProperties sets again, so a new instance
        // reports UseDefaultSettings as false.
        iFlags = 2u;

        ResetProperties();

        // Assigned after ResetProperties, which does not touch these; -1 marks both fit-to-page
        // counts as unset.
        pagesWide = pagesTall = -1;

        // 3265 is 2048+1024+128+64+1, so AutoFitWidth and AutoFitHeight start true. Bit 256 is
        // clear, so HasUserChanges and IsDirty start false.
        _printOptions = (short)3265;
    }

    /// <summary>
    /// Reset print settings properties to default.
    /// </summary>
    void ResetProperties()
    {
        // ReadRecord also runs this after a SETUP record that carries SettingsChanged, overwriting
        // the zoom, paper kind, copies and paper size just read. Scale, page counts and
        // header/footer margins keep their read values.
        SetFlag(PageFlags.UsePrinterDefaults, true);
        iZoom = 100;
        paperKind = (short)-1;
        iPrintNumberOfCopies = (short)1;
        // 12 sets bits 4 and 8, so UseTextOverride and UseCustomFont read true, while the
        // text-presence bits 1 and 2 start clear.
        _headerFooterFlags = 12;
        iPaperWidth = (short)600;
        iPaperHeight = (short)600;
    }
    #endregion ** 'constructor'


    #region ** object model

    /// <summary>
    /// Gets or sets the header text.
    /// </summary>
    public string Header
    {
        get
        {
            // Never returns null, so HasAnyText and WriteRecord can take Length directly.
            if (_header == null)
            {
                return string.Empty;
            }
            return _header;
        }
        set
        {
            _header = value;
        }
    }

    /// <summary>
    /// Gets or sets the footer text.
    /// </summary>
    public string Footer
    {
        get
        {
            if (_footer == null)
            {
                return string.Empty;
            }
            return _footer;
        }
        set
        {
            _footer = value;
        }
    }

    public bool BlackAndWhite
    {
        get
        {
            return _blackAndWhite;
        }
        set
        {
            _blackAndWhite = value;
        }
    }

    public bool DraftQuality
    {
        get
        {
            return _draftQuality;
        }
        set
        {
            _draftQuality = value;
        }
    }

    /// <summary>
    /// Gets or sets the left margin.
    /// </summary>
    public double LeftMargin
    {
        get
        {
            return dMarginLeft;
        }
        set
        {
            dMarginLeft = value;
        }
    }

    /// <summary>
    /// Gets or sets the right margin.
    /// </summary>
    public double RightMargin
    {
        get
        {
            return dMarginRight;
        }
        set
        {
            dMarginRight = value;
        }
    }

    /// <summary>
    /// Gets or sets the top margin.
    /// </summary>
    public double TopMargin
    {
        get
        {
            return dMarginTop;
        }
        set
        {
            dMarginTop = value;
        }
    }

    /// <summary>
    /// Gets or sets the bottom margin.
    /// </summary>
    public double BottomMargin
    {
        get
        {
            return dMarginBottom;
        }
        set
        {
            dMarginBottom = value;
        }
    }

    /// <summary>
    /// Gets or sets the header margin.
    /// </summary>
    public double HeaderMargin
    {
        get
        {
            return dHeaderMargin;
        }
        set
        {
            dHeaderMargin = value;
        }
    }

    /// <summary>
    /// Gets or sets the footer margin.
    /// </summary>
    public double FooterMargin
    {
        get
        {
            return dFooterMargin;
        }
        set
        {
            dFooterMargin = value;
        }
    }

    public bool DifferentOddEven
    {
        get
        {
            return _differentOddEven;
        }
        set
        {
            _differentOddEven = value;
        }
    }

    public bool DifferentFirstPage
    {
        get
        {
            return _differentFirstPage;
        }
        set
        {
            _differentFirstPage = value;
        }
    }

    /// <summary>
    /// Gets or sets paper size.
    /// </summary>
    public PaperKind PaperSize
    {
        get
        {
            // Negative means unset, as with the -1 from ResetProperties, and falls back to A4.
            // Zero or positive values are cast as they are, even ones GetPaperSize has no case
            // for.
            if (paperKind >= 0)
            {
                return (PaperKind)paperKind;
            }
            return PaperKind.A4;
        }
        set
        {
            paperKind = (short)value;
        }
    }

    public SizeF PaperSizeInPoints
    {
        get
        {
            // Sizes are in points. Letter gives 612 x 792, which is 8.5 x 11 inches at 72 points
            // per inch, and an unset paperKind yields A4's 595.3 x 841.9.
            return GetPaperSize(PaperSize);
        }
    }

    /// <summary>
    /// Gets or sets the zoom percentage.
    /// </summary>
    public int ZoomPercent
    {
        get
        {
            // Stored values below 10 read as 10. For example, iZoom 5 returns 10, and WriteRecord
            // saves that 10.
            if (iZoom >= 10)
            {
                return (int)iZoom;
            }
            return 10;
        }
        set
        {
            // The comparison happens after the short cast, so an int beyond short range is
            // truncated before storing. A real change clears only DirtyFlag and leaves bit 256, so
            // IsDirty can stay true through HasUserChanges.
            if (iZoom != (short)value)
            {
                iZoom = (short)value;
                DirtyFlag = false;
            }
        }
    }

    public bool IsDirty
    {
        get
        {
            // True if either DirtyFlag or the stored bit 256 is set. A newly constructed instance
            // that has been read therefore takes its dirtiness from the PrintOptions bit.
            return DirtyFlag || HasUserChanges;
        }
        set
        {
            // Casting to ushort before OR, and masking with -257 (every bit but 256), sets or
            // clears bit 256 without disturbing the others. DirtyFlag is then set to match.
            _printOptions = value ? (short)((ushort)_printOptions | 256) : (short)(_printOptions & -257);
            DirtyFlag = value;
        }
    }

    internal bool HasUserChanges
    {
        get
        {
            // Reads only the stored bit; unlike IsDirty, the setter leaves DirtyFlag alone.
            return ((_printOptions & 256) != 0);
        }
        set
        {
            _printOptions = value ? (short)((ushort)_printOptions | 256) : (short)(_printOptions & -257);
        }
    }

    internal bool HasAnyText
    {
        get
        {
            // Goes through the getters, so null fields count as empty.
            return Header.Length > 0 || Footer.Length > 0 || HeaderOddPage.Length > 0 || HeaderEvenPage.Length > 0 || FooterOddPage.Length > 0 || FooterEvenPage.Length > 0;
        }
    }

    private void UpdateHeaderFooterFlag(string first, string second, HeaderFooterFlags flag)
    {
        // The flag records whether either the odd or the even string has text. Setters pass the
        // new value plus the other field's current value, so setting HeaderOddPage to "" while the
        // even header holds "x" keeps HeaderChanged set.
        if (string.IsNullOrEmpty(first) && string.IsNullOrEmpty(second))
        {
            // The double cast keeps the complement within 16 bits, so only this flag's bit is
            // cleared.
            _headerFooterFlags &= (ushort)~(ushort)flag;
            return;
        }
        _headerFooterFlags |= (ushort)flag;
    }

    public string HeaderOddPage
    {
        get
        {
            return _headerOddPage ?? string.Empty;
        }
        set
        {
            // The flag is updated before the field is stored, because the helper takes the new
            // value as an argument rather than reading the field.
            UpdateHeaderFooterFlag(value, _headerEvenPage, HeaderFooterFlags.HeaderChanged);
            _headerOddPage = value;
        }
    }

    public string HeaderEvenPage
    {
        get
        {
            return _headerEvenPage ?? string.Empty;
        }
        set
        {
            UpdateHeaderFooterFlag(_headerOddPage, value, HeaderFooterFlags.HeaderChanged);
            _headerEvenPage = value;
        }
    }

    public string FooterOddPage
    {
        get
        {
            return _footerOddPage ?? string.Empty;
        }
        set
        {
            UpdateHeaderFooterFlag(value, _footerEvenPage, HeaderFooterFlags.FooterChanged);
            _footerOddPage = value;
        }
    }

    public string FooterEvenPage
    {
        get
        {
            return _footerEvenPage ?? string.Empty;
        }
        set
        {
            UpdateHeaderFooterFlag(_footerOddPage, value, HeaderFooterFlags.FooterChanged);
            _footerEvenPage = value;
        }
    }

    public bool UseTextOverride
    {
        get
        {
            // Bit 4 is HeaderFooterFlags.ThirdSection written as a literal. WriteRecord skips the
            // HEADERFOOTER record when the flags equal exactly 4.
            return (_headerFooterFlags & 4) != 0;
        }
        set
        {
            // -5 is every bit except 4, so the false branch clears only bit 4. UseCustomFont does
            // the same with -9 for bit 8.
            _headerFooterFlags = value ? (ushort)(_headerFooterFlags | 4) : (ushort)(_headerFooterFlags & -5);
        }
    }

    public bool UseCustomFont
    {
        get
        {
            return (_headerFooterFlags & 8) != 0;
        }
        set
        {
            _headerFooterFlags = value ? (ushort)(_headerFooterFlags | 8) : (ushort)(_headerFooterFlags & -9);
        }
    }

    internal bool AutoFitWidth
    {
        get
        {
            // Bit 64 of _printOptions, with AutoFitHeight using bit 128. Both are set by the
            // constructor's 3265 and saved through PrintOptions, apart from PageFlags.FitToPage in
            // iFlags.
            return (_printOptions & 64) != 0;
        }
        set
        {
            _printOptions = (value ? (short)((ushort)_printOptions | 64) : (short)(_printOptions & -65));
        }
    }

    internal bool AutoFitHeight
    {
        get
        {
            return 0 != (_printOptions & 128);
        }
        set
        {
            _printOptions = (value ? (short)((ushort)_printOptions | 128) : (short)(_printOptions & -129));
        }
    }

    /// <summary>
    /// Gets or sets the scale percentage.
    /// </summary>
    public int ScalePercent
    {
        get
        {
            // Non-positive stored values read as 1, so WriteRecord never writes a scale below 1.
            if (iScale <= 0)
            {
                return 1;
            }
            return iScale;
        }
        set
        {
            // A value below 1 only clears ScaleEnabled and keeps the previous iScale. After
            // setting 75 and then 0, the property still reads 75 with the flag off.
            if (value < 1)
            {
                SetFlag(PageFlags.ScaleEnabled, false);
                return;
            }

            // Values above short.MaxValue are truncated by the cast.
            iScale = (short)value;
            SetFlag(PageFlags.ScaleEnabled, true);
        }
    }

    /// <summary>
    /// Gets or sets the number of pages wide to fit the sheet to.
    /// </summary>
    public int PagesWide
    {
        get
        {
            // Any negative, whether the constructor's -1 or one read from SETUP, reads as 0, and
            // WriteRecord writes that 0.
            if (pagesWide < 0)
            {
                return 0;
            }
            return (int)pagesWide;
        }
        set
        {
            // Negatives are clamped to 0. Only a change to a positive count marks the setup dirty;
            // resetting to 0 leaves IsDirty as it was.
            if (value < 0)
            {
                value = 0;
            }

            if (pagesWide != (short)value)
            {
                pagesWide = (short)value;
                if (value > 0)
                {
                    IsDirty = true;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the number of pages tall to fit the sheet to.
    /// </summary>
    public int PagesTall
    {
        get
        {
            if (pagesTall < 0)
            {
                return 0;
            }
            return (int)pagesTall;
        }
        set
        {
            if (value < 0)
            {
                value = 0;
            }

            // Same rules as PagesWide: clamp, compare after the short cast, and mark dirty only on
            // a change to a positive count.
            if (pagesTall != (short)value)
            {
                pagesTall = (short)value;
                if (value > 0)
                {
                    IsDirty = true;
                }
            }
        }
    }

    /// <summary>
    /// Gets or sets the number of copies to print.
    /// </summary>
    public int Copies
    {
        get
        {
            // Zero or negative reads as 1, so WriteRecord never saves fewer than one copy.
            if (iPrintNumberOfCopies <= 0)
            {
                return 1;
            }
            return (int)iPrintNumberOfCopies;
        }
        set
        {
            // Negatives are stored as 0, which the getter reports as 1, so setting 0 or -3 reads
            // back 1.
            if (value < 0)
            {
                value = 0;
            }
            iPrintNumberOfCopies = ((short)value);
        }
    }

    public bool FitToPage
    {
        get
        {
            // Bit 1 of iFlags, saved in SETUP. It is separate from the AutoFitWidth and
            // AutoFitHeight bits in _printOptions.
            return GetFlag(PageFlags.FitToPage);
        }
        set
        {
            SetFlag(PageFlags.FitToPage, value);
        }
    }

    public bool UseDefaultSettings
    {
        get
        {
            // True only when neither Custom nor UsePrinterDefaults is set. A new instance has
            // UsePrinterDefaults set and so reads false.
            return !GetFlag(PageFlags.Custom) && !GetFlag(PageFlags.UsePrinterDefaults);
        }
        set
        {
            // Setting true clears UsePrinterDefaults and setting false sets it. Custom is cleared
            // in both cases, so the getter then returns exactly the assigned value.
            SetFlag(PageFlags.UsePrinterDefaults, !value);
            SetFlag(PageFlags.Custom, false);
        }
    }

    public bool DraftMode
    {
        get
        {
            return GetFlag(PageFlags.Draft);
        }
        set
        {
            SetFlag(PageFlags.Draft, value);
        }
    }

    public bool Landscape
    {
        get
        {
            // PageFlags.Landscape and LandscapeLegacy are the same bit 16, so either name reads
            // and writes the same state.
            return GetFlag(PageFlags.Landscape);
        }
        set
        {
            SetFlag(PageFlags.Landscape, value);
        }
    }

    public object LeftHeaderPicture
    {
        get
        {
            // Returns the stored PictureShape typed as object. The setter also accepts an Image
            // and wraps it.
            return leftHeaderPicture;
        }
        set
        {
            SetPicture(value, ref leftHeaderPicture);
        }
    }

    public object CenterHeaderPicture
    {
        get
        {
            return centerHeaderPicture;
        }
        set
        {
            SetPicture(value, ref centerHeaderPicture);
        }
    }

    public object RightHeaderPicture
    {
        get
        {
            return rightHeaderPicture;
        }
        set
        {
            SetPicture(value, ref rightHeaderPicture);
        }
    }

    public object LeftFooterPicture
    {
        get
        {
            return leftFooterPicture;
        }
        set
        {
            SetPicture(value, ref leftFooterPicture);
        }
    }

    public object CenterFooterPicture
    {
        get
        {
            return centerFooterPicture;
        }
        set
        {
            SetPicture(value, ref centerFooterPicture);
        }
    }

    public object RightFooterPicture
    {
        get
        {
            return rightFooterPicture;
        }
        set
        {
            SetPicture(value, ref rightFooterPicture);
        }
    }

    private void SetPicture(object picture, ref PictureShape dstPicture)
    {
        // Each accepted case ends with RefreshHeaderFooter, which adds an &G code to the matching
        // section of every header or footer string when the new picture has an image.
        if (picture == null)
        {
            // Clearing the slot also refreshes, but RefreshHeaderFooter only adds &G codes, so one
            // already in the text remains.
            dstPicture = null;
            RefreshHeaderFooter();
        }
        else if (picture is PictureShape)
        {
            dstPicture = (PictureShape)picture;
            RefreshHeaderFooter();
        }
        else if (picture is Image)
        {
            // A bare Image is wrapped in a new PictureShape, so the getter returns the wrapper
            // rather than the assigned Image.
            dstPicture = new PictureShape((Image)picture);
            RefreshHeaderFooter();
        }
        else
        {
            // Any other type is rejected before the slot changes, leaving the previous picture in
            // place.
            throw new ArgumentException("Header/FooterPicture value must be Image or XLPictureShape.");
        }
    }

    #region PaperSize
    static internal SizeF GetPaperSize(PaperKind kind)
    {
        // Widths and heights are in points. Rotated kinds such as A4Rotated list the plain kind's
        // dimensions swapped (841.9 x 595.3 against 595.3 x 841.9), and several variants share one
        // size.
        switch (kind)
        {
            case PaperKind.A2:
                return new SizeF(1190.6f, 1683.8f);

            case PaperKind.A3:
                return new SizeF(841.9f, 1190.6f);

            case PaperKind.A3Extra:
                return new SizeF(912.8f, 1261.4f);

            case PaperKind.A3ExtraTransverse:
                return new SizeF(912.8f, 1261.4f);

            case PaperKind.A3Rotated:
                return new SizeF(1190.6f, 841.9f);

            case PaperKind.A3Transverse:
                return new SizeF(841.9f, 1190.6f);

            case PaperKind.A4:
                return new SizeF(595.3f, 841.9f);

            case PaperKind.A4Extra:
                return new SizeF(669f, 912.8f);

            case PaperKind.A4Plus:
                return new SizeF(595.3f, 935.4f);

            case PaperKind.A4Rotated:
                return new SizeF(841.9f, 595.3f);

            case PaperKind.A4Small:
                return new SizeF(595.3f, 841.9f);

            case PaperKind.A4Transverse:
                return new SizeF(595.3f, 841.9f);

            case PaperKind.A5:
                return new SizeF(419.5f, 595.3f);

            case PaperKind.A5Extra:
                return new SizeF(493.2f, 666.1f);

            case PaperKind.A5Rotated:
                return new SizeF(595.3f, 419.5f);

            case PaperKind.A5Transverse:
                return new SizeF(419.5f, 595.3f);

            case PaperKind.A6:
                return new SizeF(297.6f, 419.5f);

            case PaperKind.A6Rotated:
                return new SizeF(419.5f, 297.6f);

            case PaperKind.APlus:
                return new SizeF(643.5f, 1009.1f);

            case PaperKind.B4:
                return new SizeF(708.7f, 1000.6f);

            case PaperKind.B4Envelope:
                return new SizeF(708.7f, 1000.6f);

            case PaperKind.B4JisRotated:
                return new SizeF(1031.8f, 728.5f);

            case PaperKind.B5:
                return new SizeF(498.9f, 708.7f);

            case PaperKind.B5Envelope:
                return new SizeF(498.9f, 708.7f);

            case PaperKind.B5Extra:
                return new SizeF(569.8f, 782.4f);

            case PaperKind.B5JisRotated:
                return new SizeF(728.5f, 515.9f);

            case PaperKind.B5Transverse:
                return new SizeF(515.9f, 728.5f);

            case PaperKind.B6Envelope:
                return new SizeF(498.9f, 354.3f);

            case PaperKind.B6Jis:
                return new SizeF(362.8f, 515.9f);

            case PaperKind.B6JisRotated:
                return new SizeF(515.9f, 362.8f);

            case PaperKind.BPlus:
                return new SizeF(864.6f, 1380.5f);

            case PaperKind.C3Envelope:
                return new SizeF(918.4f, 1298.3f);

            case PaperKind.C4Envelope:
                return new SizeF(649.1f, 918.4f);

            case PaperKind.C5Envelope:
                return new SizeF(459.2f, 649.1f);

            case PaperKind.C65Envelope:
                return new SizeF(323.1f, 649.1f);

            case PaperKind.C6Envelope:
                return new SizeF(323.1f, 459.2f);

            case PaperKind.CSheet:
                return new SizeF(1224f, 1584f);

            case PaperKind.DLEnvelope:
                return new SizeF(311.8f, 623.6f);

            case PaperKind.DSheet:
                return new SizeF(1584f, 2448f);

            case PaperKind.ESheet:
                return new SizeF(2448f, 3168f);

            case PaperKind.Executive:
                return new SizeF(522f, 756f);

            case PaperKind.Folio:
                return new SizeF(612f, 936f);

            case PaperKind.GermanLegalFanfold:
                return new SizeF(612f, 936f);

            case PaperKind.GermanStandardFanfold:
                return new SizeF(612f, 864f);

            case PaperKind.InviteEnvelope:
                return new SizeF(623.6f, 623.6f);

            case PaperKind.IsoB4:
                return new SizeF(708.7f, 1000.6f);

            case PaperKind.ItalyEnvelope:
                return new SizeF(311.8f, 652f);

            case PaperKind.JapaneseDoublePostcard:
                return new SizeF(566.9f, 419.5f);

            case PaperKind.JapaneseDoublePostcardRotated:
                return new SizeF(419.5f, 566.9f);

            case PaperKind.JapanesePostcard:
                return new SizeF(283.5f, 419.5f);

            case PaperKind.JapanesePostcardRotated:
                return new SizeF(419.5f, 283.5f);

            case PaperKind.Ledger:
                return new SizeF(1224f, 792f);

            case PaperKind.Legal:
                return new SizeF(612f, 1008f);

            case PaperKind.LegalExtra:
                return new SizeF(667.8f, 1080f);

            case PaperKind.Letter:
                return new SizeF(612f, 792f);

            case PaperKind.LetterExtra:
                return new SizeF(667.8f, 864f);

            case PaperKind.LetterExtraTransverse:
                return new SizeF(667.8f, 864f);

            case PaperKind.LetterPlus:
                return new SizeF(612f, 933.1f);

            case PaperKind.LetterRotated:
                return new SizeF(792f, 612f);

            case PaperKind.LetterSmall:
                return new SizeF(612f, 792f);

            case PaperKind.LetterTransverse:
                return new SizeF(595.8f, 792f);

            case PaperKind.MonarchEnvelope:
                return new SizeF(279f, 540f);

            case PaperKind.Note:
                return new SizeF(612f, 792f);

            case PaperKind.Number10Envelope:
                return new SizeF(297f, 684f);

            case PaperKind.Number11Envelope:
                return new SizeF(324f, 747f);

            case PaperKind.Number12Envelope:
                return new SizeF(342f, 792f);

            case PaperKind.Number14Envelope:
                return new SizeF(360f, 828f);

            case PaperKind.Number9Envelope:
                return new SizeF(243.7f, 639f);

            case PaperKind.PersonalEnvelope:
                return new SizeF(261f, 468f);

            case PaperKind.Prc16K:
                return new SizeF(413.9f, 609.4f);

            case PaperKind.Prc16KRotated:
                return new SizeF(413.9f, 609.4f);

            case PaperKind.Prc32K:
                return new SizeF(275f, 428f);

            case PaperKind.Prc32KBig:
                return new SizeF(275f, 428f);

            case PaperKind.Prc32KBigRotated:
                return new SizeF(275f, 428f);

            case PaperKind.Prc32KRotated:
                return new SizeF(275f, 428f);

            case PaperKind.PrcEnvelopeNumber1:
                return new SizeF(289.1f, 467.7f);

            case PaperKind.PrcEnvelopeNumber10:
                return new SizeF(918.4f, 1298.3f);

            case PaperKind.PrcEnvelopeNumber10Rotated:
                return new SizeF(1298.3f, 918.4f);

            case PaperKind.PrcEnvelopeNumber1Rotated:
                return new SizeF(467.7f, 289.1f);

            case PaperKind.PrcEnvelopeNumber2:
                return new SizeF(289.1f, 498.9f);

            case PaperKind.PrcEnvelopeNumber2Rotated:
                return new SizeF(498.9f, 289.1f);

            case PaperKind.PrcEnvelopeNumber3:
                return new SizeF(354.3f, 498.9f);

            case PaperKind.PrcEnvelopeNumber3Rotated:
                return new SizeF(498.9f, 354.3f);

            case PaperKind.PrcEnvelopeNumber4:
                return new SizeF(311.8f, 589.6f);

            case PaperKind.PrcEnvelopeNumber4Rotated:
                return new SizeF(589.6f, 311.8f);

            case PaperKind.PrcEnvelopeNumber5:
                return new SizeF(311.8f, 623.6f);

            case PaperKind.PrcEnvelopeNumber5Rotated:
                return new SizeF(623.6f, 311.8f);

            case PaperKind.PrcEnvelopeNumber6:
                return new SizeF(340.2f, 652f);

            case PaperKind.PrcEnvelopeNumber6Rotated:
                return new SizeF(652f, 340.2f);

            case PaperKind.PrcEnvelopeNumber7:
                return new SizeF(453.5f, 652f);

            case PaperKind.PrcEnvelopeNumber7Rotated:
                return new SizeF(652f, 453.5f);

            case PaperKind.PrcEnvelopeNumber8:
                return new SizeF(340.2f, 875.9f);

            case PaperKind.PrcEnvelopeNumber8Rotated:
                return new SizeF(875.9f, 340.2f);

            case PaperKind.PrcEnvelopeNumber9:
                return new SizeF(649.1f, 918.4f);

            case PaperKind.PrcEnvelopeNumber9Rotated:
                return new SizeF(918.4f, 649.1f);

            case PaperKind.Quarto:
                return new SizeF(609.4f, 779.5f);

            case PaperKind.Standard10x11:
                return new SizeF(720f, 792f);

            case PaperKind.Standard10x14:
                return new SizeF(720f, 1008f);

            case PaperKind.Standard11x17:
                return new SizeF(792f, 1224f);

            case PaperKind.Standard12x11:
                return new SizeF(864f, 792f);

            case PaperKind.Standard15x11:
                return new SizeF(1080f, 792f);

            case PaperKind.Standard9x11:
                return new SizeF(648f, 792f);

            case PaperKind.Statement:
                return new SizeF(396f, 612f);

            case PaperKind.Tabloid:
                return new SizeF(792f, 1224f);

            case PaperKind.TabloidExtra:
                return new SizeF(841.7f, 1296f);

            case PaperKind.USStandardFanfold:
                return new SizeF(1071f, 792f);

            default:
                // Any kind without a case, including PaperKind.Custom, recurses once to the Letter
                // entry of 612 x 792.
                return GetPaperSize(PaperKind.Letter);
        }
    }
    #endregion PaperSize

    #endregion ** object model

    #region INTERNAL
    /// <summary>
    /// Reads one record, chosen by r.Kind, into the matching fields. Record kinds this class does
    /// not know are ignored. Setters are bypassed, except for the odd/even header and footer
    /// strings.
    /// </summary>
    internal void ReadRecord(RecordReader r)
    {
        switch (r.Kind)
        {
            case RecordKind.HEADER:
                // Stored raw without running RefreshHeaderFooter. Any &G codes for pictures are
                // added when a picture is assigned or on the next WriteRecord.
                _header = r.ReadString(true);
                break;
            case RecordKind.FOOTER:
                _footer = r.ReadString(true);
                break;
            case RecordKind.BlackAndWhite:
                _blackAndWhite = (r.ReadInt16() != 0);
                break;
            case RecordKind.DraftQuality:
                _draftQuality = (r.ReadInt16() != 0);
                break;
            case RecordKind.LEFTMARGIN:
                dMarginLeft = r.ReadDouble();
                break;
            case RecordKind.RIGHTMARGIN:
                dMarginRight = r.ReadDouble();
                break;
            case RecordKind.TOPMARGIN:
                dMarginTop = r.ReadDouble();
                break;
            case RecordKind.BOTTOMMARGIN:
                dMarginBottom = r.ReadDouble();
                break;
            case RecordKind.DifferentOddEven:
                _differentOddEven = (r.ReadInt16() != 0);
                break;
            case RecordKind.DifferentFirstPage:
                _differentFirstPage = (r.ReadInt16() != 0);
                break;
            case RecordKind.PrintOptions:
                // Replaces all bits, including 256, so HasUserChanges and the AutoFit properties
                // follow the record rather than the constructor's 3265.
                _printOptions = r.ReadInt16();
                break;
            case RecordKind.SETUP:
                {
                    // Field order must match WriteRecord's SETUP output: paper kind, zoom, scale,
                    // pages wide, pages tall, flags, paper width and height, header and footer
                    // margins, copies.
                    paperKind = r.ReadInt16();
                    iZoom = r.ReadInt16();
                    iScale = r.ReadInt16();
                    pagesWide = r.ReadInt16();
                    pagesTall = r.ReadInt16();
                    // Read as ushort, so the constructor's flags are replaced entirely by the 16
                    // stored bits.
                    iFlags = r.ReadUInt16();
                    iPaperWidth = r.ReadInt16();
                    iPaperHeight = r.ReadInt16();
                    dHeaderMargin = r.ReadDouble();
                    dFooterMargin = r.ReadDouble();
                    iPrintNumberOfCopies = r.ReadInt16();

                    // SettingsChanged in the flags just read triggers ResetProperties, which
                    // replaces the paper kind, zoom, copies and paper size read above and sets
                    // UsePrinterDefaults. WriteRecord always clears this bit before saving SETUP.
                    if (GetFlag(PageFlags.SettingsChanged))
                    {
                        ResetProperties();
                    }
                }
                break;
            case RecordKind.HEADERFOOTER:
                {
                    //ignore bounding rect
                    r.ReadInt16();
                    r.ReadInt16();
                    r.ReadInt32();
                    r.ReadInt32();

                    // The 16 bytes are consumed to keep the reader aligned with the strings that
                    // follow. WriteRecord writes an empty GUID in this place.
                    Guid unusedGuidProperty = new Guid(r.ReadBytes(16));

                    //flags
                    _headerFooterFlags = r.ReadUInt16();

                    //header/footer data length
                    short headerOddLength = r.ReadInt16();
                    short headerEvenLength = r.ReadInt16();
                    short footerOddLength = r.ReadInt16();
                    short footerEvenLength = r.ReadInt16();

                    //header/footer data
                    if (headerOddLength > 0)
                    {
                        // Each read string also updates HeaderChanged or FooterChanged on top of
                        // the flags just loaded. The lengths only decide whether a string is
                        // present, and strings follow in odd header, even header, odd footer, even
                        // footer order, as WriteRecord writes them.
                        HeaderOddPage = r.ReadString(true);
                    }

                    if (headerEvenLength > 0)
                    {
                        HeaderEvenPage = r.ReadString(true);
                    }

                    if (footerOddLength > 0)
                    {
                        FooterOddPage = r.ReadString(true);
                    }

                    if (footerEvenLength > 0)
                    {
                        FooterEvenPage = r.ReadString(true);
                    }
                }
                break;
        }
    }

    internal void WriteRecord(RecordWriter w)
    {
        // Runs first so the saved header and footer strings carry an &G code for each section
        // whose picture has an image.
        RefreshHeaderFooter();

        w.BeginRecord(RecordKind.PrintOptions);
        // PrintOptions is always written, even when every optional record below is skipped.
        w.Write(_printOptions);
        w.EndRecord();

        // only write out header/footer if necessary
        if (Header != null && Header.Length > 0)
        {
            // The getters never return null, so these records appear only when text exists.
            w.BeginRecord(RecordKind.HEADER);
            w.WriteString(Header);
            w.EndRecord();
        }
        if (Footer != null && Footer.Length > 0)
        {
            w.BeginRecord(RecordKind.FOOTER);
            w.WriteString(Footer);
            w.EndRecord();
        }
        // Written only when true, with the value 1; ReadRecord treats any non-zero value as true.
        if (BlackAndWhite)
        {
            w.BeginRecord(RecordKind.BlackAndWhite);
            w.Write((short)0x0001);
            w.EndRecord();
        }
        if (DraftQuality)
        {
            w.BeginRecord(RecordKind.DraftQuality);
            w.Write((short)0x0001);
            w.EndRecord();
        }

        // The -1 default marks an unset margin, so its record is omitted.
        if (LeftMargin >= 0)
        {
            w.BeginRecord(RecordKind.LEFTMARGIN);
            w.Write(LeftMargin);
            w.EndRecord();
        }

        if (RightMargin >= 0)
        {
            w.BeginRecord(RecordKind.RIGHTMARGIN);
            w.Write(RightMargin);
            w.EndRecord();
        }

        if (TopMargin >= 0)
        {
            w.BeginRecord(RecordKind.TOPMARGIN);
            w.Write(TopMargin);
            w.EndRecord();
        }

        if (BottomMargin >= 0)
        {
            w.BeginRecord(RecordKind.BOTTOMMARGIN);
            w.Write(BottomMargin);
            w.EndRecord();
        }

        // Fallback chain: HeaderMargin, else half of TopMargin, else 0.5. With HeaderMargin -1 and
        // TopMargin 1.0 this gives 0.5; if TopMargin is also -1 the half is -0.5, so 0.5 is used.
        // The footer margin follows the same rule from BottomMargin.
        double hm = HeaderMargin;
        if (hm < 0)
        {
            hm = TopMargin / 2.0;
        }

        if (hm < 0)
        {
            hm = 0.5;
        }

        double fm = FooterMargin;
        if (fm < 0)
        {
            fm = BottomMargin / 2.0;
        }

        if (fm < 0)
        {
            fm = 0.5;
        }

        // Cleared before SETUP is written, so reading this output back does not trigger
        // ResetProperties.
        SetFlag(PageFlags.SettingsChanged, false);

        w.BeginRecord(RecordKind.SETUP);
        // Values go through the getters, so unset fields are saved normalized: paperKind -1 as A4,
        // zoom at least 10, scale and copies at least 1, negative page counts as 0. The header and
        // footer margins computed above replace negative stored ones.
        w.Write((short)PaperSize);
        w.Write((short)ZoomPercent);
        w.Write((short)ScalePercent);
        w.Write((short)PagesWide);
        w.Write((short)PagesTall);
        // The cast keeps the low 16 bits of iFlags, matching the ReadUInt16 in ReadRecord.
        w.Write((short)iFlags);
        w.Write(iPaperWidth);
        w.Write(iPaperHeight);
        w.Write(hm);
        w.Write(fm);
        w.Write((short)Copies);

        w.EndRecord();

        // Skipped only when the flags equal exactly 4. The constructor's 12 does not match, so a
        // new instance still writes this record with empty strings.
        if (_headerFooterFlags != 4)
        {
            Guid none = Guid.Empty;
            w.BeginRecord(RecordKind.HEADERFOOTER);
            // The fixed short, short and two ints fill the bounding-rect fields that ReadRecord
            // discards, and an empty GUID follows in place of the one it discards.
            w.Write((short)0x0898);
            w.Write((short)0);
            w.Write(0);
            w.Write(0);
            w.Write(none.ToByteArray());
            w.Write((short)_headerFooterFlags);
            // Lengths are character counts, which ReadRecord only tests for a positive value; each
            // non-empty string then follows in the same order.
            w.Write((short)HeaderOddPage.Length);
            w.Write((short)HeaderEvenPage.Length);
            w.Write((short)FooterOddPage.Length);
            w.Write((short)FooterEvenPage.Length);
            if (HeaderOddPage.Length > 0)
            {
                w.WriteString(HeaderOddPage);
            }
            if (HeaderEvenPage.Length > 0)
            {
                w.WriteString(HeaderEvenPage);
            }
            if (FooterOddPage.Length > 0)
            {
                w.WriteString(FooterOddPage);
            }
            if (FooterEvenPage.Length > 0)
            {
                w.WriteString(FooterEvenPage);
            }
            w.EndRecord();
        }
    }

    private bool GetFlag(PageFlags flag)
    {
        // True when any bit of the given flag is set in iFlags.
        return (iFlags & (uint)flag) != 0u;
    }

    private void SetFlag(PageFlags flag, bool value)
    {
        // Sets or clears only this flag's bits, keeping the other PageFlags in iFlags.
        if (value)
        {
            iFlags |= (uint)flag;
            return;
        }
        iFlags &= ~(uint)flag;
    }

    internal int PictureCount
    {
        get
        {
            // Counts only slots whose PictureShape has a non-null Image, so the result ranges from
            // 0 to 6.
            int ret = 0;
            if (LeftHeaderPicture is PictureShape && ((PictureShape)LeftHeaderPicture).Image != null)
            {
                ret++;
            }
            if (CenterHeaderPicture is PictureShape && ((PictureShape)CenterHeaderPicture).Image != null)
            {
                ret++;
            }
            if (RightHeaderPicture is PictureShape && ((PictureShape)RightHeaderPicture).Image != null)
            {
                ret++;
            }
            if (LeftFooterPicture is PictureShape && ((PictureShape)LeftFooterPicture).Image != null)
            {
                ret++;
            }
            if (CenterFooterPicture is PictureShape && ((PictureShape)CenterFooterPicture).Image != null)
            {
                ret++;
            }
            if (RightFooterPicture is PictureShape && ((PictureShape)RightFooterPicture).Image != null)
            {
                ret++;
            }
            return ret;
        }
    }

    internal bool TryAssignPicture(PictureShape s)
    {
        // Returns false for null and for captions whose first two characters are not one of the
        // six section codes.
        if (s == null)
        {
            return false;
        }

        bool recognized = false;

        string prefix;
        // Captions shorter than two characters get an empty prefix that matches no case. Caption
        // "CF1" gives "CF" and fills the center footer, while "cf1" matches nothing because the
        // switch is case-sensitive.
        if (s.Caption.Length < 2)
        {
            prefix = string.Empty;
        }
        else
        {
            prefix = s.Caption.Substring(0, 2);
        }

        switch (prefix)
        {
            case "LH":
                // Assigning through the property runs SetPicture, so each recognized shape also
                // refreshes the header and footer text.
                LeftHeaderPicture = s;
                recognized = true;
                break;
            case "CH":
                CenterHeaderPicture = s;
                recognized = true;
                break;
            case "RH":
                RightHeaderPicture = s;
                recognized = true;
                break;
            case "LF":
                LeftFooterPicture = s;
                recognized = true;
                break;
            case "CF":
                CenterFooterPicture = s;
                recognized = true;
                break;
            case "RF":
                RightFooterPicture = s;
                recognized = true;
                break;
        }
        return recognized;
    }

    internal void RefreshHeaderFooter()
    {
        // Header and Footer are always resolved, even when empty, so an empty header with a left
        // picture that has an image becomes "&L&G". The odd/even strings are touched only when
        // they already have text.
        Header = ResolveHeader(Header);
        Footer = ResolveFooter(Footer);

        if (HeaderOddPage.Length > 0)
        {
            // Reassigning through the setter also refreshes HeaderChanged in _headerFooterFlags.
            HeaderOddPage = ResolveHeader(HeaderOddPage);
        }

        if (HeaderEvenPage.Length > 0)
        {
            // The even-page header is resolved against the header pictures, and the odd-page
            // footer against the footer pictures, matching the property names.
            HeaderEvenPage = ResolveHeader(HeaderEvenPage);
        }

        if (FooterOddPage.Length > 0)
        {
            FooterOddPage = ResolveFooter(FooterOddPage);
        }

        if (FooterEvenPage.Length > 0)
        {
            FooterEvenPage = ResolveFooter(FooterEvenPage);
        }
    }

    private string ResolveHeader(string header)
    {
        // Splits the text into section lists, appends &G to each list whose header picture slot
        // has an image, and rebuilds the string in L, C, R order. A second run finds the &G
        // element and adds no other.
        GetHeaderPictures(header, out List<string> left, out List<string> center, out List<string> right);
        ResolveHeaderPicture(leftHeaderPicture, left);
        ResolveHeaderPicture(centerHeaderPicture, center);
        ResolveHeaderPicture(rightHeaderPicture, right);
        return GenerateHeader(left, center, right);
    }

    private string ResolveFooter(string footer)
    {
        // Same steps as ResolveHeader, but against the three footer picture slots.
        GetHeaderPictures(footer, out List<string> left, out List<string> center, out List<string> right);
        ResolveHeaderPicture(leftFooterPicture, left);
        ResolveHeaderPicture(centerFooterPicture, center);
        ResolveHeaderPicture(rightFooterPicture, right);
        return GenerateHeader(left, center, right);
    }

    static private void ResolveHeaderPicture(PictureShape picture, List<string> parts)
    {
        // Contains compares whole list elements, so only an element exactly equal to "&G" counts;
        // the new code goes at the end of that section's text.
        if ((picture != null) && (picture.Image != null) && (parts.Contains("&G") == false))
        {
            parts.Add("&G");
        }
    }


    static void GetHeaderPictures(string header, out List<string> left, out List<string> center, out List<string> right)
    {
        left = new List<string>();
        center = new List<string>();
        right = new List<string>();

        // Null or empty text yields three empty lists, which GenerateHeader turns into an empty
        // string.
        if ((header == null) || (0 == header.Length))
        {
            return;
        }

        List<string> currentPart = null;
        string[] tokens = header.Split(new char[] { '&' });
        // Text with no '&' has no section codes and goes entirely to the center section.
        if (tokens.Length == 1)
        {
            center.Add(tokens[0]);
            return;
        }
        for (int i = 0; i < tokens.Length; ++i)
        {
            // Split removes the separators, so each token after the first gets its '&' back; the
            // first token is the text before any code.
            string s = (i > 0) ? ("&" + tokens[i]) : tokens[i];
            // An empty token comes from "&&" or a leading '&'. It skips the section test and,
            // after the first token, adds a lone "&" to the current section, so "A&&B" gives
            // center ["A", "&", "&B"] and rebuilds as "&CA&&B".
            if (tokens[i].Length > 0)
            {
                // Section codes are matched case-sensitively and stripped; any other code, such as
                // &P, stays in the current section. For example, "&LPage &P&CTitle" gives left
                // ["Page ", "&P"] and center ["Title"].
                if (s.StartsWith("&L"))
                {
                    s = s.Substring(2);
                    currentPart = left;
                }
                else if (s.StartsWith("&C"))
                {
                    s = s.Substring(2);
                    currentPart = center;
                }
                else if (s.StartsWith("&R"))
                {
                    s = s.Substring(2);
                    currentPart = right;
                }
                else if (currentPart == null)
                {
                    // Text before the first section code goes to the center section, so "Hi&RX"
                    // gives center ["Hi"] and right ["X"].
                    currentPart = center;
                }
            }

            if (currentPart != null)
            {
                currentPart.Add(s);
            }
        }
    }

    static string GenerateHeader(List<string> left, List<string> center, List<string> right)
    {
        // Writes each non-empty list behind its code in L, C, R order, so input order is not kept:
        // "&RA&LB" comes back as "&LB&RA", and "&LA&LB" merges into "&LAB". Empty lists get no
        // code.
        StringBuilder s = new StringBuilder();
        if ((left != null) && (left.Count > 0))
        {
            s.Append("&L");
            foreach (string e in left)
            {
                s.Append(e);
            }
        }
        if ((center != null) && (center.Count > 0))
        {
            s.Append("&C");
            foreach (string e in center)
            {
                s.Append(e);
            }
        }
        if ((right != null) && (right.Count > 0))
        {
            s.Append("&R");
            foreach (string e in right)
            {
                s.Append(e);
            }
        }
        return s.ToString();
    }

    [Flags]
    private enum PageFlags : int
    {
        /// <summary>
        /// Bit values tested in iFlags by GetFlag and SetFlag. Landscape and LandscapeLegacy share
        /// 16, and no member uses 32.
        /// </summary>
        FitToPage = 1,
        UsePrinterDefaults = 2,
        SettingsChanged = 4,
        Draft = 8,
        Landscape = 16,
        LandscapeLegacy = 16,
        Custom = 64,
        ScaleEnabled = 128,
    }

    [Flags]
    private enum ExtendedFlags : int
    {
        OptionOne = 1,
        OptionTwo = 16,
        OptionThree = 32,
        OptionFour = 64,
        OptionFive = 128,
        OptionSix = 256,
        OptionSeven = 512,
        OptionEight = 1024,
        OptionNine = 2048,
        OptionTen = 16384,
        OptionEleven = 32768,
    }

    [Flags]
    private enum HeaderFooterFlags : ushort
    {
        /// <summary>
        /// UpdateHeaderFooterFlag maintains HeaderChanged and FooterChanged. Bits 4 and 8 are the
        /// ones UseTextOverride and UseCustomFont test as literals.
        /// </summary>
        HeaderChanged = 1,
        FooterChanged = 2,
        ThirdSection = 4,
        FourthSection = 8,
    }
    #endregion INTERNAL
}
