using System;
using System.Collections.Generic;

namespace C1.WPF.Excel
{
    /// <summary>
    /// Manages shared strings for a C1XLBook.
    /// </summary>
    internal class SharedStringTable
    {
        /// <summary>
        /// Gets the total number of shared string instances.
        /// </summary>
        public int TotalCount { get { return TotalReferences; } }
        /// <summary>
        /// Gets the number of unique shared string instances.
        /// </summary>
        public int UniqueCount { get { return _strings.Count; } }
        /// <summary>
        /// Gets the shared string at the specified index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("StringAt")]
        public string this[int index] { get { return _strings[index]; } }
        /// <summary>
        /// Clears all shared strings.
        /// </summary>
        public void Reset()
        {
            // All three members are cleared together so the counts and the index map stay
            // consistent.
            TotalReferences = 0;
            _strings.Clear();
            _dict.Clear();
        }
        /// <summary>
        /// Adds a new shared string instance.
        /// </summary>
        /// <param name="s">String to add.</param>
        public void AddString(string s)
        {
            // increment TotalReferences
            TotalReferences++;

            // if s is not there, add it to the _dict & _strings
            if (!_dict.ContainsKey(s))
            {
                // add new index entry
                _dict.Add(s, this.UniqueCount);

                // also add to _strings
                _strings.Add(s);
            }
        }
        /// <summary>
        /// Gets the zero-based index of the first occurrence of a shared string instance.
        /// </summary>
        /// <param name="s">String to find shared string instance index for.</param>
        /// <returns>The zero-based index of the first occurrence of a shared string instance.</returns>
        public int GetIndex(string s)
        {
            // Throws KeyNotFoundException when the string was never added or loaded; callers must
            // AddString first.
            return _dict[s];
        }

        // Internal variables.
        internal int TotalReferences;
        /// <summary>
        /// Maps each unique string to its position in _strings. The two must change together so
        /// GetIndex and the indexer agree.
        /// </summary>
        Dictionary<string, int> _dict;
        List<string> _strings;
        C1XLBook _book;

        /// <summary>
        /// Initializes a new instance of the <see cref="SharedStringTable"/> class.
        /// </summary>
        private SharedStringTable() 
        {
            // initialize members
            _dict = new Dictionary<string, int>();
            _strings = new List<string>();
            TotalReferences = 0;
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="SharedStringTable"/> class.
        /// </summary>
        /// <param name="book">Book that owns this SharedStringTable collection.</param>
        public SharedStringTable(C1XLBook book) : this()
        {
            _book = book;
        }
        /// <summary>
        /// Loads shared strings (in Xlsb format).
        /// </summary>
        /// <param name="reader">The reader.</param>
        internal void Load(BiffReader reader)
        {
            // clear existing data
            this.Reset();

            // read the whole thing
            TotalReferences = reader.ReadInt32();
            // The unique count comes from the stream and sets how many strings are read. Zero
            // leaves the table empty.
            int count = reader.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                // get the string
                string s = reader.ReadString(_book);

                // save it in our dictionary
                _dict[s] = this.UniqueCount;
                // _dict is written before this Add, so UniqueCount is still the new string's
                // position. With 2 strings loaded, the third maps to 2. The dictionary indexer
                // does not throw on a repeated string: the later position replaces the earlier
                // one, while _strings keeps both copies.
                _strings.Add(s);
            }
        }
        /// <summary>
        /// Saves shared strings (in Xlsb format).
        /// </summary>
        /// <param name="writer">The writer.</param>
        internal void Save(BiffWriter writer)
        {
            // write header
            writer.BeginRecord(RecordType.SST);
            // Written in the same order Load reads it: total references, then the unique count,
            // then each string.
            writer.Write(TotalReferences);
            writer.Write(this.UniqueCount);

            // write each string
            for (int i = 0; i < this.UniqueCount; i++)
            {
                // write string
                writer.Write(_book, this[i]);
            }

            // done
            writer.EndRecord();
        }
    }
}
