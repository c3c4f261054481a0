// Stand-in for the barcode engine's per-symbology option sets (C1.BarCode) that a barcode field stores and hands
// to the engine, and the change notice an option set sends its owner. Only the called members.
using System.Text;

namespace C1.BarCode
{
    /// <summary>Receives the change notices of an option set.</summary>
    public interface INotify
    {
        void ChangeValue(object value);
    }

    /// <summary>Options of Code 49 symbols.</summary>
    public class Code49Options
    {
        public bool Grouping { get; set; }
        public int Group { get; set; }
    }

    /// <summary>The kinds of PDF417 symbols.</summary>
    public enum PDF417Type { Normal, Simple }

    /// <summary>Options of PDF417 symbols.</summary>
    public class PDF417Options
    {
        public int Column { get; set; } = -1;
        public int Row { get; set; } = -1;
        public int ErrorLevel { get; set; } = -1;
        public PDF417Type Type { get; set; }
    }

    /// <summary>QR Code models.</summary>
    public enum QRCodeModel { Model1, Model2 }

    /// <summary>QR Code error-correction levels.</summary>
    public enum QRCodeErrorLevel { Low, Medium, Quartile, High }

    /// <summary>QR Code mask patterns.</summary>
    public enum QRCodeMask { Auto, Mask000, Mask001, Mask010, Mask011, Mask100, Mask101, Mask110, Mask111 }

    /// <summary>Options of QR Code symbols.</summary>
    public class QRCodeOptions
    {
        public QRCodeModel Model { get; set; } = QRCodeModel.Model2;
        public QRCodeErrorLevel ErrorLevel { get; set; }
        public int Version { get; set; } = -1;
        public QRCodeMask Mask { get; set; }
        public bool Connection { get; set; }
        public int ConnectionNumber { get; set; }
        public Encoding Encoding { get; set; } = Encoding.Default;
    }

    /// <summary>Options of RSS Expanded Stacked symbols.</summary>
    public class RssExpandedStackedOptions
    {
        public int RowCount { get; set; } = 2;
    }

    /// <summary>Options of DataMatrix symbols.</summary>
    public class DataMatrixOptions
    {
        public DataMatrixEccMode EccMode { get; set; } = DataMatrixEccMode.ECC200;
        public DataMatrixEcc200SymbolSize Ecc200SymbolSize { get; set; } = DataMatrixEcc200SymbolSize.SquareAuto;
        public DataMatrixEcc200EncodingMode Ecc200EncodingMode { get; set; } = DataMatrixEcc200EncodingMode.Auto;
        public DataMatrixEcc000_140SymbolSize Ecc000_140SymbolSize { get; set; } = DataMatrixEcc000_140SymbolSize.Auto;
        public bool StructuredAppend { get; set; }
        public int StructureNumber { get; set; }
        public byte FileIdentifier { get; set; }
    }

    /// <summary>MicroPDF417 compaction modes.</summary>
    public enum MicroPDF417SymbolCompactionMode { Auto, TextCompactionMode, NumericCompactionMode, ByteCompactionMode }

    /// <summary>MicroPDF417 symbol versions.</summary>
    public enum MicroPDF417SymbolVersion { ColumnPriorAuto }

    /// <summary>Options of MicroPDF417 symbols.</summary>
    public class MicroPDF417Options
    {
        public MicroPDF417SymbolCompactionMode CompactionMode { get; set; }
        public int FileID { get; set; }
        public int SegmentCount { get; set; }
        public int SegmentIndex { get; set; }
        public MicroPDF417SymbolVersion Version { get; set; }
    }

    /// <summary>GS1 Composite kinds.</summary>
    public enum GS1CompositeType { None, CCA }

    /// <summary>Options of GS1 Composite symbols.</summary>
    public class GS1CompositeOptions
    {
        public GS1CompositeType Type { get; set; }
        public string Value { get; set; }
    }

    /// <summary>Direction of the bars.</summary>
    public enum BarDirection { LeftToRight, RightToLeft, TopToBottom, BottomToTop }

    /// <summary>Position of the caption.</summary>
    public enum BarCodeCaptionPosition { None, Above, Below }

    /// <summary>Alignment of the caption.</summary>
    public enum BarCodeCaptionAlignment { Left, Center, Right }
}
