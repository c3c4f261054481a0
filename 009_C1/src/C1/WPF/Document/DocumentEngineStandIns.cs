// Stand-ins for the document engine's text-search and drawing types that 009's unused interfaces (ITextSearchable, IGlyphMeasurer, IGraphicsHolder) name; no code of the part uses their members.
namespace C1.WPF.Document
{
    internal class RenderFragment
    {
    }

    internal class C1DocumentTextPosition
    {
    }

    internal class C1DocumentRange
    {
    }

    internal class C1FindTextParams
    {
    }

    internal delegate bool FindTextCallback(C1DocumentRange found);
}

namespace C1.WPF.Document.Util
{
    internal class C1Graphics
    {
    }

    internal interface IC1TextMeasurementContext
    {
    }

    internal interface IC1TextSelectionBuilder
    {
    }
}
