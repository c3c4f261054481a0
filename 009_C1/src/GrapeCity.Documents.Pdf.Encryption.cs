/// <summary>
/// Picks and describes the encryption handler for a PDF document, and exposes an encryptor's
/// content stream through the media-opener interface. StreamFilter.Create reads the dictionary's
/// Filter, V and R entries, builds the matching concrete filter, then fills in its SubFilter, name
/// and version. Concrete filters carry the key and stream work through the abstract members. Clone
/// builds a copy of the same runtime type and copies state through CopyFrom.
/// </summary>
[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
internal abstract class ContentStreamBase : BaseEncryptor, IMediaOpener
{
    public BorderStyle Parameters;

    internal abstract ContentStream GetStream();

    internal abstract ContentStream CreateWriter();

    public ContentStreamBase(ObjectWriter writer, Obj encryptObj) : base(writer, encryptObj)
    {
    }

    /// <summary>
    /// Both interface members return the single stream from the abstract GetStream, so a subclass
    /// supplies one object that serves as the media source and as the Stream.
    /// </summary>
    IMediaSource IMediaOpener.OpenMedia()
    {
        return this.GetStream();
    }

    System.IO.Stream IMediaOpener.GetStream()
    {
        return this.GetStream();
    }
}

internal abstract class StreamFilter : System.IDisposable
{
    internal string FilterKey;
    internal string SubFilterKey;
    internal int Revision;
    internal int Flags;

    internal abstract void Initialize(DocumentContext context);

    internal abstract void Configure(DocumentContext context, FilterOptions options);

    internal abstract void ProcessRow(PdfStreamReader reader, int objNum, int gen);

    internal abstract void ProcessStream(System.IO.Stream readStream, System.IO.Stream writeStream, int bufSize, BorderStyle encryption, int objNum, int gen);

    internal abstract byte[] DecodeBytes(byte[] key, int objNum, int gen);

    internal abstract byte[] DecodeBytesWithParams(byte[] key, int objNum, BorderStyle encryption, int genNum, int objOffset);

    internal abstract int ComputeRowSize(int length, BorderStyle encryption);

    public StreamFilter()
    {
    }

    ~StreamFilter()
    {
        this.Dispose(false);
    }

    protected virtual void Dispose(bool disposing)
    {
    }

    internal virtual void ReadParameters(DocumentContext context, IPageContent dictionary)
    {
        // If the SubFilter string is not obtained, the key is set back to null, so an earlier
        // value does not carry over.
        if (!PdfObjectUtils.GetString(dictionary, "SubFilter", out this.SubFilterKey, true))
        {
            this.SubFilterKey = null;
        }
    }

    internal static StreamFilter Create(DocumentContext context, IPageContent dictionary)
    {
        string name = PdfObjectUtils.GetName(dictionary, "Filter");
        int version;
        // A missing V entry counts as version 1, and zero or negative values also fall into the
        // first RC4 branch below.
        if (!PdfObjectUtils.GetInt32(dictionary, "V", out version))
        {
            version = 1;
        }
        StreamFilter filter = null;
        // Only the name "Standard" yields a handler. Any other name, or Standard with V above 5,
        // leaves filter null and throws below.
        if (name == "Standard")
        {
            if (version <= 1)
            {
                filter = new Standard_RC4();
            }
            else if (version <= 3)
            {
                filter = new Standard_RC4_Multi();
            }
            else if (version <= 4)
            {
                filter = new Standard_AES128();
            }
            else if (version <= 5)
            {
                int revision;
                // At V 5 a missing R counts as 6. Only R exactly 5 selects Standard_AES256, so R 6
                // or any other value selects Standard_AES256Hash.
                if (!PdfObjectUtils.GetInt32(dictionary, "R", out revision))
                {
                    revision = 6;
                }
                if (revision == 5)
                {
                    filter = new Standard_AES256();
                }
                else
                {
                    filter = new Standard_AES256Hash();
                }
            }
        }
        if (filter == null)
        {
            throw new PdfException(string.Format(GrapeCity.Documents.Pdf.Localization.Strings.PdfException_FilterIsNotSupported, name));
        }
        // ReadParameters runs before FilterKey and Revision are assigned, so an override sees them
        // unset. Revision receives V, not R.
        filter.ReadParameters(context, dictionary);
        filter.FilterKey = name;
        filter.Revision = version;
        return filter;
    }

    public void Dispose()
    {
        this.Dispose(true);
    }

    public virtual void CopyFrom(StreamFilter source)
    {
        this.FilterKey = source.FilterKey;
        this.SubFilterKey = source.SubFilterKey;
        this.Revision = source.Revision;
        this.Flags = source.Flags;
    }

    public StreamFilter Clone()
    {
        // The runtime type needs a public parameterless constructor. A subclass's own fields are
        // copied only if it overrides CopyFrom.
        StreamFilter filter = (StreamFilter)System.Activator.CreateInstance(base.GetType());
        filter.CopyFrom(this);
        return filter;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string FilterName { get
        {
            return this.FilterKey;
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public string SubFilterName { get
        {
            return this.SubFilterKey;
        }
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public int Version { get
        {
            return this.Revision;
        }
    }
}
