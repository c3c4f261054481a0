// Stand-in for the PDF engine's page (outside code).

/// <summary>A page of the PDF being written: its writer and its object number.</summary>
internal class PdfPage
{
    internal PdfPage(PdfWriter writer)
    {
        Writer = writer;
    }

    internal PdfWriter Writer { get; private set; }

    internal int ObjectNumber { get; set; }
}
