using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace C1.WPF.Pdf
{
    /// <summary>
    /// A PDF object as the parser hands it on: its raw content text, its dictionary entries (keys
    /// keep their leading slash) and, for a stream, its encoded bytes.
    /// </summary>
    internal class PdfObject
    {
        public string Content;

        public Dictionary<string, object> Dictionary;

        private readonly byte[] streamBytes;

        public PdfObject(string content, Dictionary<string, object> dictionary, byte[] streamBytes)
        {
            this.Content = content;
            this.Dictionary = dictionary;
            this.streamBytes = streamBytes;
        }

        /// <summary>
        /// The stream's bytes, decoded when its /Filter is /LZWDecode or /FlateDecode; null for an
        /// object without a stream.
        /// </summary>
        public byte[] GetStreamData()
        {
            object filter = null;
            if (this.streamBytes == null || this.Dictionary == null || !this.Dictionary.TryGetValue("/Filter", out filter))
            {
                return this.streamBytes;
            }
            using (MemoryStream output = new MemoryStream())
            {
                if ((string)filter == "/LZWDecode")
                {
                    new LzwDecoder().Decode(this.streamBytes, output);
                }
                else if ((string)filter == "/FlateDecode")
                {
                    // Skips the two-byte zlib header ahead of the deflate data.
                    using (DeflateStream inflater = new DeflateStream(new MemoryStream(this.streamBytes, 2, this.streamBytes.Length - 2), CompressionMode.Decompress))
                    {
                        inflater.CopyTo(output);
                    }
                }
                else
                {
                    return this.streamBytes;
                }
                return output.ToArray();
            }
        }
    }
}
