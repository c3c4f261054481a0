// Stand-in for the data grid's row and column length (outside code): automatic, or an absolute
// number of pixels.
namespace C1.WPF.DataGrid
{
    /// <summary>
    /// A length that is either automatic or absolute.
    /// </summary>
    public struct DataGridLength
    {
        private readonly double _value;
        private readonly bool _isAbsolute;

        /// <summary>
        /// Initializes an absolute length of the given pixels.
        /// </summary>
        public DataGridLength(double value)
        {
            _value = value;
            _isAbsolute = true;
        }

        /// <summary>
        /// Gets the automatic length: the size follows the content.
        /// </summary>
        public static DataGridLength Auto
        {
            get { return default(DataGridLength); }
        }

        /// <summary>
        /// Gets whether the length is a number of pixels.
        /// </summary>
        public bool IsAbsolute
        {
            get { return _isAbsolute; }
        }

        /// <summary>
        /// Gets the pixels of an absolute length.
        /// </summary>
        public double Value
        {
            get { return _value; }
        }
    }
}
