using System.IO;
using System.Text;

namespace C1WPFSsrs.Tests
{
    /// <summary>
    /// Writes RPL records for the tests: strings with a length prefix in UTF-16 as the reader
    /// expects, and the positions that element ends and shared references point at.
    /// </summary>
    internal class RplStreamBuilder
    {
        private readonly MemoryStream _ms = new MemoryStream();
        private readonly BinaryWriter _w;

        public RplStreamBuilder(string signature, byte major, byte minor)
        {
            _w = new BinaryWriter(_ms, Encoding.Unicode);
            _w.Write(signature);
            _w.Write(major);
            _w.Write(minor);
            _w.Write(0);
            Bytes(0, 2);
            String(15, "Orders");   // report properties: name
            Bytes(0xFF);
        }

        public long Position { get { return _w.BaseStream.Position; } }

        public RplStreamBuilder Bytes(params byte[] bytes) { _w.Write(bytes); return this; }
        public RplStreamBuilder String(byte tag, string value) { _w.Write(tag); _w.Write(value); return this; }
        public RplStreamBuilder Float(byte tag, float value) { _w.Write(tag); _w.Write(value); return this; }
        public RplStreamBuilder Long(long value) { _w.Write(value); return this; }

        /// <summary>
        /// The end record of the element that starts at <paramref name="start"/>.
        /// </summary>
        public RplStreamBuilder End(long start)
        {
            _w.Write((byte)254);
            _w.Write(start);
            _w.Write((byte)0xFF);
            return this;
        }

        /// <summary>
        /// Measurements of a parent's children, one (left, top, width, height) box each.
        /// </summary>
        public RplStreamBuilder Measurements(long parent, params float[][] boxes)
        {
            _w.Write((byte)16);
            _w.Write(parent);
            _w.Write(boxes.Length);
            foreach (float[] b in boxes)
            {
                _w.Write(b[0]);
                _w.Write(b[1]);
                _w.Write(b[2]);
                _w.Write(b[3]);
                _w.Write(0);
                _w.Write((byte)0);
                _w.Write(0L);
            }
            return this;
        }

        public MemoryStream ToStream()
        {
            _w.Flush();
            return new MemoryStream(_ms.ToArray());
        }
    }
}
