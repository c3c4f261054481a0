using System.IO;

/// <summary>
/// Holds a hyperlink attached to a range of cells.
/// </summary>
internal class HyperlinkRecord
{
    #region ** fields

    internal int FirstRow, LastRow;
    internal int FirstColumn, LastColumn;
    internal string location;

    internal string displayName;
    internal string frameName;

    // "standard link" type GUID -- note byte ordering
    static byte[] _guid1 = new byte[]
	{
		0xD0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82, 
		0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B
	};
    // URL moniker type GUID
    static byte[] _guid2 = new byte[]
	{
		0xE0, 0xC9, 0xEA, 0x79, 0xF9, 0xBA, 0xCE, 0x11, 0x8C, 0x82,
		0x00, 0xAA, 0x00, 0x4B, 0xA9, 0x0B
	};
    // file moniker type GUID
    static byte[] _guid3 = new byte[]
	{
		0x03, 0x03, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0xC0, 0x00,
		0x00, 0x00, 0x00, 0x00, 0x00, 0x46
	};

    // flags/attribute bits for the hyperlink moniker
    [System.Flags]
    enum HyperlinkFlags : int
    {
        HasFileMoniker = 0x01,
        IsAbsolute = 0x02,
        /// <summary>
        /// This value covers bits 0x04 and 0x10 together; the reader needs both set before it reads
        /// a display name.
        /// </summary>
        HasDisplayName = 0x14,
        HasLocation = 0x08,
        HasFrameName = 0x80,
        IsUnc = 0x100
    }
    #endregion

    /// <summary>
    /// Initializes a new instance of the HyperlinkRecord class for a single cell.
    /// </summary>
    /// <param name="row">Index of the row.</param>
    /// <param name="col">Index of the column.</param>
    /// <param name="t">Location of the link.</param>
    internal HyperlinkRecord(int row, int col, string t)
    {
        this.FirstRow = this.LastRow = row;
        this.FirstColumn = this.LastColumn = col;
        this.location = t;
    }// ctor()
    /// <summary>
    /// Initializes a new instance of the HyperlinkRecord class for a range of cells.
    /// </summary>
    /// <param name="row">Index of the first row.</param>
    /// <param name="col">Index of the first column.</param>
    /// <param name="rowCount">Number of rows.</param>
    /// <param name="colCount">Number of columns.</param>
    /// <param name="t">Location of the link.</param>
    internal HyperlinkRecord(int row, int col, int rowCount, int colCount, string t)
    {
        this.FirstRow = row;
        // Counts below 1 are treated as 1, so the range always covers at least one row and column.
        this.LastRow = row + System.Math.Max(1, rowCount) - 1;
        this.FirstColumn = col;
        this.LastColumn = col + System.Math.Max(1, colCount) - 1;
        this.location = t;
    }// ctor()

    /// <summary>
    /// Initializes a new instance of the HyperlinkRecord class.
    /// </summary>
    /// <param name="br">The RecordReader containing the hyperlink record.</param>
    internal HyperlinkRecord(RecordReader br)
    {
        this.ReadFrom (br);
    }// ctor()

    // properties  ------------------------------------------------------------

    /// <summary>
    /// Gets the link location.
    /// </summary>
    public string Location
    {
        get {return this.location;}
    }

    /// <summary>
    /// Reads the cell range and the link address.
    /// </summary>
    /// <param name="br">The RecordReader containing the hyperlink record.</param>
    internal void ReadFrom(RecordReader br)
    {
        // get range and address
        this.FirstRow = br.ReadUInt16();
        this.LastRow = br.ReadUInt16();
        this.FirstColumn = br.ReadUInt16();
        this.LastColumn = br.ReadUInt16();
        // The display and frame names are stored so that WriteTo can write them out again.
        this.location = HyperlinkRecord.ReadAddress(br, out this.displayName, out this.frameName);
    }// ReadFrom()

    internal static string ReadAddress(RecordReader br)
    {
        string _display, _frame;
        return HyperlinkRecord.ReadAddress(br, out _display, out _frame);
    }

