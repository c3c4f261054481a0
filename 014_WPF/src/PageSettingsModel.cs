/*
 * Holds the page settings edited in a page setup panel: orientation, a paper size picked from a
 * static millimeter table, a custom size and four margins, and raises PropertyChanged when a
 * public setting changes value. SetCustomPageSize stores a size as custom and then matches it
 * against the table, so PageWidth and PageHeight give table dimensions for a known paper and the
 * stored custom ones otherwise. Callers set and clear one bit per setting row in a shared mask,
 * and PageSettingsView.Apply does nothing while any bit is set.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Printing;
using C1.WPF.FlexViewer.Resources;

internal class PageSettingsModel : INotifyPropertyChanged
{
    #region State

    /// <summary>
    /// Distinct single bits, so several combine in one int; PageSettingsView gives one to each of
    /// its six rows, e.g. MarginLeftFlag | MarginTopFlag is 0x14.
    /// </summary>
    internal const int
        OrientationFlag = 0x01,
        PageSizeFlag = 0x02,
        MarginLeftFlag = 0x04,
        MarginRightFlag = 0x08,
        MarginTopFlag = 0x10,
        MarginBottomFlag = 0x20;

    /// <summary>
    /// Combination of the flags above; zero means no row has its bit set, which is the only state
    /// in which PageSettingsView.Apply writes to the document.
    /// </summary>
    private int _changes;

    internal int ChangedFlags
    {
        get { return _changes; }
        // Replaces the whole mask, unlike SetChangedFlag and ClearChangedFlag, which touch only
        // the bits they are given.
        set { _changes = value; }
    }

    #endregion
    #region Initialization

    /// <summary>
    /// Index 0 of the table holds 8.5 by 11 inches, so a new model reports 215.9 by 279.4 through
    /// PageWidth and PageHeight until SetCustomPageSize runs.
    /// </summary>
    internal PageSettingsModel()
    {
        _customWidth = _sizes[0].Width;
        _customHeight = _sizes[0].Height;
    }

    #endregion
    #region Orientation, paper size

    private bool _orientation;
    private PageMediaSizeName _sizeName;
    /// <summary>
    /// A position in _sizes, where 0 means the custom size and is the starting value. _sizeName
    /// follows it through PageSizeIndex, but setting PageMediaSize alone leaves this index
    /// unchanged.
    /// </summary>
    private int _sizeIndex;
    /// <summary>
    /// Kept even when a table entry matches, so setting PageSizeIndex back to 0 brings these
    /// dimensions back.
    /// </summary>
    private double _customWidth, _customHeight;

    /// <summary>
    /// Gets or sets the value that will determine the orientation of the pages.
    /// </summary>
    public bool IsLandscape
    {
        get { return _orientation; }
        set
        {
            // Exact comparison, so assigning the current value raises no event; the other setters
            // follow the same rule.
            if (_orientation != value)
            {
                _orientation = value;
                OnPropertyChanged("IsLandscape");
            }
        }
    }

    /// <summary>
    /// Gets or sets the value that will determine the size of the pages.
    /// </summary>
    public PageMediaSizeName PageMediaSize
    {
        get { return _sizeName; }
        set
        {
            if (_sizeName != value)
            {
                _sizeName = value;
                OnPropertyChanged("PageMediaSize");
            }
        }
    }

    /// <summary>
    /// Index 0 is the custom entry: its width comes from _customWidth, set by SetCustomPageSize, and not from
    /// the table. Any other index reads the table width.
    /// </summary>
    internal double PageWidth
    {
        get
        {
            if (_sizeIndex != 0)
                return _sizes[_sizeIndex].Width;
            return _customWidth;
        }
    }

    /// <summary>
    /// Like PageWidth, returns the table value for any nonzero index whatever IsLandscape says;
    /// most entries are portrait-shaped, so A4 (index 8) gives 297 here even in landscape, and
    /// PageSettingsView.Apply swaps the pair when it does not fit the orientation.
    /// </summary>
    internal double PageHeight
    {
        get
        {
            if (_sizeIndex != 0)
                return _sizes[_sizeIndex].Height;
            return _customHeight;
        }
    }

    /// <summary>
    /// The value must lie from 0 to PageSizes.Count - 1, or the list indexer throws. Setting it
    /// also sets PageMediaSize to that entry's name, which raises PropertyChanged only if the name
    /// differs; index 0 selects Unknown.
    /// </summary>
    internal int PageSizeIndex
    {
        get { return _sizeIndex; }
        set
        {
            if (_sizeIndex != value)
            {
                _sizeIndex = value;
                PageMediaSize = _sizes[value].SizeName;
            }
        }
    }

    /// <summary>
    /// Returns the one static list shared by all instances, not a copy; every stored PageSizeIndex
    /// depends on its order.
    /// </summary>
    internal static List<PageSizeInfo> PageSizes
    {
        get { return _sizes; }
    }

    /// <summary>
    /// ORs the bits in: mask 0x04 on a mask of 0x01 gives 0x05.
    /// </summary>
    internal void SetChangedFlag(int mask)
    {
        _changes |= mask;
    }

    /// <summary>
    /// ANDs with the complement, so only the given bits clear: mask 0x04 on 0x05 leaves 0x01.
    /// </summary>
    internal void ClearChangedFlag(int mask)
    {
        _changes &= ~mask;
    }

    /// <summary>
    /// Stores w and h as the custom size before searching, so when no table entry matches, index 0
    /// and these values are what PageWidth and PageHeight return. IsLandscape is set before the
    /// index, so a handler reacting to IsLandscape still sees the previous PageSizeIndex.
    /// </summary>
    internal void SetCustomPageSize(bool landscape, double w, double h)
    {
        _customWidth = w;
        _customHeight = h;
        IsLandscape = landscape;
        PageSizeIndex = FindPageSizeIndex(landscape, w, h);
    }

    /// <summary>
    /// Returns the first index from 1 on whose dimensions lie within 0.1 of the given ones, or 0
    /// when none does; entry 0 is never tested because it stands for the custom size. Order decides
    /// between entries of equal size: 8.5 by 11 inches finds NorthAmericaLetter before
    /// NorthAmericaNote, and 250 by 353 finds ISOB4, not ISOB4Envelope.
    /// </summary>
    internal static int FindPageSizeIndex(bool landscape, double w, double h)
    {
        var count = _sizes.Count;

        // search for portrait or landscape
        if (!landscape)
        {
            for (var i = 1; i < count; i++)
            {
                var size = _sizes[i];
                // Both sides must fall inside the band; the 0.1 tolerance absorbs rounding such as
                // 215.9 for 8.5 inches.
                if (System.Math.Abs(size.Width - w) < 0.1 && System.Math.Abs(size.Height - h) < 0.1)
                    return i;
            }
        }
        else
        {
            for (var i = 1; i < count; i++)
            {
                var size = _sizes[i];
                // A landscape size arrives wide side first, so each entry is compared with its
                // sides exchanged: w 297 and h 210 find ISOA4, listed as 210 by 297.
                if (System.Math.Abs(size.Width - h) < 0.1 && System.Math.Abs(size.Height - w) < 0.1)
                    return i;
            }
        }
        // print paper not found - return 0 for default
        return 0;
    }

    #endregion
    #region Margins

    /// <summary>
    /// Filled from the document's PageSettings by PageSettingsView.Load and copied back as they
    /// stand by Apply.
    /// </summary>
    private double _marginLeft, _marginRight, _marginTop, _marginBottom;

    /// <summary>
    /// Gets or sets the left margin of the pages.
    /// </summary>
    public double LeftMargin
    {
        get { return _marginLeft; }
        set
        {
            if (_marginLeft != value)
            {
                _marginLeft = value;
                OnPropertyChanged("LeftMargin");
            }
        }
    }

    /// <summary>
    /// Gets or sets the right margin of the pages.
    /// </summary>
    public double RightMargin
    {
        get { return _marginRight; }
        set
        {
            if (_marginRight != value)
            {
                _marginRight = value;
                OnPropertyChanged("RightMargin");
            }
        }
    }

    /// <summary>
    /// Gets or sets the top margin of the pages.
    /// </summary>
    public double TopMargin
    {
        get { return _marginTop; }
        set
        {
            if (_marginTop != value)
            {
                _marginTop = value;
                OnPropertyChanged("TopMargin");
            }
        }
    }

    /// <summary>
    /// Gets or sets the bottom margin of the pages.
    /// </summary>
    public double BottomMargin
    {
        get { return _marginBottom; }
        set
        {
            if (_marginBottom != value)
            {
                _marginBottom = value;
                OnPropertyChanged("BottomMargin");
            }
        }
    }

    #endregion
    #region Notification

    /// <summary>
    /// Occurs when the value of some property has changed.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string name)
    {
        // Copying the delegate to a local first means a handler removed between the null check and
        // the call cannot leave a null to invoke.
        var evt = PropertyChanged;
        if (evt != null)
            evt(this, new PropertyChangedEventArgs(name));
    }

    #endregion
    #region Sizes

    /// <summary>
    /// Every dimension is in millimeters, width then height, with inch sizes converted through
    /// ToMillimeters. Entry 0 only seeds the custom size and FindPageSizeIndex skips it.
    /// JapanYou4Envelope and JapanDoubleHagakiPostcard are listed wider than tall, so a landscape
    /// search matches them with their sides swapped. The capacity of 70 only presizes the list.
    /// </summary>
    private static readonly List<PageSizeInfo> _sizes = new List<PageSizeInfo>(70)
    {
        new PageSizeInfo(PageMediaSizeName.Unknown, ToMillimeters(8.5), ToMillimeters(11), C1_FlexViewer.SizeUnknown),
        new PageSizeInfo(PageMediaSizeName.NorthAmerica10x11, ToMillimeters(10), ToMillimeters(11), C1_FlexViewer.Size10x11),
        new PageSizeInfo(PageMediaSizeName.NorthAmerica10x14, ToMillimeters(10), ToMillimeters(14), C1_FlexViewer.Size10x14),
        new PageSizeInfo(PageMediaSizeName.NorthAmerica11x17, ToMillimeters(11), ToMillimeters(17), C1_FlexViewer.Size11x17),
        new PageSizeInfo(PageMediaSizeName.NorthAmerica9x11, ToMillimeters(9), ToMillimeters(11), C1_FlexViewer.Size9x11),
        new PageSizeInfo(PageMediaSizeName.ISOA2, 420, 594, C1_FlexViewer.SizeA2),
        new PageSizeInfo(PageMediaSizeName.ISOA3, 297, 420, C1_FlexViewer.SizeA3),
        new PageSizeInfo(PageMediaSizeName.ISOA3Extra, 322, 445, C1_FlexViewer.SizeA3Extra),
        new PageSizeInfo(PageMediaSizeName.ISOA4, 210, 297, C1_FlexViewer.SizeA4),
        new PageSizeInfo(PageMediaSizeName.ISOA4Extra, 236, 322, C1_FlexViewer.SizeA4Extra),
        new PageSizeInfo(PageMediaSizeName.OtherMetricA4Plus, 210, 330, C1_FlexViewer.SizeA4Plus),
        new PageSizeInfo(PageMediaSizeName.ISOA5, 148, 210, C1_FlexViewer.SizeA5),
        new PageSizeInfo(PageMediaSizeName.ISOA5Extra, 174, 235, C1_FlexViewer.SizeA5Extra),
        new PageSizeInfo(PageMediaSizeName.ISOA6, 105, 148, C1_FlexViewer.SizeA6),
        new PageSizeInfo(PageMediaSizeName.ISOB4, 250, 353, C1_FlexViewer.SizeB4),
        new PageSizeInfo(PageMediaSizeName.ISOB4Envelope, 250, 353, C1_FlexViewer.SizeB4Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOB5Envelope, 176, 250, C1_FlexViewer.SizeB5Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOB5Extra, 201, 276, C1_FlexViewer.SizeB5Extra),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaCSheet, ToMillimeters(17), ToMillimeters(22), C1_FlexViewer.SizeC),
        new PageSizeInfo(PageMediaSizeName.ISOC3Envelope, 324, 458, C1_FlexViewer.SizeC3Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOC4Envelope, 229, 324, C1_FlexViewer.SizeC4Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOC5Envelope, 162, 229, C1_FlexViewer.SizeC5Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOC6Envelope, 114, 162, C1_FlexViewer.SizeC6Envelope),
        new PageSizeInfo(PageMediaSizeName.ISOC6C5Envelope, 114, 229, C1_FlexViewer.SizeC6C5Envelope),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaDSheet, ToMillimeters(22), ToMillimeters(34), C1_FlexViewer.SizeD),
        new PageSizeInfo(PageMediaSizeName.ISODLEnvelope, 110, 220, C1_FlexViewer.SizeDLEnvelope),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaESheet, ToMillimeters(34), ToMillimeters(44), C1_FlexViewer.SizeE),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNumber10Envelope, ToMillimeters(4.125), ToMillimeters(9.5), C1_FlexViewer.SizeEnvelope10),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNumber11Envelope, ToMillimeters(4.5), ToMillimeters(10.375), C1_FlexViewer.SizeEnvelope11),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNumber12Envelope, ToMillimeters(4.75), ToMillimeters(11), C1_FlexViewer.SizeEnvelope12),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNumber14Envelope, ToMillimeters(5), ToMillimeters(11.5), C1_FlexViewer.SizeEnvelope14),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNumber9Envelope, ToMillimeters(3.875), ToMillimeters(8.875), C1_FlexViewer.SizeEnvelope9),
        new PageSizeInfo(PageMediaSizeName.OtherMetricItalianEnvelope, 110, 230, C1_FlexViewer.SizeEnvelopeItalian),
        new PageSizeInfo(PageMediaSizeName.OtherMetricInviteEnvelope, 220, 220, C1_FlexViewer.SizeEnvelopeInvite),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaMonarchEnvelope, ToMillimeters(3.875), ToMillimeters(7.5), C1_FlexViewer.SizeEnvelopeMonarch),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaPersonalEnvelope, ToMillimeters(3.625), ToMillimeters(6.5), C1_FlexViewer.SizeEnvelopePersonal),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaExecutive, ToMillimeters(7.25), ToMillimeters(10.5), C1_FlexViewer.SizeExecutive),
        new PageSizeInfo(PageMediaSizeName.OtherMetricFolio, ToMillimeters(8.5), ToMillimeters(13), C1_FlexViewer.SizeFolio),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaGermanLegalFanfold, ToMillimeters(8.5), ToMillimeters(13), C1_FlexViewer.SizeGermanLegalFanfold),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaGermanStandardFanfold, ToMillimeters(8.5), ToMillimeters(12), C1_FlexViewer.SizeGermanStandardFanfold),
        new PageSizeInfo(PageMediaSizeName.JISB4, 257, 364, C1_FlexViewer.SizeJISB4),
        new PageSizeInfo(PageMediaSizeName.JISB5, 182, 257, C1_FlexViewer.SizeJISB5),
        new PageSizeInfo(PageMediaSizeName.JISB6, 128, 182, C1_FlexViewer.SizeJISB6),
        new PageSizeInfo(PageMediaSizeName.JapanChou3Envelope, 120, 235, C1_FlexViewer.SizeJapanChou3Envelope),
        new PageSizeInfo(PageMediaSizeName.JapanChou4Envelope, 90, 205, C1_FlexViewer.SizeJapanChou4Envelope),
        new PageSizeInfo(PageMediaSizeName.JapanHagakiPostcard, 100, 148, C1_FlexViewer.SizeJapanHagakiPostcard),
        new PageSizeInfo(PageMediaSizeName.JapanKaku2Envelope, 240, 332, C1_FlexViewer.SizeJapanKaku2Envelope),
        new PageSizeInfo(PageMediaSizeName.JapanKaku3Envelope, 216, 270, C1_FlexViewer.SizeJapanKaku3Envelope),
        new PageSizeInfo(PageMediaSizeName.JapanYou4Envelope, 235, 105, C1_FlexViewer.SizeJapanYou4Envelope),
        new PageSizeInfo(PageMediaSizeName.JapanDoubleHagakiPostcard, 200, 148, C1_FlexViewer.SizeJapanDoubleHagakiPostcard),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaLegal, ToMillimeters(8.5), ToMillimeters(14), C1_FlexViewer.SizeLegal),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaLegalExtra, ToMillimeters(9.275), ToMillimeters(15), C1_FlexViewer.SizeLegalExtra),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaLetter, ToMillimeters(8.5), ToMillimeters(11), C1_FlexViewer.SizeLetter),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaLetterExtra, ToMillimeters(9.275), ToMillimeters(12), C1_FlexViewer.SizeLetterExtra),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaLetterPlus, ToMillimeters(8.5), ToMillimeters(12.69), C1_FlexViewer.SizeLetterPlus),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaNote, ToMillimeters(8.5), ToMillimeters(11), C1_FlexViewer.SizeNote),
        new PageSizeInfo(PageMediaSizeName.PRC1Envelope, 102, 165, C1_FlexViewer.SizePRCEnvelope1),
        new PageSizeInfo(PageMediaSizeName.PRC10Envelope, 324, 458, C1_FlexViewer.SizePRCEnvelope10),
        new PageSizeInfo(PageMediaSizeName.PRC3Envelope, 125, 176, C1_FlexViewer.SizePRCEnvelope3),
        new PageSizeInfo(PageMediaSizeName.PRC4Envelope, 110, 208, C1_FlexViewer.SizePRCEnvelope4),
        new PageSizeInfo(PageMediaSizeName.PRC5Envelope, 110, 220, C1_FlexViewer.SizePRCEnvelope5),
        new PageSizeInfo(PageMediaSizeName.PRC6Envelope, 120, 230, C1_FlexViewer.SizePRCEnvelope6),
        new PageSizeInfo(PageMediaSizeName.PRC7Envelope, 160, 230, C1_FlexViewer.SizePRCEnvelope7),
        new PageSizeInfo(PageMediaSizeName.PRC8Envelope, 120, 309, C1_FlexViewer.SizePRCEnvelope8),
        new PageSizeInfo(PageMediaSizeName.PRC9Envelope, 229, 324, C1_FlexViewer.SizePRCEnvelope9),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaQuarto, 215, 275, C1_FlexViewer.SizeQuarto),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaStatement, ToMillimeters(5.5), ToMillimeters(8.5), C1_FlexViewer.SizeStatement),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaSuperA, 227, 356, C1_FlexViewer.SizeSuperA),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaSuperB, 305, 487, C1_FlexViewer.SizeSuperB),
        new PageSizeInfo(PageMediaSizeName.NorthAmericaTabloid, ToMillimeters(11), ToMillimeters(17), C1_FlexViewer.SizeTabloid),
    };

    /// <summary>
    /// 25.4 millimeters to the inch: 8.5 gives 215.9.
    /// </summary>
    internal static double ToMillimeters(double figure)
    {
        return figure * 25.4;
    }

    /// <summary>
    /// Inverse of ToMillimeters: 297 gives about 11.69.
    /// </summary>
    internal static double ToInches(double figure)
    {
        return figure / 25.4;
    }

    #endregion
}
