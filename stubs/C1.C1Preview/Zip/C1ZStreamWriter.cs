// Stand-in for the zip library's compressing stream (outside code): hands on to DeflateStream,
// writing a zlib stream (the PDF FlateDecode format): header, deflate data and Adler-32 checksum.
using System;
using System.IO;
using System.IO.Compression;

namespace C1.Zip
{
    /// <summary>The compression levels a stream or a document image may use.</summary>
    public enum CompressionLevelEnum
    {
        NoCompression = 0,
        BestSpeed = 1,
        DefaultCompression = 6,
        BestCompression = 9
    }

    /// <summary>
    /// A write-only stream that compresses what is written to it into the base stream; disposing it
    /// finishes the data and leaves the base stream open.
    /// </summary>
    public class C1ZStreamWriter : Stream
    {
        private readonly Stream _baseStream;
        private DeflateStream _deflate;
        private uint _adlerA = 1;
        private uint _adlerB;

        public C1ZStreamWriter(Stream baseStream)
        {
            _baseStream = baseStream;
            _baseStream.WriteByte(0x78);
            _baseStream.WriteByte(0x9C);
            _deflate = new DeflateStream(baseStream, System.IO.Compression.CompressionLevel.Optimal, true);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { throw new NotSupportedException(); } }

        public override long Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            for (int i = offset; i < offset + count; i++)
            {
                _adlerA = (_adlerA + buffer[i]) % 65521;
                _adlerB = (_adlerB + _adlerA) % 65521;
            }
            _deflate.Write(buffer, offset, count);
        }

        /// <summary>Ends the compressed data and writes the checksum, so the base stream holds all of it.</summary>
        public override void Flush()
        {
            if (_deflate == null)
                return;
            _deflate.Dispose();
            _deflate = null;
            uint adler = (_adlerB << 16) | _adlerA;
            _baseStream.WriteByte((byte)(adler >> 24));
            _baseStream.WriteByte((byte)(adler >> 16));
            _baseStream.WriteByte((byte)(adler >> 8));
            _baseStream.WriteByte((byte)adler);
            _baseStream.Flush();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Flush();
            base.Dispose(disposing);
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
