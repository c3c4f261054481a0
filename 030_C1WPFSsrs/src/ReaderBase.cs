using System;
using System.IO;
using System.Text;

namespace C1.WPF.Ssrs
{
    /// <summary>
    /// Represents an error that occurs while reading a stream.
    /// </summary>
    public class ReaderException : System.Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public ReaderException()
            : base("Invalid stream")
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReaderException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReaderException(string message, params object[] args)
            : base(string.Format(message, args))
        {
        }
    }

    /// <summary>
    /// Reads binary data from a seekable stream; the constructor throws ArgumentException
    /// otherwise. Init is called from the base constructor, so subclass fields set in their own
    /// constructors are not yet assigned when Init runs.
    /// </summary>
    public abstract class ReaderBase : System.IDisposable
    {
        /// <summary>
        /// The stream which the <see cref="ReaderBase"/> uses.
        /// </summary>
        private Stream m_Stream;

        /// <summary>
        /// The logger for further investigios.
        /// </summary>
        private IReaderLog m_Log;

        /// <summary>
        /// The inner reader for all low-level data.
        /// </summary>
        protected BinaryReader m_Br;

        /// <summary>
        /// Initializes the reader. The members are abled when the method is executed.
        /// </summary>
        protected abstract void Init();

        /// <summary>
        /// Constructor.
        /// </summary>
        public ReaderBase(Stream stream, IReaderLog log)
        {
            if (!stream.CanSeek)
            {
                throw new System.ArgumentException();
            }

            m_Log = log;
            m_Stream = stream;
            m_Br = new BinaryReader(stream, Encoding.Unicode);
            Init();
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ReaderBase()
        {
            Dispose();
        }

        #region Internal

        /// <summary>
        /// Length prefix is LEB128, seven bits per byte, low bits first, with the high bit marking
        /// that another byte follows; 0x96 0x01 gives 22 + 128 = 150. Reading stops at the end of
        /// the stream even if the prefix is unfinished. The bytes are decoded as UTF-16.
        /// </summary>
        internal string ReadString()
        {
            // Parses lengh.
            int leb128 = 0;
            int shift = 0;
            byte value;
            while (this.Stream.Position < this.Stream.Length)
            {
                value = m_Br.ReadByte();
                leb128 += (value & 0x7F) << shift;
                if ((value & 0x80) == 0)
                {
                    break;
                }
                shift += 7;
            }
            byte[] bytes = m_Br.ReadBytes(leb128);
            return Encoding.Unicode.GetString(bytes, 0, bytes.Length);
        }

        internal byte ReadByte()
        {
            return m_Br.ReadByte();
        }

        internal Int32 ReadInt32()
        {
            return m_Br.ReadInt32();
        }

        internal Int64 ReadInt64()
        {
            return m_Br.ReadInt64();
        }

        internal UInt16 ReadUInt16()
        {
            return m_Br.ReadUInt16();
        }

        internal float ReadFloat()
        {
            return m_Br.ReadSingle();
        }

        /// <summary>
        /// Does not check how many bytes Read returned, so near the end of the stream the tail of
        /// the buffer stays zero.
        /// </summary>
        internal byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            m_Br.Read(buffer, 0, count);
            return buffer;
        }
        #endregion.

        #region IDisposable

        /// <summary>
        /// Releases the unmanaged resources.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_Br != null)
            {
                m_Br.Dispose();
                m_Br = null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the position is at the end of the stream.
        /// </summary>
        public bool Eof
        {
            get
            {
                // Reads the stream directly, so it stays valid after Dispose has released the
                // reader.
                return m_Stream.Position >= m_Stream.Length;
            }
        }
        public Stream Stream { get { return this.m_Stream; } }

        /// <summary>
        /// Gets the inner reader, for values of the types that the Read methods do not cover.
        /// </summary>
        internal BinaryReader BinaryReader { get { return m_Br; } }

        /// <summary>
        /// Gets the logger of this instance.
        /// </summary>
        public IReaderLog Log { get { return m_Log; } }

        public long Offset
        {
            get
            {
                return m_Stream.Position;
            }
        }

        #endregion.
    }

    /// <summary>
    /// Represents the page layout information.
    /// </summary>
    public class PageLayout
    {
        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        private int columns;

        /// <summary>
        /// Gets or sets the space between columns.
        /// </summary>
        private double columnSpacing;

        /// <summary>
        /// Gets or sets the width of left margin.
        /// </summary>
        private double marginLeft;

        /// <summary>
        /// Gets or sets the width of top margin.
        /// </summary>
        private double marginTop;

        /// <summary>
        /// Gets or sets the width of right margin.
        /// </summary>
        private double marginRight;

        /// <summary>
        /// Gets or sets the height of bottom margin.
        /// </summary>
        private double marginBottom;

        /// <summary>
        /// Gets or sets the page width.
        /// </summary>
        private double pageWidth;

        /// <summary>
        /// Gets or sets the height of the page.
        /// </summary>
        private double pageHeight;

        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        public int Columns
        {
            get { return this.columns; }
            set { this.columns = value; }
        }

        /// <summary>
        /// Gets or sets the space between columns.
        /// </summary>
        public double ColumnSpacing
        {
            get { return this.columnSpacing; }
            set { this.columnSpacing = value; }
        }

        /// <summary>
        /// Gets or sets the width of left margin.
        /// </summary>
        public double MarginLeft
        {
            get { return this.marginLeft; }
            set { this.marginLeft = value; }
        }

        /// <summary>
        /// Gets or sets the width of top margin.
        /// </summary>
        public double MarginTop
        {
            get { return this.marginTop; }
            set { this.marginTop = value; }
        }

        /// <summary>
        /// Gets or sets the width of right margin.
        /// </summary>
        public double MarginRight
        {
            get { return this.marginRight; }
            set { this.marginRight = value; }
        }

        /// <summary>
        /// Gets or sets the height of bottom margin.
        /// </summary>
        public double MarginBottom
        {
            get { return this.marginBottom; }
            set { this.marginBottom = value; }
        }

        /// <summary>
        /// Gets or sets the page width.
        /// </summary>
        public double PageWidth
        {
            get { return this.pageWidth; }
            set { this.pageWidth = value; }
        }

        /// <summary>
        /// Gets or sets the height of the page.
        /// </summary>
        public double PageHeight
        {
            get { return this.pageHeight; }
            set { this.pageHeight = value; }
        }
    }
}
