// Stand-in for the PDF engine's font helper (outside code): converts content text to and from the
// single-byte encoding of the standard PDF fonts.
using System.Text;

namespace C1.Util
{
    internal static class FontSubSet
    {
        internal static byte[] GetDefaultBytes(string text)
        {
            return Encoding.GetEncoding(1252).GetBytes(text ?? string.Empty);
        }

        internal static string GetDefaultString(byte[] bytes)
        {
            return Encoding.GetEncoding(1252).GetString(bytes);
        }
    }
}
