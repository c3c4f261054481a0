namespace C1.WPF.FlexViewer.Resources
{
    /// <summary>
    /// The viewer's localizable strings, read from the C1_FlexViewer resources embedded beside this class.
    /// </summary>
    internal class C1_FlexViewer
    {
        private static global::System.Resources.ResourceManager resourceMan;

        /// <summary>
        /// Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new global::System.Resources.ResourceManager("C1.WPF.FlexViewer.Resources.C1_FlexViewer", typeof(C1_FlexViewer).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property for all resource lookups using this class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        /// Looks up a localized string similar to Apply.
        /// </summary>
        internal static string Apply
        {
            get { return ResourceManager.GetString("Apply", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Close File.
        /// </summary>
        internal static string CloseFileTooltip
        {
            get { return ResourceManager.GetString("CloseFileTooltip", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to An empty value is not valid..
        /// </summary>
        internal static string EmptyNotValid
        {
            get { return ResourceManager.GetString("EmptyNotValid", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Cannot parse "{0}" as a number..
        /// </summary>
        internal static string ErrorParsingNumeric
        {
            get { return ResourceManager.GetString("ErrorParsingNumeric", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to The value must be between 0 and 15 inches..
        /// </summary>
        internal static string ErrorSpacing
        {
            get { return ResourceManager.GetString("ErrorSpacing", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Landscape.
        /// </summary>
        internal static string Landscape
        {
            get { return ResourceManager.GetString("Landscape", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Bottom Margin (in).
        /// </summary>
        internal static string MarginBottom
        {
            get { return ResourceManager.GetString("MarginBottom", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Left Margin (in).
        /// </summary>
        internal static string MarginLeft
        {
            get { return ResourceManager.GetString("MarginLeft", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Right Margin (in).
        /// </summary>
        internal static string MarginRight
        {
            get { return ResourceManager.GetString("MarginRight", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Top Margin (in).
        /// </summary>
        internal static string MarginTop
        {
            get { return ResourceManager.GetString("MarginTop", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Open File.
        /// </summary>
        internal static string OpenFileTooltip
        {
            get { return ResourceManager.GetString("OpenFileTooltip", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Orientation.
        /// </summary>
        internal static string PageOrientation
        {
            get { return ResourceManager.GetString("PageOrientation", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Paper Size.
        /// </summary>
        internal static string PaperSize
        {
            get { return ResourceManager.GetString("PaperSize", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Portrait.
        /// </summary>
        internal static string Portrait
        {
            get { return ResourceManager.GetString("Portrait", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Match {0} of {1}.
        /// </summary>
        internal static string SearchMatchFormat
        {
            get { return ResourceManager.GetString("SearchMatchFormat", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to No matches found..
        /// </summary>
        internal static string SearchNotFound
        {
            get { return ResourceManager.GetString("SearchNotFound", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to 10 x 11 in.
        /// </summary>
        internal static string Size10x11
        {
            get { return ResourceManager.GetString("Size10x11", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to 10 x 14 in.
        /// </summary>
        internal static string Size10x14
        {
            get { return ResourceManager.GetString("Size10x14", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to 11 x 17 in.
        /// </summary>
        internal static string Size11x17
        {
            get { return ResourceManager.GetString("Size11x17", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to 9 x 11 in.
        /// </summary>
        internal static string Size9x11
        {
            get { return ResourceManager.GetString("Size9x11", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A2.
        /// </summary>
        internal static string SizeA2
        {
            get { return ResourceManager.GetString("SizeA2", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A3.
        /// </summary>
        internal static string SizeA3
        {
            get { return ResourceManager.GetString("SizeA3", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A3 Extra.
        /// </summary>
        internal static string SizeA3Extra
        {
            get { return ResourceManager.GetString("SizeA3Extra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A4.
        /// </summary>
        internal static string SizeA4
        {
            get { return ResourceManager.GetString("SizeA4", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A4 Extra.
        /// </summary>
        internal static string SizeA4Extra
        {
            get { return ResourceManager.GetString("SizeA4Extra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A4 Plus.
        /// </summary>
        internal static string SizeA4Plus
        {
            get { return ResourceManager.GetString("SizeA4Plus", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A5.
        /// </summary>
        internal static string SizeA5
        {
            get { return ResourceManager.GetString("SizeA5", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A5 Extra.
        /// </summary>
        internal static string SizeA5Extra
        {
            get { return ResourceManager.GetString("SizeA5Extra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to A6.
        /// </summary>
        internal static string SizeA6
        {
            get { return ResourceManager.GetString("SizeA6", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to B4.
        /// </summary>
        internal static string SizeB4
        {
            get { return ResourceManager.GetString("SizeB4", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to B4 Envelope.
        /// </summary>
        internal static string SizeB4Envelope
        {
            get { return ResourceManager.GetString("SizeB4Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to B5 Envelope.
        /// </summary>
        internal static string SizeB5Envelope
        {
            get { return ResourceManager.GetString("SizeB5Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to B5 Extra.
        /// </summary>
        internal static string SizeB5Extra
        {
            get { return ResourceManager.GetString("SizeB5Extra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C Sheet.
        /// </summary>
        internal static string SizeC
        {
            get { return ResourceManager.GetString("SizeC", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C3 Envelope.
        /// </summary>
        internal static string SizeC3Envelope
        {
            get { return ResourceManager.GetString("SizeC3Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C4 Envelope.
        /// </summary>
        internal static string SizeC4Envelope
        {
            get { return ResourceManager.GetString("SizeC4Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C5 Envelope.
        /// </summary>
        internal static string SizeC5Envelope
        {
            get { return ResourceManager.GetString("SizeC5Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C6/C5 Envelope.
        /// </summary>
        internal static string SizeC6C5Envelope
        {
            get { return ResourceManager.GetString("SizeC6C5Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to C6 Envelope.
        /// </summary>
        internal static string SizeC6Envelope
        {
            get { return ResourceManager.GetString("SizeC6Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to D Sheet.
        /// </summary>
        internal static string SizeD
        {
            get { return ResourceManager.GetString("SizeD", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to DL Envelope.
        /// </summary>
        internal static string SizeDLEnvelope
        {
            get { return ResourceManager.GetString("SizeDLEnvelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to E Sheet.
        /// </summary>
        internal static string SizeE
        {
            get { return ResourceManager.GetString("SizeE", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Envelope #10.
        /// </summary>
        internal static string SizeEnvelope10
        {
            get { return ResourceManager.GetString("SizeEnvelope10", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Envelope #11.
        /// </summary>
        internal static string SizeEnvelope11
        {
            get { return ResourceManager.GetString("SizeEnvelope11", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Envelope #12.
        /// </summary>
        internal static string SizeEnvelope12
        {
            get { return ResourceManager.GetString("SizeEnvelope12", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Envelope #14.
        /// </summary>
        internal static string SizeEnvelope14
        {
            get { return ResourceManager.GetString("SizeEnvelope14", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Envelope #9.
        /// </summary>
        internal static string SizeEnvelope9
        {
            get { return ResourceManager.GetString("SizeEnvelope9", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Invite Envelope.
        /// </summary>
        internal static string SizeEnvelopeInvite
        {
            get { return ResourceManager.GetString("SizeEnvelopeInvite", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Italian Envelope.
        /// </summary>
        internal static string SizeEnvelopeItalian
        {
            get { return ResourceManager.GetString("SizeEnvelopeItalian", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Monarch Envelope.
        /// </summary>
        internal static string SizeEnvelopeMonarch
        {
            get { return ResourceManager.GetString("SizeEnvelopeMonarch", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Personal Envelope.
        /// </summary>
        internal static string SizeEnvelopePersonal
        {
            get { return ResourceManager.GetString("SizeEnvelopePersonal", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Executive.
        /// </summary>
        internal static string SizeExecutive
        {
            get { return ResourceManager.GetString("SizeExecutive", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Folio.
        /// </summary>
        internal static string SizeFolio
        {
            get { return ResourceManager.GetString("SizeFolio", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to German Legal Fanfold.
        /// </summary>
        internal static string SizeGermanLegalFanfold
        {
            get { return ResourceManager.GetString("SizeGermanLegalFanfold", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to German Standard Fanfold.
        /// </summary>
        internal static string SizeGermanStandardFanfold
        {
            get { return ResourceManager.GetString("SizeGermanStandardFanfold", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to JIS B4.
        /// </summary>
        internal static string SizeJISB4
        {
            get { return ResourceManager.GetString("SizeJISB4", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to JIS B5.
        /// </summary>
        internal static string SizeJISB5
        {
            get { return ResourceManager.GetString("SizeJISB5", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to JIS B6.
        /// </summary>
        internal static string SizeJISB6
        {
            get { return ResourceManager.GetString("SizeJISB6", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Chou #3 Envelope.
        /// </summary>
        internal static string SizeJapanChou3Envelope
        {
            get { return ResourceManager.GetString("SizeJapanChou3Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Chou #4 Envelope.
        /// </summary>
        internal static string SizeJapanChou4Envelope
        {
            get { return ResourceManager.GetString("SizeJapanChou4Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Double Postcard.
        /// </summary>
        internal static string SizeJapanDoubleHagakiPostcard
        {
            get { return ResourceManager.GetString("SizeJapanDoubleHagakiPostcard", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Postcard.
        /// </summary>
        internal static string SizeJapanHagakiPostcard
        {
            get { return ResourceManager.GetString("SizeJapanHagakiPostcard", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Kaku #2 Envelope.
        /// </summary>
        internal static string SizeJapanKaku2Envelope
        {
            get { return ResourceManager.GetString("SizeJapanKaku2Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese Kaku #3 Envelope.
        /// </summary>
        internal static string SizeJapanKaku3Envelope
        {
            get { return ResourceManager.GetString("SizeJapanKaku3Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Japanese You #4 Envelope.
        /// </summary>
        internal static string SizeJapanYou4Envelope
        {
            get { return ResourceManager.GetString("SizeJapanYou4Envelope", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Legal.
        /// </summary>
        internal static string SizeLegal
        {
            get { return ResourceManager.GetString("SizeLegal", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Legal Extra.
        /// </summary>
        internal static string SizeLegalExtra
        {
            get { return ResourceManager.GetString("SizeLegalExtra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Letter.
        /// </summary>
        internal static string SizeLetter
        {
            get { return ResourceManager.GetString("SizeLetter", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Letter Extra.
        /// </summary>
        internal static string SizeLetterExtra
        {
            get { return ResourceManager.GetString("SizeLetterExtra", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Letter Plus.
        /// </summary>
        internal static string SizeLetterPlus
        {
            get { return ResourceManager.GetString("SizeLetterPlus", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Note.
        /// </summary>
        internal static string SizeNote
        {
            get { return ResourceManager.GetString("SizeNote", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #1.
        /// </summary>
        internal static string SizePRCEnvelope1
        {
            get { return ResourceManager.GetString("SizePRCEnvelope1", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #10.
        /// </summary>
        internal static string SizePRCEnvelope10
        {
            get { return ResourceManager.GetString("SizePRCEnvelope10", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #3.
        /// </summary>
        internal static string SizePRCEnvelope3
        {
            get { return ResourceManager.GetString("SizePRCEnvelope3", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #4.
        /// </summary>
        internal static string SizePRCEnvelope4
        {
            get { return ResourceManager.GetString("SizePRCEnvelope4", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #5.
        /// </summary>
        internal static string SizePRCEnvelope5
        {
            get { return ResourceManager.GetString("SizePRCEnvelope5", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #6.
        /// </summary>
        internal static string SizePRCEnvelope6
        {
            get { return ResourceManager.GetString("SizePRCEnvelope6", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #7.
        /// </summary>
        internal static string SizePRCEnvelope7
        {
            get { return ResourceManager.GetString("SizePRCEnvelope7", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #8.
        /// </summary>
        internal static string SizePRCEnvelope8
        {
            get { return ResourceManager.GetString("SizePRCEnvelope8", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to PRC Envelope #9.
        /// </summary>
        internal static string SizePRCEnvelope9
        {
            get { return ResourceManager.GetString("SizePRCEnvelope9", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Quarto.
        /// </summary>
        internal static string SizeQuarto
        {
            get { return ResourceManager.GetString("SizeQuarto", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Statement.
        /// </summary>
        internal static string SizeStatement
        {
            get { return ResourceManager.GetString("SizeStatement", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Super A.
        /// </summary>
        internal static string SizeSuperA
        {
            get { return ResourceManager.GetString("SizeSuperA", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Super B.
        /// </summary>
        internal static string SizeSuperB
        {
            get { return ResourceManager.GetString("SizeSuperB", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Tabloid.
        /// </summary>
        internal static string SizeTabloid
        {
            get { return ResourceManager.GetString("SizeTabloid", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Custom.
        /// </summary>
        internal static string SizeUnknown
        {
            get { return ResourceManager.GetString("SizeUnknown", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to No value is selected..
        /// </summary>
        internal static string ValueIsNotSelected
        {
            get { return ResourceManager.GetString("ValueIsNotSelected", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Actual Size.
        /// </summary>
        internal static string ZoomToActualSize
        {
            get { return ResourceManager.GetString("ZoomToActualSize", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Page Width.
        /// </summary>
        internal static string ZoomToPageWidth
        {
            get { return ResourceManager.GetString("ZoomToPageWidth", Culture); }
        }

        /// <summary>
        /// Looks up a localized string similar to Whole Page.
        /// </summary>
        internal static string ZoomToWholePage
        {
            get { return ResourceManager.GetString("ZoomToWholePage", Culture); }
        }
    }
}
