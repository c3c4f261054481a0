// Stand-in for the preview engine's interfaces (outside code).
using C1.C1Preview.Scripting;

namespace C1.C1Preview.Scripting
{
    /// <summary>What a script or a style value is evaluated against.</summary>
    public interface IScriptContext
    {
        C1PrintDocument Document { get; }

        C1Page Page { get; }

        C1DataBinding GetActiveDataBinding();

        C1Hyperlink Hyperlink { get; }

        C1LinkTarget LinkTarget { get; }
    }
}

namespace C1.C1Preview
{
    /// <summary>An object that has a style and an ambient parent it inherits style values from.</summary>
    public interface IStyleOwner
    {
        object GetProp(int propId, IScriptContext ctx);

        object GetAmbientPropValue(int propId, IScriptContext ctx);

        object GetNonAmbientPropValue(int propId, IScriptContext ctx);

        bool HasStyle { get; }

        Style Style { get; }

        IStyleOwner AmbientParent { get; }

        Dictionary Dictionary { get; }

        EmbeddedFontCollection EmbeddedFonts { get; }
    }

    /// <summary>An object with a place in the generated document.</summary>
    public interface IDocumentLocation
    {
        int PageIndex { get; }

        int PageNo { get; }

        RectangleD Location { get; }

        UnitTypeEnum LocationUnit { get; }

        float LocationDpi { get; }
    }

    /// <summary>An object whose links find their items in a document dictionary.</summary>
    public interface IDictionaryItemLinkOwner
    {
        Dictionary Dictionary { get; }
    }
}
