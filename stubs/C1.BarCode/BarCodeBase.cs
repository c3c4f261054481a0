// Stand-in for the barcode engine's symbol base class (C1.BarCode): holds the encoded code elements, the module
// width and the quiet-zone margins that the symbol classes (004's DataMatrixBase) fill. Only the called members.
namespace C1.BarCode
{
    /// <summary>
    /// Base of a barcode symbol: <c>bgk</c> prepares the symbol for encoding, <c>bgi</c> sets its quiet zone.
    /// </summary>
    public abstract class BarCodeBase
    {
        /// <summary>The encoded code elements.</summary>
        protected byte[] bja;
        /// <summary>The module (narrow bar) width.</summary>
        protected double ol = 1;
        /// <summary>The quiet-zone margins around the symbol.</summary>
        protected BarCodeMargins pq = new BarCodeMargins();

        /// <summary>
        /// Prepares a new encoding: drops the previous code elements and sets the quiet zone.
        /// </summary>
        protected virtual void bgk()
        {
            bja = null;
            bgi();
        }

        /// <summary>
        /// Sets the quiet zone; the base symbol has none.
        /// </summary>
        protected virtual void bgi()
        {
            pq.Left = pq.Top = pq.Right = pq.Bottom = 0;
        }
    }

    /// <summary>
    /// Margins of a barcode symbol.
    /// </summary>
    public class BarCodeMargins
    {
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
    }
}
