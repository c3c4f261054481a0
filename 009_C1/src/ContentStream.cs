// Stand-in for the PDF engine's content stream: a stream in memory that a media opener hands on.
using System.IO;

internal class ContentStream : MemoryStream, IMediaSource
{
    public ContentStream(string name, IPageContent format, byte[] data)
        : base(data)
    {
        this.Name = name;
        this.Format = format;
    }

    public string Name { get; }

    public IPageContent Format { get; }

    public Stream Content => this;
}
