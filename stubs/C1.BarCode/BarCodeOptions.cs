// Stand-in for the barcode engine's per-symbology option sets (C1.BarCode) that a barcode field stores and hands
// to the engine, and the change notice an option set sends its owner. Only the called members.
namespace C1.BarCode
{
    /// <summary>Receives the change notices of an option set.</summary>
    public interface INotify
    {
        void ChangeValue(object value);
    }

    public class Code49Options {}
    public class PDF417Options {}
    public class QRCodeOptions {}
    public class RssExpandedStackedOptions {}
    public class DataMatrixOptions {}
    public class MicroPDF417Options {}
    public class GS1CompositeOptions {}
}
