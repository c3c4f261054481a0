/*
 * Keeps elements keyed by string with ordinal comparison, and on handler creation adds one
 * fallback handler to the shared document context when none is there yet.
 */
using System;

internal class HandlerRegistry : OrdinalDictionaryBase<string, ElementBase>
{
    public readonly DocumentContext Context;

    public HandlerRegistry(DocumentContext context)
        : base(StringComparer.Ordinal)
    {
        this.Context = context;
    }
    protected override void CreateHandlers()
    {
        base.CreateHandlers();

        // A handler is made only if neither slot is filled. Conformance mode sets a text handler
        // on the document info; otherwise a default handler is set on the context.
        if ((Context.defaultHandler == null) && (Context.docInfo.textHandler == null))
        {
            if (Context.canConformance)
            {
                Context.docInfo.textHandler = new TextHandler(Context);
            }
            else
            {
                Context.defaultHandler = new DefaultHandler(Context);
            }
        }
    }
}