    // load moniker; return address string
    private static string ReadAddress(RecordReader br, out string _display, out string _frame)
    {
        // Stays empty when the flags name neither a UNC path nor a known moniker type; a location
        // can still be appended.
        string result = string.Empty;
        // parse the moniker
        byte[] moniker = br.ReadBytes(HyperlinkRecord._guid1.Length);

        // The 16-byte class id read above is not checked.
        _display = _frame = null;

        br.ReadInt32();
        HyperlinkFlags flags = (HyperlinkFlags)br.ReadInt32();
        if ((flags & HyperlinkFlags.HasDisplayName) == HyperlinkFlags.HasDisplayName)
        {
            _display = LoadMonikerString(br, br.ReadInt32(), true);
        }
        if ((flags & HyperlinkFlags.HasFrameName) == HyperlinkFlags.HasFrameName)
        {
            _frame = LoadMonikerString(br, br.ReadInt32(), true);
        }
        // A UNC path is stored directly as a counted string and takes priority over the moniker
        // branch.
        if ((flags & HyperlinkFlags.IsUnc) == HyperlinkFlags.IsUnc)		// unc
        {
            result = LoadMonikerString(br, br.ReadInt32(), true);
        }
        else if ((flags & HyperlinkFlags.HasFileMoniker) == HyperlinkFlags.HasFileMoniker)	// file link or URL
        {
            moniker = br.ReadBytes(16);		// get moniker type id
            if (LoadMonikerIdsEqual(moniker, HyperlinkRecord._guid3))
            {
                string up = new System.Text.StringBuilder().Insert(0, @"..\", br.ReadInt16()).ToString();	// # of upward dir levels
                int count = br.ReadInt32();	// # bytes in name w/ terminating 0
                byte[] ansi = LoadMonikerBytes(br, count);
                // Skips the fixed 24 bytes after the ANSI name: the 4 marker bytes and 20 zero
                // bytes that BuildRecord writes.
                br.ReadBytes(24);
                if (br.ReadInt32() > 0)
                {
                    // unicode; size is the number of bytes in the string
                    int uSize = br.ReadInt32();
                    // Skips the 2-byte value that the writer stores as 3 before the Unicode name.
                    br.ReadInt16();
                    result = @"file:///" + up + LoadMonikerString(br, uSize / 2, false);
                }
                else
                {
                    // non-unicode; use the name read above
                    result = @"file:///" + up + System.Text.Encoding.ASCII.GetString(ansi);
                }
            }
            else if (LoadMonikerIdsEqual(moniker, HyperlinkRecord._guid2))
            {
                // URI moniker
                // byte count, followed by an UNICODE string
                result = LoadMonikerString(br, br.ReadInt32() / 2, true);
                // Everything from the first NUL character onward is cut off, in case the byte
                // count ran past the text.
                result = result.Split(new char[] { (char)0 })[0];
            }
        }
        if ((flags & HyperlinkFlags.HasLocation) == HyperlinkFlags.HasLocation)
        {
            // The text mark is re-attached after "#", so a round trip through BuildRecord keeps
            // it.
            result = result + "#" + LoadMonikerString(br, br.ReadInt32(), true);
        }

        return result;
    }// ReadAddress()
    internal void WriteTo(RecordWriter bw)
    {
        bw.Write((ushort)this.FirstRow);
        bw.Write((ushort)this.LastRow);
        bw.Write((ushort)this.FirstColumn);
        bw.Write((ushort)this.LastColumn);
        bw.Write(BuildRecord(this.location, this.displayName, this.frameName));
    }
    
    internal static byte[] BuildRecord(string link)
    {
        return HyperlinkRecord.BuildRecord(link, null, null);
    }
    internal static byte[] BuildRecord(string link, string display, string frame)
    {
        // Builds the moniker in memory; the record kind is passed to BeginRecord, and the returned
        // bytes are taken from the underlying MemoryStream.
        RecordWriter ms = new RecordWriter(null, -1);
        ms.BeginRecord(RecordKind.IMDATA);
        ms.Write(_guid1);
        // This int is read and skipped by ReadAddress.
        ms.Write((int)(2));
        HyperlinkFlags mfFlags = _MonikerFlags(link, display, frame);
        ms.Write((int)mfFlags);
        if ((mfFlags & HyperlinkFlags.HasDisplayName) == HyperlinkFlags.HasDisplayName)
        {
            // display name and/or target frame len incl. trailing #0
            ms.Write((int)(display.Length + 1));
            HyperlinkRecord._AddStringToStream(ms, display, true);
        }
        if ((mfFlags & HyperlinkFlags.HasFrameName) == HyperlinkFlags.HasFrameName)
        {
            ms.Write((int)(frame.Length + 1));
            HyperlinkRecord._AddStringToStream(ms, frame, true);
        }
        string lname = link == null ? string.Empty : link;
        string textMark = string.Empty;
        // Everything after the last "#" is written as the location string; the reader puts the
        // "#" back.
        int j = lname.LastIndexOf('#');
        if (j > -1)
        {
            textMark = lname.Substring(j + 1);
            lname = lname.Substring(0, j);
        }
        if ((mfFlags & HyperlinkFlags.IsUnc) == HyperlinkFlags.IsUnc)
        {
            ms.Write((int)(lname.Length + 1));
            HyperlinkRecord._AddStringToStream(ms, lname, true);
        }
        else if ((mfFlags & HyperlinkFlags.HasFileMoniker) == HyperlinkFlags.HasFileMoniker)
        {
            if (HyperlinkRecord.IsUrl(lname))
            {
                ms.Write(_guid2);
                // The URL length is written as a byte count including the terminator, which
                // ReadAddress halves back into characters.
                ms.Write((int)(2 * (lname.Length + 1)));
                HyperlinkRecord._AddStringToStream(ms, lname, true);
            }
            else if (lname.Length > 0)
            {
                ms.Write(_guid3);
                lname = lname.Replace('/', '\\');
                int nUp = 0;
                string name = lname;
                // Leading "..\" segments are removed and counted, so "..\..\a.xls" writes 2 and
                // the name "a.xls".
                while (name.StartsWith(@"..\"))
                {
                    name = name.Substring(3);
                    nUp++;
                }
                ms.Write((short)nUp);
                // The ANSI copy uses the system default code page, but the reader decodes those
                // bytes as ASCII.
                byte[] ach = System.Text.Encoding.Default.GetBytes(name);
                ms.Write((int)(ach.Length + 1));
                ms.Write(ach);
                ms.Write((byte)0);
                ms.Write(new byte[] { 0xFF, 0xFF, 0xAD, 0xDE });
                // add space for (unknown) +20
                for (int i = 0; i < 20; i++)
                    ms.Write((byte)0);

                // The block size counts the 4-byte length, the 2-byte value 3 and 2 bytes per
                // character, so a 5-character name gives 16.
                ms.Write(6 + 2 * name.Length);
                ms.Write(2 * name.Length);
                ms.Write((short)3);
                HyperlinkRecord._AddStringToStream(ms, name, false);
            }
        }
        if ((mfFlags & HyperlinkFlags.HasLocation) == HyperlinkFlags.HasLocation)
        {
            ms.Write((int)(textMark.Length + 1));
            HyperlinkRecord._AddStringToStream(ms, textMark, true);
        }

        var bytes =((MemoryStream)ms.Writer.BaseStream).ToArray();
        ((MemoryStream)ms.Writer.BaseStream).Dispose();
        return bytes;
    }
    private static bool LoadMonikerIdsEqual(byte[] a, byte[] b)
    {
        // Only 16-byte ids can match; any other length counts as unequal.
        if (a.Length != 16 || b.Length != 16) return false;
        for (int i = 0; i < 16; i++) if (a[i] != b[i]) return false;
        return true;
    }
    private static string LoadMonikerString(RecordReader br, int chars, bool unicode)
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < chars; i++)
        {
            sb.Append((char)br.ReadUInt16());
        }
        // string is null-terminated, trim
        if (unicode && sb.Length > 0)
            sb.Length--;
        return sb.ToString();
    }
    private static byte[] LoadMonikerBytes(RecordReader br, int count)
    {
        using (MemoryStream buf = new MemoryStream())
        {
            for (int i = 0; i < count; i++)
                buf.WriteByte(br.ReadByte());
            return buf.ToArray();
        }
    }

    // add a string to an existing moniker being built
    private static void _AddStringToStream(RecordWriter ms, string str, bool bAddNull)
    {
        char[] ch = str.ToCharArray();
        for (int i = 0; i < ch.Length; i++)
            ms.Write((ushort)ch[i]);
        if (bAddNull)
            ms.Write((ushort)0);
    }
    // test a name for being a hyperlink or an absolute path
    static private bool IsUrl(string link)
    {
        // Returns true for common URL schemes, and also for names ending in "/" or a web page
        // extension.
        if (link == null || link.Length == 0) return false;

        string lowerLink = link.ToLower();
        if (lowerLink.StartsWith("http:") || lowerLink.StartsWith("https:") ||
            lowerLink.StartsWith("mailto:") || lowerLink.StartsWith("ftp:") ||
            lowerLink.StartsWith("file:"))
            return true;
        if (lowerLink.EndsWith("/") || lowerLink.EndsWith(".htm") || lowerLink.EndsWith(".html") ||
            lowerLink.EndsWith(".asp") || lowerLink.EndsWith(".aspx"))
            return true;

        return false;
    }

    // flags for the hyperlink moniker, depending on link/display properties
    private static HyperlinkFlags _MonikerFlags(string link, string display, string frame)
    {
        if (link == null)
            link = string.Empty;

        HyperlinkFlags result = 0;

        // Any link not starting with "#" gets a moniker, including an empty link, which then
        // writes no moniker body.
        if (!link.StartsWith("#"))
            result |= HyperlinkFlags.HasFileMoniker;
        if (link.StartsWith(@"\\"))
            result |= HyperlinkFlags.IsAbsolute | HyperlinkFlags.IsUnc;
        if (link != null && link.IndexOf("#") > -1)
            result |= HyperlinkFlags.HasLocation;
        if (HyperlinkRecord.IsUrl(link))
            result |= HyperlinkFlags.IsAbsolute;
        // A drive letter followed by a slash, such as "C:\", marks the path as absolute.
        if (link.Length >= 3 && link[1] == ':')
        {
            if (link[2] == '\\' || link[2] == '/')
                result |= HyperlinkFlags.IsAbsolute;
        }
        // A "../" or "..\" prefix also sets IsAbsolute, even though the path is relative.
        if (link.Length >= 3 && link[0] == '.' && link[1] == '.')
        {
            if (link[2] == '\\' || link[2] == '/')
                result |= HyperlinkFlags.IsAbsolute;
        }

        if (!string.IsNullOrEmpty(frame))
            result |= HyperlinkFlags.HasFrameName;
        if (!string.IsNullOrEmpty(display))
            result |= HyperlinkFlags.HasDisplayName;

        return result;
    }// _MonikerFlags()
} // HyperlinkRecord
