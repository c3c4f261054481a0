namespace C1.WPF.Ssrs
{
    /// <summary>
    /// Receives the trace of a <see cref="ReaderBase"/>: one line a record, indented by the depth
    /// the reader sets.
    /// </summary>
    public interface IReaderLog
    {
        /// <summary>
        /// Gets or sets the indent of the following lines, in characters.
        /// </summary>
        int Indent { get; set; }

        /// <summary>
        /// Writes one line, formatted as by <see cref="string.Format(string, object[])"/>.
        /// </summary>
        void Log(string format, params object[] args);
    }
}
