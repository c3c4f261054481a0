/*
 * Defines layout steps that move the document body to where content continues: a new page in a
 * direction with a page layout, a recorded break object, a new column, or a new inline line.
 * ApplyLayout gets the current page area, which may be null when layout has not started. It
 * returns the continuing area through firstPageArea. Steps that check Document.Aborted after
 * creating a page return null there.
 */
using C1.C1Preview;
using C1.C1Preview.Localization;

internal abstract class LayoutStepBase
{
    protected LayoutStepBase() { }

    public abstract void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea);
}

internal class DirectionalLayoutStep : LayoutStepBase
{
    private PageDirectionEnum _direction;
    private PageLayout _pageLayout;
    public DirectionalLayoutStep(PageDirectionEnum direction, PageLayout pageLayout)
    {
        _direction = direction;
        _pageLayout = pageLayout;
    }

    #region LayoutStepBase members
    /// <summary>
    /// A null current starts from the owner's first page. An empty page goes to the CreateNextPage
    /// overload that takes that page, and that same page then supplies firstPageArea. Otherwise a
    /// page is created in the stored direction after the current page, or with no previous page
    /// when current is null.
    /// </summary>
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        C1Page page = (current == null) ? body._owner.FirstPage : current.Page;
        // The page layout is set before any page is created, with no render object.
        body.Document.SetCurrentPageLayout(_pageLayout, null);
        if (page.IsEmpty)
        {
            body.CreateNextPage(page, current == null);
        }
        else
        {
            body.CreateNextPage(_direction, current == null ? null : current.Page, out page);
            if (body.Document.Aborted)
            {
                firstPageArea = null;
                return;
            }
        }
        firstPageArea = page.ResolvedPage.Body[0];
    }
    #endregion
    public PageDirectionEnum Direction { get { return _direction; } }
    public PageLayout PageLayout { get { return _pageLayout; } }
}

internal class DirectionalRenderStep : DirectionalLayoutStep
{
    private RenderObject _renderObject;
    public DirectionalRenderStep(PageDirectionEnum direction, PageLayout pageLayout, RenderObject renderObject)
        : base(direction, pageLayout)
    {
        _renderObject = renderObject;
    }

    #region LayoutStepBase members
    /// <summary>
    /// Same flow as the base step, except that the page layout is set together with the render
    /// object.
    /// </summary>
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        C1Page page = (current == null) ? body._owner.FirstPage : current.Page;
        body.Document.SetCurrentPageLayout(PageLayout, _renderObject);
        if (page.IsEmpty)
        {
            body.CreateNextPage(page, current == null);
        }
        else
        {
            body.CreateNextPage(Direction, current == null ? null : current.Page, out page);
            if (body.Document.Aborted)
            {
                firstPageArea = null;
                return;
            }
        }
        firstPageArea = page.ResolvedPage.Body[0];
    }
    #endregion
}

internal class RenderObjectStep : LayoutStepBase
{
    private RenderObject _renderObject;
    public RenderObjectStep(RenderObject renderObject)
    {
        _renderObject = renderObject;
    }

    #region LayoutStepBase members
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        // Creates no page: layout stays in the current area, which may be null, and only the break
        // object is recorded.
        firstPageArea = current;
        body.Document.SetBreakRenderObject(_renderObject);
    }
    #endregion
    public RenderObject RenderObject { get { return _renderObject; } }
}

internal class RenderDirectionStep : RenderObjectStep
{
    private PageDirectionEnum _direction;
    public RenderDirectionStep(RenderObject renderObject, PageDirectionEnum direction)
        : base(renderObject)
    {
        _direction = direction;
    }

    #region LayoutStepBase members
    /// <summary>
    /// After recording the break object, this step always creates a new page, even when the current
    /// page is empty.
    /// </summary>
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        body.Document.SetBreakRenderObject(RenderObject);
        C1Page page;
        body.CreateNextPage(_direction, current == null ? null : current.Page, out page);
        if (body.Document.Aborted)
        {
            firstPageArea = null;
            return;
        }
        firstPageArea = page.ResolvedPage.Body[0];
    }
    #endregion
}

internal class ColumnLayoutStep : LayoutStepBase
{
    public ColumnLayoutStep() { }

    #region LayoutStepBase members
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        // When layout has not started and the owner's current point equals PageStart's top-left
        // corner within the comparer's tolerance, PageStart is used and no column is created.
        if ((current == null) && body.Document.Comparer.EQ(body._owner.CurrentVertical, body._owner.PageStart.Bounds.Top)
             && body.Document.Comparer.EQ(body._owner.CurrentHorizontal, body._owner.PageStart.Bounds.Left))
        {
            firstPageArea = body._owner.PageStart;
            return;
        }
        PageColumn pageColumnStart;
        // The cast throws InvalidCastException for a non-null current that is not a PageColumn.
        body.CreateNextPage((PageColumn)current, out pageColumnStart);
        firstPageArea = pageColumnStart;
    }
    #endregion
}

internal class InlineLayoutStep : LayoutStepBase
{
    public InlineLayoutStep() { }

    #region LayoutStepBase members
    public override void ApplyLayout(DocumentBody body, PageAreaBase current, out PageAreaBase firstPageArea)
    {
        // Set before the stacking check, so the caller gets an area even when the error path
        // returns.
        firstPageArea = (current == null) ? body._owner.PageStart : current;

        // A new line is allowed only in inline left-to-right stacking. In any other mode, a
        // LayoutChange error naming the current stacking is appended and no line is created.
        if (body.Document.Stacking != StackingRulesEnum.InlineLeftToRight)
        {
            body.Document.AppendGenerateError(GenerateErrorEnum.LayoutChange, null, string.Format(Strings.DocumentBody.Errors.NewInlineLineCanBeUsedOnlyInInlineFlow, body.Document.Stacking));
            return;
        }

        body.CreateNextLine();
    }
    #endregion
}
