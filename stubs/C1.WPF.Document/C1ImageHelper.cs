// Stand-in for the document engine's image holder (C1.WPF.Document): the encoded bytes of an image that report
// objects load, store and write.
using System;
using System.IO;

namespace C1.WPF.Document
{
    /// <summary>
    /// The encoded bytes of an image.
    /// </summary>
    public class C1ImageHelper : IDisposable
    {
        public C1ImageHelper(byte[] data)
        {
            Data = data;
        }

        /// <summary>Gets the encoded image.</summary>
        public byte[] Data { get; private set; }

        /// <summary>Reads an encoded image from a stream.</summary>
        public static C1ImageHelper FromStream(Stream stream)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return new C1ImageHelper(ms.ToArray());
            }
        }

        private System.Drawing.Image Decoded
        {
            get
            {
                if (_decoded == null)
                {
                    _decoded = System.Drawing.Image.FromStream(new MemoryStream(Data));
                }
                return _decoded;
            }
        }

        private System.Drawing.Image _decoded;

        /// <summary>Gets the width of the image, in pixels.</summary>
        public double Width { get { return Decoded.Width; } }
        /// <summary>Gets the height of the image, in pixels.</summary>
        public double Height { get { return Decoded.Height; } }
        /// <summary>Gets the horizontal resolution of the image, in pixels per inch.</summary>
        public double HorizontalResolution { get { return Decoded.HorizontalResolution; } }
        /// <summary>Gets the vertical resolution of the image, in pixels per inch.</summary>
        public double VerticalResolution { get { return Decoded.VerticalResolution; } }

        public void Dispose()
        {
            Data = null;
            if (_decoded != null)
            {
                _decoded.Dispose();
                _decoded = null;
            }
        }
    }
}
