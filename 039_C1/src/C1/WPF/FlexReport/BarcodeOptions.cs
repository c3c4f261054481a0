/*
 * Keeps the general barcode settings in fields, and every setter calls Changed, which passes this
 * object to Notify. The size and symbology option objects are created once and exposed read-only,
 * so their changes do not go through Changed. ShouldSerialize, Reset and the static props table
 * share one set of defaults: left to right, no caption, check sum on, left alignment and no
 * supplement. A value is written only when it differs from these defaults.
 */
using C1.BarCode;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
    /// <summary>
    /// The options of a barcode field: direction, caption and check sum, size, and the options of each
    /// symbology. Changes are reported to <see cref="Notify"/>.
    /// </summary>
    public class BarcodeOptions : IC1Serializable
    {
        /// <summary>
        /// The table is built once for the type and shared by all instances, and the
        /// IC1Serializable members hand their work to it.
        /// </summary>
        private static readonly C1PropsTable<BarcodeOptions> _propsTable = CreatePropsTable();
        private BarDirection _barCodeDirection;
        private bool _captionGrouping;
        private BarCodeCaptionPosition _captionPosition;
        /// <summary>
        /// This starts as true, matching the default used by Reset, ShouldSerialize and the
        /// CheckSumEnabled writer.
        /// </summary>
        private bool _checkSumEnabled = true;
        private BarCodeCaptionAlignment _textAlign;
        private string _supplementNumber;

        /// <summary>Gets or sets the object told of the changes.</summary>
        internal INotify Notify { get; set; }

        public BarDirection BarCodeDirection
        {
            get { return _barCodeDirection; }
            // Changed runs on every set, even when the new value equals the old one.
            set { _barCodeDirection = value; Changed(); }
        }

        public bool CaptionGrouping
        {
            get { return _captionGrouping; }
            set { _captionGrouping = value; Changed(); }
        }

        public BarCodeCaptionPosition CaptionPosition
        {
            get { return _captionPosition; }
            set { _captionPosition = value; Changed(); }
        }

        public bool CheckSumEnabled
        {
            get { return _checkSumEnabled; }
            set { _checkSumEnabled = value; Changed(); }
        }

        public BarCodeCaptionAlignment TextAlign
        {
            get { return _textAlign; }
            set { _textAlign = value; Changed(); }
        }

        public string SupplementNumber
        {
            get { return _supplementNumber; }
            set { _supplementNumber = value; Changed(); }
        }

        /// <summary>
        /// These nested objects live as long as this instance and are never replaced, and
        /// ShouldSerialize, Reset and the props table leave them out.
        /// </summary>
        public BarcodeSizeOptions SizeOptions { get; } = new BarcodeSizeOptions();
        public Code49Options Code49 { get; } = new Code49Options();
        public PDF417Options PDF417 { get; } = new PDF417Options();
        public QRCodeOptions QRCode { get; } = new QRCodeOptions();
        public RssExpandedStackedOptions RssExpandedStacked { get; } = new RssExpandedStackedOptions();
        public DataMatrixOptions DataMatrix { get; } = new DataMatrixOptions();
        public MicroPDF417Options MicroPDF417 { get; } = new MicroPDF417Options();
        public GS1CompositeOptions GS1Composite { get; } = new GS1CompositeOptions();

        private void Changed()
        {
            // With no Notify set, the change is not reported to anyone.
            Notify?.ChangeValue(this);
        }

        internal bool ShouldSerialize()
        {
            // This is true as soon as any one of the six general settings differs from its
            // default. For example, setting only CheckSumEnabled to false gives true. A supplement
            // of "" counts as unset, just like null.
            return _barCodeDirection != BarDirection.LeftToRight || _captionGrouping || _captionPosition != BarCodeCaptionPosition.None
                || !_checkSumEnabled || _textAlign != BarCodeCaptionAlignment.Left || !string.IsNullOrEmpty(_supplementNumber);
        }

        internal void Reset()
        {
            _barCodeDirection = BarDirection.LeftToRight;
            _captionGrouping = false;
            _captionPosition = BarCodeCaptionPosition.None;
            _checkSumEnabled = true;
            _textAlign = BarCodeCaptionAlignment.Left;
            // Reset writes the fields directly, so the setters' Changed calls are skipped and a
            // single Changed is raised at the end.
            _supplementNumber = null;
            Changed();
        }

        private static C1PropsTable<BarcodeOptions> CreatePropsTable()
        {
            C1PropsTable<BarcodeOptions> t = new C1PropsTable<BarcodeOptions>();
            // Each entry pairs a writer, which is given the default to compare against, with a
            // reader that sets the field directly, so loading raises no Changed.
            t.RegisterProp("BarDirection", (w, o) => w.WriteEnum("BarDirection", o._barCodeDirection, BarDirection.LeftToRight), (r, o) => o._barCodeDirection = r.ReadEnum<BarDirection>());
            t.RegisterProp("CaptionGrouping", (w, o) => w.WriteBool("CaptionGrouping", o._captionGrouping, false), (r, o) => o._captionGrouping = r.ReadBool());
            t.RegisterProp("CaptionPosition", (w, o) => w.WriteEnum("CaptionPosition", o._captionPosition, BarCodeCaptionPosition.None), (r, o) => o._captionPosition = r.ReadEnum<BarCodeCaptionPosition>());
            t.RegisterProp("CheckSumEnabled", (w, o) => w.WriteBool("CheckSumEnabled", o._checkSumEnabled, true), (r, o) => o._checkSumEnabled = r.ReadBool());
            t.RegisterProp("TextAlign", (w, o) => w.WriteEnum("TextAlign", o._textAlign, BarCodeCaptionAlignment.Left), (r, o) => o._textAlign = r.ReadEnum<BarCodeCaptionAlignment>());
            // A null or empty supplement is not written, so it reads back as null.
            t.RegisterProp("SupplementNumber", (w, o) => w.WriteIfNotNullOrEmpty("SupplementNumber", o._supplementNumber), (r, o) => o._supplementNumber = r.ReadString());
            return t;
        }

        void IC1Serializable.Serialize(C1WriterBase writer) { _propsTable.Serialize(writer, this); }
        void IC1Serializable.Deserialize(C1ReaderBase reader) { _propsTable.Deserialize(reader, this); }
        void IC1Serializable.ReadProp(C1ReaderBase reader) { }
    }
}
