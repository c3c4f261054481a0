/*
 * Holds an integer object id and a long offset, both set by the constructor.
 */
namespace C1.WPF.Pdf {
  internal class PdfObject {
    internal int _objID;
    internal long _offset;

    internal PdfObject(int id, long offset) {
      _offset = offset;
      _objID = id;
    }
  }
}
