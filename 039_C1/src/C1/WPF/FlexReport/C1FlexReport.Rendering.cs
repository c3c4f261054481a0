/*
 * Lays out report sections onto pages in two ways. RenderReport builds one continuous page:
 * AddSectionToFlow stacks sections and grows PageSize, and BuildRenderedPage turns them into a
 * single C1Page. RenderReportPages paginates: groups recurse through RenderGroupDeferred, sections
 * may be held back by TryDeferSection for keep-together, and RenderSection splits them at break
 * points through FlowSectionWithKeep or places them across columns. Both paths share the cursor
 * state (CursorY, MaxCursorY, ColumnX, PageInSection, LayoutMode, IsPageEnded, PageState) and the
 * EvaluationContext stack. Each path calls PrepareRender first and, in its finally block, runs end
 * scripts, calls ReleaseRenderResources and clears the shared state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;
using C1.WPF.Document.Util;

namespace C1.WPF.FlexReport
{
  public partial class C1FlexReport : C1DocumentSource, IC1Serializable, IFlexReportSource
  {
    /// <summary>
    /// Sets the section's bounds inside the column rectangle and gives each row a vertical offset
    /// through SetFragmentBounds. A section flagged IsPageBreakAfter is anchored to the bottom
    /// edge. Otherwise the rows after the first row with a page break after it are pushed down to
    /// the end of the section.
    /// </summary>
    private void PlaceSection(SectionElement section, PageInfo column, double left, double top, double right, double bottom)
    {
      double limitedHeight;
      double anchoredOffset;
      int breakIndex;
      if (section.IsPageBreakAfter)
      {
        // The height is capped at the space left, and the section is placed against the bottom
        // edge. With top 100 and bottom 700, a section of height 200 gets y 500, and one of height
        // 800 is capped at 600 and gets y 100.
        limitedHeight = Math.Min(bottom - top, section.Height);
        section.Bounds = new Rect(left, bottom - limitedHeight, right - left, limitedHeight);
        anchoredOffset = 0.0;
        // The offset is passed by reference. After a call, PlaceSection compares its value with
        // InnerHeight, so it carries the running vertical position of the rows laid out so far.
        SetFragmentBounds(section, 0, section.Rows.Count, ref anchoredOffset);
      }
      else
      {
        // Finds the first row that forces a page break after it. When no row does, breakIndex ends equal
        // to Rows.Count.
        breakIndex = 0;
        while (breakIndex < section.Rows.Count && !section.Rows[breakIndex].IsPageBreakAfter)
          ++breakIndex;
        if (breakIndex >= section.Rows.Count)
        {
          // No row forces a break, so the section keeps its own height and rows follow one another
          // from the top.
          section.Bounds = new Rect(left, top, right - left, section.Height);
          double offset = 0.0;
          SetFragmentBounds(section, 0, section.Rows.Count, ref offset);
        }
        else
        {
          // A row forces a break, so the section takes all of the remaining column height.
          section.Bounds = new Rect(left, top, right - left, bottom - top);
          double offset = 0.0;
          SetFragmentBounds(section, 0, breakIndex, ref offset);
          double innerHeight = section.InnerHeight;
          // When the break row is shorter than the space left, the offset jumps so that this row
          // and the rest end at the bottom. With InnerHeight 500, offset 200 and a break row of
          // height 50, the offset becomes 450.
          if (DoubleExtensions.IsLessThan(section.Rows[breakIndex].Height, innerHeight - offset))
            offset = innerHeight - section.Rows[breakIndex].Height;
          SetFragmentBounds(section, breakIndex, section.Rows.Count, ref offset);
        }
      }
      column.Sections.Add(section);
      TrackSectionPosition(section);
      // Placing any body section clears IsAtStart on every open group paging entry. Page headers
      // and footers do not count as group content.
      if (section.SectionType != SectionTypeEnum.PageFooter && section.SectionType != SectionTypeEnum.PageHeader)
      {
        foreach (GroupPagingInfo info in SectionList)
          info.IsAtStart = false;
      }
    }

    /// <summary>
    /// Places a section in the next column cell. A new page is started only when the section does
    /// not fit and the page already holds content, so a section taller than a fresh page is placed
    /// anyway.
    /// </summary>
    private void FlowSectionInColumns(SectionElement section)
    {
      if (DoubleExtensions.IsGreaterThan(GetRenderHeight(section), CurrentPage.Bottom - CursorY) && !IsPageEnded)
        StartNewPage(false);
      // Print scripts and styling run before placement, and the data scope and bookmark in effect
      // at that moment are captured for the page.
      RunSectionPrintScripts(section.Section);
      section.Section.ApplyStyle(section);
      PageDataScope = CurrentDataScope;
      BookmarkIndex = DataCursor.GetBookmark();
      PlaceSection(section, CurrentPage.Pages[0], ColumnX, CursorY, ColumnX + CurrentPage.ColumnWidth, CurrentPage.Bottom);
      MaxCursorY = Math.Max(MaxCursorY, section.Bottom);
      // Columns fill left to right and then wrap to a new band below the tallest cell. With a left
      // edge of 50, a column width of 200 and 3 columns, cells land at x 50, 250 and 450, and the
      // fourth goes back to 50 at MaxCursorY.
      if (PageInSection >= CurrentPage.ColumnCount)
      {
        PageInSection = 1;
        CursorY = MaxCursorY;
        ColumnX = CurrentPage.Pages[0].Left;
        IsPageEnded = false;
      }
      else
      {
        ++PageInSection;
        ColumnX += CurrentPage.ColumnWidth;
      }
    }

    /// <summary>
    /// Finalizes one fitting piece between top and bottom. Outside column mode it goes through
    /// RenderSectionSplit; in column mode it goes through PlaceSection in the current column.
    /// Afterwards the cursors are advanced to the section's bottom.
    /// </summary>
    private void CommitSection(SectionElement section, double top, double bottom)
    {
      if (LayoutMode == ColumnMode.None)
        RenderSectionSplit(section, top, bottom);
      else
        PlaceSection(section, CurrentPage.Pages[0], ColumnX, top, ColumnX + CurrentPage.ColumnWidth, bottom);
      // Only content that reaches below the cursor marks the page as used. An empty piece leaves
      // IsPageEnded unchanged.
      if (DoubleExtensions.IsGreaterThan(section.Bottom, CursorY))
        IsPageEnded = false;
      CursorY = section.Bottom;
      MaxCursorY = Math.Max(MaxCursorY, CursorY);
      if (LayoutMode != ColumnMode.None)
        return;
      // PreviousCursorY tracks the cursor only in non-column flow.
      PreviousCursorY = CursorY;
    }

    /// <summary>
    /// Places a section that may not fit the space left, looping until it is fully committed.
    /// PrimaryRows holds break points filled by Render2, with positions measured from the section's
    /// top. Each pass either commits a fitting piece and starts a new page or column, commits the
    /// whole section, or breaks out and commits it even though it overflows.
    /// </summary>
    private void FlowSectionWithKeep(SectionElement section)
    {
      // The tracker is shared by every Split call of this section, so pending state carries over
      // from one pass to the next.
      var tracker = new RenderTracker(this);
      // isFirstPiece makes the print scripts, styling and scope capture run once, before the first
      // piece of this section is committed.
      bool isFirstPiece = true;
      while (true)
      {
        double height = CurrentPage.Bottom - CursorY;
        // Break points are in ascending order. If even the first one lies beyond the space left,
        // the search below is skipped.
        if (PrimaryRows.Count > 0 && DoubleExtensions.IsLessOrEqual(PrimaryRows[0].Position, height))
        {
          int breakIndex = 0;
          ValueBase split = null;
          // Tries each break point that fits, from the top, and stops at the first one that Split
          // accepts. If none is accepted, breakIndex ends at the first break point that does not
          // fit, or at Count.
          while (breakIndex < PrimaryRows.Count && DoubleExtensions.IsLessOrEqual(PrimaryRows[breakIndex].Position, height))
          {
            split = section.Split(new SplitRequest(PrimaryRows[breakIndex], height - PrimaryRows[breakIndex].Position), tracker);
            if (split != null)
              break;
            ++breakIndex;
          }
          if (split != null)
          {
            if (isFirstPiece)
            {
              RunSectionPrintScripts(section.Section);
              section.Section.ApplyStyle(section);
              isFirstPiece = false;
              PageDataScope = CurrentDataScope;
              BookmarkIndex = DataCursor.GetBookmark();
            }
            SectionElement fittingPart = (SectionElement) section.AppendSplit(split);
            CommitSection(fittingPart, CursorY, CurrentPage.Bottom);
            // The kind of the chosen break point decides whether a whole new page or only a new
            // column is started.
            StartNewPage(PrimaryRows[breakIndex].Kind == BreakKind.NewPage);
            PrimaryRows.Clear();
            // The remainder is rendered again so that PrimaryRows holds break points measured from
            // its new top. RemoveEdges then drops any that fall on the section's edges.
            section.Render2(this, PrimaryRows, section.Height, 0.0, 0.0, section.Height);
            PrimaryRows.RemoveEdges(section.Height);
            continue;
          }
          // No split was accepted, but the last break point that fits lies exactly at the space
          // left. breakIndex is at least 1 here, because PrimaryRows[0] was checked to fit.
          if (DoubleExtensions.AlmostEquals(PrimaryRows[breakIndex - 1].Position, height))
          {
            // On a fresh page the section is committed as is. Otherwise the loop moves to a new
            // page and tries again.
            if (IsPageEnded)
            {
              if (isFirstPiece)
              {
                RunSectionPrintScripts(section.Section);
                section.Section.ApplyStyle(section);
                isFirstPiece = false;
                PageDataScope = CurrentDataScope;
                BookmarkIndex = DataCursor.GetBookmark();
              }
              CommitSection(section, CursorY, CurrentPage.Bottom);
              return;
            }
            StartNewPage(true);
            continue;
          }
        }
        // The whole section fits in the remaining height, so it is committed without splitting.
        if (section.FitsHeight(height))
        {
          if (isFirstPiece)
          {
            RunSectionPrintScripts(section.Section);
            section.Section.ApplyStyle(section);
            isFirstPiece = false;
            PageDataScope = CurrentDataScope;
            BookmarkIndex = DataCursor.GetBookmark();
          }
          CommitSection(section, CursorY, CurrentPage.Bottom);
          return;
        }
        // With no usable break point, the split is requested at the available height itself.
        ValueBase remainder = section.Split(new SplitRequest(height, 0.0), tracker);
        if (remainder != null)
        {
          if (isFirstPiece)
          {
            RunSectionPrintScripts(section.Section);
            section.Section.ApplyStyle(section);
            isFirstPiece = false;
            PageDataScope = CurrentDataScope;
            BookmarkIndex = DataCursor.GetBookmark();
          }
          SectionElement fittingPart = (SectionElement) section.AppendSplit(remainder);
          CommitSection(fittingPart, CursorY, CurrentPage.Bottom);
          StartNewPage(true);
          PrimaryRows.Clear();
          section.Render2(this, PrimaryRows, section.Height, 0.0, 0.0, section.Height);
          PrimaryRows.RemoveEdges(section.Height);
        }
        else if (tracker.HasPending())
        {
          if (IsPageEnded)
            tracker.MarkAllVisited();
          else
            StartNewPage(true);
        }
        else
        {
          // Nothing can be split and the page is already fresh. The loop ends and the whole
          // section is committed below, overflowing the page.
          if (IsPageEnded)
            break;
          StartNewPage(true);
        }
      }
      if (isFirstPiece)
      {
        RunSectionPrintScripts(section.Section);
        section.Section.ApplyStyle(section);
        isFirstPiece = false;
        PageDataScope = CurrentDataScope;
        BookmarkIndex = DataCursor.GetBookmark();
      }
      CommitSection(section, CursorY, CurrentPage.Bottom);
    }

    /// <summary>
    /// Renders one section in the paged path and always returns true. It applies the break state
    /// left by the previous section, collects this section's break points with Render2, and moves a
    /// forced break at the top and an unforced break at the bottom out of the list. Placement then
    /// goes either to FlowSectionInColumns or to FlowSectionWithKeep.
    /// </summary>
    private bool RenderSection(SectionElement section)
    {
      ContentBuilder.Process(section);
      // When several columns exist and the section's section.Footer mode differs from the current
      // LayoutMode, the mode changes. The cursor then restarts at the left edge below the tallest
      // column.
      if (CurrentPage.ColumnCount > 1 && LayoutMode != section.Footer)
      {
        CursorY = MaxCursorY;
        ColumnX = CurrentPage.Pages[0].Left;
        LayoutMode = section.Footer;
        PageInSection = 1;
      }
      BreakPoint leadingBreak = null;
      BreakPoint trailingBreak = null;
      // A pending NewPage is applied only if the page already has content. A pending NewColumn is
      // also applied when the cursor is not in the first column.
      if (PageState == BreakKind.NewPage && !IsPageEnded || PageState == BreakKind.NewColumn && (!IsPageEnded || PageInSection > 1))
        StartNewPage(PageState == BreakKind.NewPage);
      PrimaryRows.Clear();
      section.Render2(this, PrimaryRows, section.Height, 0.0, 0.0, section.Height);
      if (PrimaryRows.Count > 0)
      {
        // A forced break at position 0 is handled before placement instead of as a split point.
        if (DoubleExtensions.AlmostEquals(PrimaryRows[0].Position, 0.0) && PrimaryRows[0].IsForced)
        {
          leadingBreak = PrimaryRows[0];
          PrimaryRows.RemoveAt(0);
        }
        // An unforced break at the section's end is kept for the next section through PageState.
        if (PrimaryRows.Count > 0 && DoubleExtensions.AlmostEquals(PrimaryRows[PrimaryRows.Count - 1].Position, section.Height) && !PrimaryRows[PrimaryRows.Count - 1].IsForced)
        {
          trailingBreak = PrimaryRows[PrimaryRows.Count - 1];
          PrimaryRows.RemoveAt(PrimaryRows.Count - 1);
        }
      }
      if (leadingBreak != null && (leadingBreak.Kind == BreakKind.NewPage && !IsPageEnded || leadingBreak.Kind == BreakKind.NewColumn && (!IsPageEnded || PageInSection > 1)))
        StartNewPage(leadingBreak.Kind == BreakKind.NewPage);
      if (LayoutMode == ColumnMode.Columns && PageLayout.Columns > 1)
        FlowSectionInColumns(section);
      else
        FlowSectionWithKeep(section);
      if (trailingBreak != null)
        PageState = trailingBreak.Kind;
      else
        PageState = BreakKind.None;
      ApplyRenderOffsets(section);
      return true;
    }

    /// <summary>
    /// Returns false without rendering when CreateSectionInstance gives null.
    /// </summary>
    private bool TryRenderSection(Section section)
    {
      SectionElement element = CreateSectionInstance(section);
      if (element == null)
        return false;
      return RenderSection(element);
    }

    /// <summary>
    /// With a non-empty group tree the cursor is set to the tree's first bookmark. Otherwise
    /// MoveFirst is used on the cursor directly.
    /// </summary>
    private void MoveToFirstRecord()
    {
      if (DataContext == null || DataContext.Count <= 0)
      {
        DataCursor.MoveFirst();
      }
      else
      {
        DataCursor.SetBookmark(DataContext.FirstBookmark());
      }
    }

    private void MoveToLastRecord()
    {
      if (DataContext == null || DataContext.Count <= 0)
      {
        DataCursor.MoveLast();
      }
      else
      {
        DataCursor.SetBookmark(DataContext.LastBookmark());
      }
    }

    /// <summary>
    /// Opens the named data source and sets DataCursor, DataContext and the root data scope. A
    /// missing name, a source that cannot be found, and a failure while opening or grouping all end
    /// with the empty handler and a fresh root scope. The last two are also reported through
    /// OnReportError.
    /// </summary>
    private void OpenDataSource(string state)
    {
      if (string.IsNullOrEmpty(dataSourceName))
      {
        ActiveDataSource = null;
        DataCursor = DataHandlers.Empty;
        DataContext = null;
        RootDataScope = new DataScopeAdapter(this);
        ScopeManager.ReplaceScope(RootDataScope);
        RunOpenScripts();
      }
      else
      {
        ActiveDataSource = DataSources.FindByName(dataSourceName);
        if (ActiveDataSource == null)
        {
          OnReportError(new DataAccessException(string.Format(Strings.DataSourceNotFound, dataSourceName)), true);
          DataCursor = DataHandlers.Empty;
          DataContext = null;
          RootDataScope = new DataScopeAdapter(this);
          ScopeManager.ReplaceScope(RootDataScope);
          RunOpenScripts();
        }
        else
        {
          try
          {
            ActiveDataSource.Open(state);
            DataCursor = ActiveDataSource.DataHandler;
            RootDataScope = new DataScopeAdapter(this);
            ScopeManager.ReplaceScope(RootDataScope);
            RunOpenScripts();
            if (groups.Count > 0)
            {
              try
              {
                // DataContext receives the group tree only when groups are defined. The render
                // loops treat a null DataContext as ungrouped detail.
                DataContext = DataCursor.CreateGroups(groups.GetGroupDefinitions(), ScopeManager);
              }
              catch (DataAccessException)
              {
                // DataAccessException passes through unchanged, and any other grouping error is
                // wrapped. Both are caught by the outer handler and reported as a failure to open
                // the source.
                throw;
              }
              catch (Exception ex)
              {
                throw new Exception(string.Format(Strings.DataSourceGroupingError, ex.Message), ex);
              }
            }
          }
          catch (Exception ex)
          {
            OnReportError(new DataAccessException(string.Format(Strings.DataSourceCanNotOpen, dataSourceName, ex.Message), ex), true);
            DataCursor = DataHandlers.Empty;
            DataContext = null;
            RootDataScope = new DataScopeAdapter(this);
            ScopeManager.ReplaceScope(RootDataScope);
          }
        }
      }
      // The cursor is always placed on the first record and footer field layouts are reset,
      // whichever branch ran. No-data scripts run only when the cursor is empty.
      MoveToFirstRecord();
      sections.Footer.ResetFieldLayouts();
      if (!DataCursor.Empty)
        return;
      RunNoDataScripts();
    }

    private void CloseDataSource()
    {
      if (ActiveDataSource != null)
      {
        ActiveDataSource.Close();
        ActiveDataSource = null;
      }
      DataCursor = null;
      DataContext = null;
    }

    /// <summary>
    /// EvaluationContext forms a stack linked through Parent. Each push must be matched by
    /// PopGroupContext, which also unlinks the popped item from its parent.
    /// </summary>
    private void PushGroupContext(EvaluationContext item)
    {
      item.Parent = EvaluationContext;
      EvaluationContext = item;
    }

    private void PopGroupContext()
    {
      EvaluationContext parent = EvaluationContext.Parent;
      EvaluationContext.Parent = null;
      EvaluationContext = parent;
    }

    /// <summary>
    /// Resets the data of every data source in this report, then recurses into each subreport held
    /// by a Field or a SubreportField.
    /// </summary>
    private void ResetSubreports()
    {
      foreach (DataSource dataSource in DataSources)
        dataSource.ResetData();
      foreach (FieldBase field in ReportStore)
      {
        if (field is Field reportField && reportField.Subreport != null)
          reportField.Subreport.ResetSubreports();
        else if (field is SubreportField subreportField && subreportField.Subreport != null)
          subreportField.Subreport.ResetSubreports();
      }
    }

    /// <summary>
    /// Readies the report for a render pass in a fixed order. It clears the output, sets up
    /// measurement, resets scripts, scopes and subreports, runs start scripts and validates
    /// parameters. It then initializes the children of sections, groups and data sources, opens the
    /// data source, initializes the script context and reports 1% progress.
    /// </summary>
    private void PrepareRender(IExecutionContext context)
    {
      lock (SyncLock)
        OutputDocument.Clear();
      IsRendering = false;
      MeasurementDevice actualDevice = default(MeasurementDevice);
      string printerName = null;
      // The device actually used and the printer name are returned by reference and stored on the
      // document.
      graphics = GraphicsHolder.FromDevice(DefaultMeasurementDevice, DefaultDocumentTitle, ref actualDevice, ref printerName);
      Document.MeasurementDevice = actualDevice;
      Document.MeasurementPrinterName = printerName;
      TextMeasurer = new C1DXTextMeasurementContext();
      PageSerial = 0;
      ResetSubreports();
      scriptEvaluator.Reset();
      ScopeManager.ResetState();
      ContentBuilder = new OutlineBookmarkBuilder { Report = this };
      RunStartScripts();
      var errors = new List<ParameterValidationError>();
      InternalValidateParameters(errors, context);
      // Any validation error aborts the render before data is opened.
      if (errors != null && errors.Count > 0)
        throw new Exception(Strings.InvalidReportParameters);
      SortFields();
      HeaderWatermark.AttachStyle();
      OverlayWatermark.AttachStyle();
      foreach (Section section in sections)
        section.InitializeChildren();
      foreach (Group group in groups)
        group.InitializeChildren();
      foreach (DataSource dataSource in DataSources)
        dataSource.InitializeChildren();
      foreach (Parameter parameter in (Collection<Parameter>) Parameters)
        ((ReportParameter) parameter).ResetState();
      OpenDataSource(null);
      ScriptContext.Initialize();
      context.LongOperationThrowIfCancelled(0.01);
    }

    /// <summary>
    /// Undoes PrepareRender. It resets scopes and scripts, closes the data source, detaches
    /// watermark styles, releases sections, groups and data sources, and refreshes parameter
    /// values. It also disposes the graphics and the text measurer and sets both to null, so a
    /// second call does not dispose them again.
    /// </summary>
    private void ReleaseRenderResources()
    {
      ScopeManager.ResetState();
      scriptEvaluator.Reset();
      CloseDataSource();
      ContentBuilder = new OutlineBookmarkBuilder { Report = this };
      HeaderWatermark.DetachStyle();
      OverlayWatermark.DetachStyle();
      foreach (Section section in sections)
        section.Release();
      foreach (Group group in groups)
        group.Release();
      foreach (DataSource dataSource in DataSources)
        dataSource.Release();
      foreach (Parameter parameter in (Collection<Parameter>) Parameters)
        ((ReportParameter) parameter).RefreshValues();
      if (graphics != null)
      {
        graphics.Dispose();
        graphics = null;
      }
      if (TextMeasurer == null)
        return;
      (TextMeasurer as IDisposable).Dispose();
      TextMeasurer = null;
    }

    /// <summary>
    /// Records which fragments a group context spans. FirstFragment is set once per context, and
    /// LastFragment is updated on the context and all its ancestors, so an outer group's range
    /// covers its nested groups. Page headers and footers are ignored.
    /// </summary>
    private void TrackSectionPosition(SectionElement section)
    {
      if (EvaluationContext == null || section.SectionType == SectionTypeEnum.PageHeader || section.SectionType == SectionTypeEnum.PageFooter)
        return;
      if (EvaluationContext.FirstFragment == null)
        EvaluationContext.FirstFragment = section.Fragment;
      EvaluationContext.LastFragment = section.Fragment;
      for (EvaluationContext ctx = EvaluationContext.Parent; ctx != null; ctx = ctx.Parent)
        ctx.LastFragment = section.Fragment;
    }

    /// <summary>
    /// Places a section at a fixed rectangle for the single-page path. All rows are laid out from
    /// the top, and PageSize grows to the largest right and bottom edges seen.
    /// </summary>
    private void PlaceHorizontalSection(SectionElement section, double left, double top, double width)
    {
      ContentBuilder.Process(section);
      section.Bounds = new Rect(left, top, width, section.Height);
      double height = 0.0;
      SetFragmentBounds(section, 0, section.Rows.Count, ref height);
      CurrentPage.Pages[0].Sections.Add(section);
      PageSize.Width = Math.Max(PageSize.Width, section.Right);
      PageSize.Height = Math.Max(PageSize.Height, section.Bottom);
      TrackSectionPosition(section);
    }

    /// <summary>
    /// Appends a section to the single continuous page and always returns true. The cursor handling
    /// follows the same column wrapping as FlowSectionInColumns, but no page breaks are taken.
    /// </summary>
    private bool AddSectionToFlow(SectionElement section)
    {
      if (CurrentPage.ColumnCount > 1 && LayoutMode != section.Footer)
      {
        CursorY = MaxCursorY;
        ColumnX = CurrentPage.Pages[0].Left;
        LayoutMode = section.Footer;
        PageInSection = 1;
      }
      // Outside column mode the section spans all columns or its own width, whichever is larger.
      // With a column width of 200, 3 columns and a section width of 700, the width is 700.
      if (LayoutMode == ColumnMode.None)
        PlaceHorizontalSection(section, ColumnX, CursorY, Math.Max(CurrentPage.ColumnWidth * CurrentPage.ColumnCount, section.Width));
      else
        PlaceHorizontalSection(section, ColumnX, CursorY, CurrentPage.ColumnWidth);
      if (LayoutMode == ColumnMode.Columns && PageLayout.Columns > 1)
      {
        MaxCursorY = Math.Max(MaxCursorY, section.Bottom);
        if (PageInSection >= CurrentPage.ColumnCount)
        {
          PageInSection = 1;
          CursorY = MaxCursorY;
          ColumnX = CurrentPage.Pages[0].Left;
          IsPageEnded = false;
        }
        else
        {
          ++PageInSection;
          ColumnX += CurrentPage.ColumnWidth;
        }
      }
      else
      {
        CursorY = section.Bottom;
        // In non-column flow MaxCursorY simply follows the cursor.
        MaxCursorY = CursorY;
        if (LayoutMode == ColumnMode.None)
          PreviousCursorY = CursorY;
      }
      ApplyRenderOffsets(section);
      return true;
    }

    private bool RenderSectionBlock(Section section)
    {
      SectionElement element = CreateSectionInstance(section);
      if (element == null)
        return false;
      RunSectionPrintScripts(section);
      section.ApplyStyle(element);
      return AddSectionToFlow(element);
    }

    /// <summary>
    /// Renders a page header or footer once in the single-page path. Layout and print scripts run
    /// before the suppression checks. not_first and not_last say whether the report header and
    /// report footer were rendered, and they suppress the section according to the HdrFtrEnum
    /// setting.
    /// </summary>
    private bool RenderPageHeaderFooter(Section section, HdrFtrEnum hf, bool not_first, bool not_last)
    {
      section.LayoutSection(false, true);
      if (!section.Visible)
        return false;
      RunSectionPrintScripts(section);
      if (not_first && (hf == HdrFtrEnum.NotWithReportHdr || hf == HdrFtrEnum.NotWithReportHdrFtr))
        return false;
      if (not_last && (hf == HdrFtrEnum.NotWithReportFtr || hf == HdrFtrEnum.NotWithReportHdrFtr))
        return false;
      SectionElement element = section.CreateRenderInfo();
      if (element == null)
        return false;
      section.ApplyStyle(element);
      return AddSectionToFlow(element);
    }

    /// <summary>
    /// Renders one group instance and recurses into nested groups. It pushes a group scope and
    /// evaluation context, renders the header, then the subgroups or the detail records, then the
    /// footer, and pops both again. Only the last subgroup inherits is_last.
    /// </summary>
    private void RenderGroupLevel(IExecutionContext context, GroupCollection groups, int groupIndex, DataRecord groupDataScope, bool is_last, LoopState state)
    {
      Group group = groups[groupIndex];
      group.ClearOutlines();
      // The shared handler is moved to the first record of this group before the scope is built.
      state.DataHandler.SetBookmark(groupDataScope.SubGroups.FirstBookmark());
      GroupScope groupScope = new GroupScope(group, group.Name, groupDataScope, state.DataHandler);
      ScopeManager.PushScope(groupScope);
      PushGroupContext(new EvaluationContext { Group = group });
      group.SectionFooter.ResetFieldLayouts();
      BookmarkInfo outlineItem = BookmarkInfo.Create(group.OutlineLabel, group.Name, group.OutlineParent);
      if (outlineItem != null)
        ContentBuilder.BeginTarget(outlineItem, null);
      RenderSectionBlock(group.SectionHeader);
      if (groupIndex < groups.Count - 1)
      {
        DataContextHolder groupDataScopes = (DataContextHolder) groupDataScope.SubGroups;
        for (int index = 0; index < groupDataScopes.Count - 1; ++index)
          RenderGroupLevel(context, groups, groupIndex + 1, groupDataScopes[index], false, state);
        RenderGroupLevel(context, groups, groupIndex + 1, groupDataScopes[groupDataScopes.Count - 1], is_last, state);
      }
      else
        RenderDetailRecords(context, groupScope.DataHandler, state);
      // Group sums are reset for fields of detail sections and of sections whose SectionTypeEnum
      // value reaches the threshold. groupIndex 0 gives 6 and groupIndex 1 gives 8.
      int resetThreshold = groupIndex * 2 + 6;
      foreach (FieldBase field in ReportStore)
      {
        if ((int) field.Section >= resetThreshold || field.Section == SectionTypeEnum.Detail)
          field.ResetGroupSum();
      }
      // The footer is evaluated on the group's last record.
      groupScope.DataHandler.MoveLast();
      RenderSectionBlock(group.SectionFooter);
      if (outlineItem != null)
        ContentBuilder.EndTarget();
      PopGroupContext();
      ScopeManager.PopScope();
    }

    /// <summary>
    /// Renders a detail section per record. With RecordsPerPage above zero, rendering continues
    /// past the end of the data until that count is reached. Three records with RecordsPerPage 5
    /// give five detail sections, the last two after EOF.
    /// </summary>
    private void RenderDetailRecords(IExecutionContext context, DataHandler dataHandler, LoopState globalState)
    {
      int renderedCount = 0;
      int recordsPerPage = RecordsPerPage;
      Section detail = sections.Detail;
      dataHandler.MoveFirst();
      while (!dataHandler.EOF() || renderedCount < recordsPerPage)
      {
        RenderSectionBlock(detail);
        ++renderedCount;
        ++globalState.RecordIndex;
        // Progress runs from 0.1 to 0.9 in proportion to the records done. It is skipped once the
        // index passes RecordCount, which also covers a RecordCount of 0.
        if (globalState.RecordIndex <= globalState.RecordCount)
          context.LongOperationThrowIfCancelled(0.1 + 0.8 * globalState.RecordIndex / globalState.RecordCount);
        dataHandler.MoveNext();
      }
    }

    /// <summary>
    /// Writes the single continuous page into the output document, under SyncLock. The first call
    /// creates the page, body section and root fragment; later calls reuse them. The page is sized
    /// to the content, or to the column width if that is wider.
    /// </summary>
    private void BuildRenderedPage()
    {
      lock (SyncLock)
      {
        PageInfo pageInfo = CurrentPage.Pages[0];
        C1Page page;
        RenderSection body;
        RenderSectionFragment sectionFragment;
        if (OutputDocument.Pages.Count <= 0)
        {
          page = new C1Page(Document);
          page.Owner = (IC1PageOwner) this;
          page.PageIndex = 0;
          page.X = 0;
          page.Y = 0;
          page.PageNo = pageInfo.PageNo;
          page.PageCount = pageInfo.PageCount;
          page.Margins = new Thickness(0.0, 0.0, 0.0, 0.0);
          body = new RenderSection();
          OutputDocument.Document.Body.Sections.Add(body);
          sectionFragment = new RenderSectionFragment(body);
          page.Fragments.Add(sectionFragment);
        }
        else
        {
          page = OutputDocument.Pages[0];
          body = OutputDocument.Document.Body.Sections[0];
          sectionFragment = (RenderSectionFragment) page.Fragments[0];
        }
        page.FullWidth = Math.Max(PageSize.Width, CurrentColumn.Width);
        page.FullHeight = PageSize.Height;
        sectionFragment.Bounds = new Rect(0.0, 0.0, page.FullWidth, page.FullHeight);
        foreach (SectionElement element in pageInfo.Sections)
        {
          // A render object is attached only once. Page headers and footers go to the default page
          // layout, and other sections become body children. Every fragment is added.
          if (element.Render.Owner == null)
          {
            if (element.SectionType == SectionTypeEnum.PageHeader)
              body.PageLayouts.Default.PageHeader = element.Render;
            else if (element.SectionType == SectionTypeEnum.PageFooter)
              body.PageLayouts.Default.PageFooter = element.Render;
            else
              body.ChildObjects.Add(element.Render);
          }
          sectionFragment.ChildFragments.Add(element.Fragment);
        }
        RenderFragment renderFragment = HeaderWatermark.CreateRenderFragment(page, "Watermark");
        if (renderFragment != null)
          body.PageLayouts.Default.Watermark = renderFragment.RenderObject;
        OutputDocument.Pages.Add(page);
      }
      // Incremental loading is told that exactly one page exists.
      if (!IsIncrementalLoad)
        return;
      this.PageCount = 1;
      this.FirePageCountChanged();
      OnPagesLoaded(0, 1);
    }

    /// <summary>
    /// Renders the whole report as one continuous page with AddSectionToFlow. Groups recurse
    /// through RenderGroupLevel without keep-together or splitting. The finally block releases
    /// resources and clears state even when rendering throws.
    /// </summary>
    private void RenderReport(IExecutionContext context)
    {
      try
      {
        PendingGroups = new List<GroupEntry>();
        PrepareRender(context);
        PageSize = Utils.ZeroSize;
        CurrentPage = new PagingState();
        CurrentPage.Index = 0;
        CurrentPage.ApplyLayout(PageLayout);
        CurrentColumn = new PageInfo();
        CurrentColumn.Index = 0;
        CurrentColumn.PageNo = 1;
        CurrentColumn.PageCount = PageCounter;
        CurrentColumn.ApplyLayout(PageLayout);
        CurrentPage.Pages.Add(CurrentColumn);
        CursorY = CurrentPage.Top;
        PreviousCursorY = CursorY;
        MaxCursorY = CurrentPage.Top;
        ColumnX = CurrentColumn.Left;
        PageInSection = 1;
        // Page scripts run first. The layout is then applied again and the cursors reset, so
        // positions follow the layout as it stands after the scripts.
        RunPageScripts();
        CurrentPage.ApplyLayout(PageLayout);
        CurrentColumn.ApplyLayout(PageLayout);
        CursorY = CurrentPage.Top;
        MaxCursorY = CurrentPage.Top;
        ColumnX = CurrentColumn.Left;
        MoveToFirstRecord();
        bool show_footer = false;
        bool show_header = RenderSectionBlock(sections.Header);
        context.LongOperationThrowIfCancelled(0.05);
        RenderPageHeaderFooter(sections.PageHeader, PageLayout.PageHeader, show_header, show_footer);
        context.LongOperationThrowIfCancelled(0.1);
        // With no data source, the detail section is rendered once.
        if (DataCursor == DataHandlers.Empty)
        {
          RenderSectionBlock(sections.Detail);
        }
        else
        {
          LoopState state = new LoopState();
          state.RecordCount = DataCursor.Count;
          state.DataHandler = DataCursor;
          if (DataContext != null)
          {
            // Every top-level group but the last gets is_last false.
            for (int index = 0; index < DataContext.Count - 1; ++index)
              RenderGroupLevel(context, groups, 0, DataContext[index], false, state);
            RenderGroupLevel(context, groups, 0, DataContext[DataContext.Count - 1], true, state);
          }
          else
            RenderDetailRecords(context, DataCursor, state);
        }
        MoveToLastRecord();
        show_footer = RenderSectionBlock(sections.Footer);
        RenderPageHeaderFooter(sections.PageFooter, PageLayout.PageFooter, show_header, show_footer);
        BuildRenderedPage();
        OnEndPage(1);
        foreach (GroupEntry entry in PendingGroups)
          entry.Complete(this);
        Document.DocumentInfo = Info.ToDocumentInfo();
      }
      finally
      {
        RunEndScripts();
        ReleaseRenderResources();
        CurrentPage = null;
        CurrentColumn = null;
        EvaluationContext = null;
        PendingGroups = null;
        DefaultStyle = null;
        EmphasisStyle = null;
        WarningStyle = null;
      }
    }

    /// <summary>
    /// Checks whether the deferred sections still fit in the space left, skipping hidden ones.
    /// Remaining 300 with heights 120 and 150 fits; a third at 50 makes 320 and fails. A visible
    /// item followed by another visible item fails if it has a page break or KeepWithNext. The last
    /// one fails on KeepWithNext unless it ends a group.
    /// </summary>
    private bool FitsKeepTogether(List<DeferredSections.DeferredSection> items)
    {
      double actual_height = 0.0;
      double max_height = CurrentPage.Bottom - CursorY;
      int index = 0;
      while (index < items.Count)
      {
        DeferredSections.DeferredSection item = items[index];
        if (!item.IsVisible)
        {
          ++index;
        }
        else
        {
          actual_height += item.Height;
          if (DoubleExtensions.IsGreaterThan(actual_height, max_height))
            return false;
          ++index;
          while (index < items.Count && !items[index].IsVisible)
            ++index;
          if (index < items.Count)
          {
            if (item.HasPageBreak || item.KeepWithNext)
              return false;
          }
          else if (item.KeepWithNext && !item.IsGroupEnd)
            return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Renders every deferred section in order, restoring for each its scope, bookmark, evaluation
    /// context, group level and captured running values. The list is then cleared and KeepUntil
    /// reset. The bookmark saved at the start is restored on the scope that is current after the
    /// loop.
    /// </summary>
    private void FlushDeferredSections(DeferredSections state)
    {
      int savedBookmark = ScopeManager.CurrentScope.DataHandler.GetBookmark();
      foreach (DeferredSections.DeferredSection item in state.Items)
      {
        ScopeManager.ReplaceScope(item.Scope);
        item.DataHandler.SetBookmark(item.Bookmark);
        EvaluationContext = item.Context;
        // The level is clamped to SectionList.Count, since groups may have been removed from the
        // list after the section was deferred.
        SectionList.CurrentLevel = Math.Min(item.GroupLevel, SectionList.Count);
        if (item.RunningValues != null)
        {
          foreach (Tuple<FieldBase, object> tuple in item.RunningValues)
            tuple.Item1.SetRunningValue(tuple.Item2);
        }
        TryRenderSection(item.Section);
      }
      state.Items.Clear();
      state.KeepUntil = SectionTypeEnum.Undefined;
      ScopeManager.CurrentScope.DataHandler.SetBookmark(savedBookmark);
    }

    /// <summary>
    /// Renders the section at once when no keep-together is active and returns that result.
    /// Otherwise it snapshots the running values and queues the section, then returns false even if
    /// the queue was flushed. The queue is flushed when the section of type KeepUntil arrives and
    /// everything still fits. If it no longer fits, a new page is started at the first item's group
    /// level and the queue is flushed there.
    /// </summary>
    private bool TryDeferSection(Section section, DeferredSections state, DataHandler groupedDataHandler)
    {
      if (state.KeepUntil == SectionTypeEnum.Undefined)
        return TryRenderSection(section);
      List<Tuple<FieldBase, object>> values = null;
      foreach (FieldBase field in section.Fields)
      {
        object obj = field.GetRunningValue();
        if (obj != null)
        {
          if (values == null)
            values = new List<Tuple<FieldBase, object>>();
          values.Add(new Tuple<FieldBase, object>(field, obj));
        }
      }
      section.LayoutSection(false, true);
      state.Items.Add(new DeferredSections.DeferredSection(this, groupedDataHandler, section, values));
      if (FitsKeepTogether(state.Items))
      {
        if (section.Type == state.KeepUntil)
          FlushDeferredSections(state);
      }
      else
      {
        int level = SectionList.CurrentLevel;
        SectionList.CurrentLevel = state.Items[0].GroupLevel;
        StartNewPage(true);
        SectionList.CurrentLevel = level;
        FlushDeferredSections(state);
      }
      return false;
    }

    /// <summary>
    /// Builds the paging entry for a group and reserves space for a footer that repeats. It returns
    /// without reserving when the footer is hidden or does not repeat, or in multi-column pages
    /// whose column layout is not Down. The footer is measured on the group's last record. With
    /// Bottom 1000 and a footer height of 40, Bottom becomes 960. RenderGroupDeferred gives the
    /// space back.
    /// </summary>
    private GroupPagingInfo CreateGroupPagingInfo(Group group, DataScope dataScope)
    {
      GroupPagingInfo imlDesc = new GroupPagingInfo();
      imlDesc.Group = group;
      imlDesc.DataScope = dataScope;
      imlDesc.IsAtStart = true;
      Section section = group.SectionFooter;
      if (!section.Visible || !section.Repeat)
        return imlDesc;
      if (CurrentPage.ColumnCount > 1 && section.UseColumnLayout && Layout.ColumnLayout != ColumnLayoutEnum.Down)
        return imlDesc;
      using (new MeasureScope(ScopeManager, dataScope))
      {
        dataScope.DataHandler.MoveLast();
        section.LayoutSection(false, true);
        imlDesc.FooterHeight = section.RenderHeight;
      }
      if (CurrentPage.ColumnCount > 1 && section.UseColumnLayout)
      {
        imlDesc.Placement = PlacementMode.Column;
        CurrentPage.Bottom = CurrentPage.Bottom - imlDesc.FooterHeight;
      }
      else
      {
        imlDesc.Placement = PlacementMode.Page;
        CurrentPage.FooterTop = CurrentPage.FooterTop - imlDesc.FooterHeight;
        CurrentPage.Bottom = CurrentPage.Bottom - imlDesc.FooterHeight;
      }
      return imlDesc;
    }

    /// <summary>
    /// Paged counterpart of RenderGroupLevel, with keep-together, repeating footers and deferral.
    /// It returns true when any nested group or detail run padded its last page. In that case, a
    /// top-level group other than the last is followed by a new page.
    /// </summary>
    private bool RenderGroupDeferred(IExecutionContext context, GroupCollection groups, int groupIndex, DataRecord groupDataScope, bool is_last, DeferredSections state)
    {
      Group g = groups[groupIndex];
      g.ClearOutlines();
      // KeepTogether is honored only when no break is pending. Neither mode applies on a fresh
      // page. KeepWholeGroup does not override an outer group that is already keeping until its
      // own footer.
      if (PageState == BreakKind.None)
      {
        KeepTogetherEnum keepTogether = g.KeepTogether;
        if (keepTogether != KeepTogetherEnum.KeepWholeGroup)
        {
          if (keepTogether == KeepTogetherEnum.KeepFirstDetail && !IsPageEnded)
            state.KeepUntil = SectionTypeEnum.Detail;
        }
        else if (!IsPageEnded && (state.KeepUntil == SectionTypeEnum.Detail || state.KeepUntil == SectionTypeEnum.Undefined))
          state.KeepUntil = g.SectionFooter.Type;
      }
      state.DataHandler.SetBookmark(groupDataScope.SubGroups.FirstBookmark());
      GroupScope groupScope = new GroupScope(g, g.Name, groupDataScope, state.DataHandler);
      ScopeManager.PushScope(groupScope);
      PushGroupContext(new EvaluationContext { Group = g });
      g.SectionFooter.ResetFieldLayouts();
      BookmarkInfo outlineItem = BookmarkInfo.Create(g.OutlineLabel, g.Name, g.OutlineParent);
      if (outlineItem != null)
        ContentBuilder.BeginTarget(outlineItem, null);
      GroupPagingInfo pagingInfo = CreateGroupPagingInfo(g, groupScope);
      SectionList.Add(pagingInfo);
      // A repeating header rendered directly on a fresh page leaves the page still counted as
      // fresh. A deferred header returns false, so it never takes this branch.
      bool wasPageEnded = IsPageEnded;
      if (TryDeferSection(g.SectionHeader, state, state.DataHandler) && g.SectionHeader.Repeat & wasPageEnded)
        IsPageEnded = true;
      ++SectionList.CurrentLevel;
      bool page_changing;
      if (groupIndex < groups.Count - 1)
      {
        page_changing = false;
        DataContextHolder groupDataScopes = (DataContextHolder) groupDataScope.SubGroups;
        for (int index = 0; index < groupDataScopes.Count - 1; ++index)
          page_changing |= RenderGroupDeferred(context, groups, groupIndex + 1, groupDataScopes[index], false, state);
        page_changing |= RenderGroupDeferred(context, groups, groupIndex + 1, groupDataScopes[groupDataScopes.Count - 1], is_last, state);
      }
      else
        page_changing = RenderDetailDeferred(context, groupScope.DataHandler, state);
      int resetThreshold = groupIndex * 2 + 6;
      foreach (FieldBase field in ReportStore)
      {
        if ((int) field.Section >= resetThreshold || field.Section == SectionTypeEnum.Detail)
          field.ResetGroupSum();
      }
      // Returns the footer space reserved by CreateGroupPagingInfo before the footer itself is
      // placed.
      switch (pagingInfo.Placement)
      {
        case PlacementMode.Page:
          CurrentPage.Bottom += pagingInfo.FooterHeight;
          CurrentPage.FooterTop += pagingInfo.FooterHeight;
          break;
        case PlacementMode.Column:
          CurrentPage.Bottom += pagingInfo.FooterHeight;
          break;
      }
      groupScope.DataHandler.MoveLast();
      TryDeferSection(g.SectionFooter, state, state.DataHandler);
      SectionList.RemoveAt(SectionList.Count - 1);
      --SectionList.CurrentLevel;
      if (outlineItem != null)
        ContentBuilder.EndTarget();
      PopGroupContext();
      ScopeManager.PopScope();
      if (page_changing && !is_last && groupIndex <= 0)
        StartNewPage(true);
      return page_changing;
    }

    /// <summary>
    /// Paged detail loop. It starts a new page after every RecordsPerPage records and pads the last
    /// page with empty detail sections. With 7 records and 3 per page, 2 are padded and it returns
    /// true; with 6 records it returns false. Without data and with RecordsPerPage 3, three are
    /// padded.
    /// </summary>
    private bool RenderDetailDeferred(IExecutionContext context, DataHandler dataHandler, DeferredSections globalState)
    {
      int recordsOnPage = 0;
      int recordsPerPage = RecordsPerPage;
      Section detail = sections.Detail;
      dataHandler.MoveFirst();
      while (!dataHandler.EOF())
      {
        if (recordsPerPage > 0 && recordsOnPage == recordsPerPage)
        {
          using (new DataCursor(dataHandler))
          {
            StartNewPage(true);
            recordsOnPage = 0;
          }
        }
        TryDeferSection(detail, globalState, dataHandler);
        ++recordsOnPage;
        ++globalState.RecordIndex;
        context.LongOperationThrowIfCancelled(0.1 + 0.8 * globalState.RecordIndex / globalState.RecordCount);
        dataHandler.MoveNext();
      }
      if (recordsPerPage <= 0 || recordsOnPage >= recordsPerPage)
        return false;
      for (int index = recordsOnPage; index < recordsPerPage; ++index)
        TryDeferSection(detail, globalState, dataHandler);
      return true;
    }

    /// <summary>
    /// Skips LabelOffset label cells in label layout. With an offset of 5 and 3 columns, one full
    /// row is skipped, so CursorY moves down one detail height and the cursor starts in cell 3, two
    /// label widths to the right. The page stays fresh only when no row was skipped.
    /// </summary>
    private void ApplyLabelOffset()
    {
      if (LabelOffset <= 0 || Layout.ColumnLayout != ColumnLayoutEnum.Labels || Layout.Columns <= 1)
        return;
      int skippedRows = LabelOffset / Layout.Columns;
      PageInSection = LabelOffset % Layout.Columns + 1;
      CursorY += Sections.Detail.Height * skippedRows;
      ColumnX += Layout.Width * (PageInSection - 1);
      IsPageEnded = skippedRows <= 0;
      LayoutMode = ColumnMode.Columns;
    }

    /// <summary>
    /// Paged rendering. It lays out the report footer on the last record, renders the report header
    /// with headers suppressed, and places the page header for each entry in CurrentPage.Pages. It
    /// then runs groups or detail, the report footer, the page footer and AddPages. A
    /// RenderAbortException still completes the pending groups and skips the remaining output. The
    /// finally block clears all shared state.
    /// </summary>
    private void RenderReportPages(IExecutionContext context)
    {
      try
      {
        PendingGroups = new List<GroupEntry>();
        PrepareRender(context);
        PrimaryRows = new BreakPointList();
        SecondaryRows = new BreakPointList();
        SectionList = new GroupPagingList();
        SuppressHeaders = true;
        MoveToLastRecord();
        sections.Footer.LayoutSection(false, true);
        MoveToFirstRecord();
        StartNewPage(false);
        LayoutMode = ColumnMode.None;
        bool headerRendered = TryRenderSection(sections.Header);
        if (PageState != BreakKind.None)
        {
          StartNewPage(PageState == BreakKind.NewPage);
          PageState = BreakKind.None;
        }
        SuppressHeaders = false;
        bool pageHeaderFits = true;
        // The page header is placed on the first page when no report header was rendered, or when
        // PageLayout.PageHeader is AllPages or NotWithReportFtr.
        if (!headerRendered || PageLayout.PageHeader == HdrFtrEnum.AllPages || PageLayout.PageHeader == HdrFtrEnum.NotWithReportFtr)
        {
          double headerHeight = 0.0;
          for (int index = 0; index < CurrentPage.Pages.Count; ++index)
          {
            CurrentColumn = CurrentPage.Pages[index];
            sections.PageHeader.LayoutSection(false, true);
            if (sections.PageHeader.Visible)
            {
              double height = sections.PageHeader.RenderHeight;
              // If the header does not fit on the first entry, no header is placed and the cursors
              // are left unchanged.
              if (index == 0 && DoubleExtensions.IsLessThan(CurrentPage.Bottom - CursorY, height))
              {
                pageHeaderFits = false;
                break;
              }
              // The header width depends on horizontal splitting. It either spans the full width
              // minus the right margin, or all the columns.
              if (this.BehaviorOptions.AllowHorizontalSplitting)
                RenderSectionAt(sections.PageHeader, CurrentColumn.Left, CursorY, CurrentColumn.Width - CurrentColumn.MarginRight, CursorY + height);
              else
                RenderSectionAt(sections.PageHeader, CurrentColumn.Left, CursorY, CurrentColumn.Left + CurrentPage.ColumnWidth * CurrentPage.ColumnCount, CursorY + height);
              headerHeight = Math.Max(headerHeight, height);
            }
          }
          if (pageHeaderFits)
          {
            CursorY += headerHeight;
            PreviousCursorY = CursorY;
            MaxCursorY = CursorY;
            // The body starts below the tallest header placed.
            CurrentPage.BodyTop += headerHeight;
          }
        }
        context.LongOperationThrowIfCancelled(0.1);
        CurrentColumn = CurrentPage.Pages[0];
        // The body starts on a page counted as fresh only if the header fit.
        IsPageEnded = pageHeaderFits;
        if (DataCursor == DataHandlers.Empty)
        {
          TryRenderSection(sections.Detail);
        }
        else
        {
          DeferredSections state = new DeferredSections();
          state.RecordCount = DataCursor.Count;
          state.DataHandler = DataCursor;
          if (DataContext != null)
          {
            for (int index = 0; index < DataContext.Count - 1; ++index)
              RenderGroupDeferred(context, groups, 0, DataContext[index], false, state);
            RenderGroupDeferred(context, groups, 0, DataContext[DataContext.Count - 1], true, state);
          }
          else
          {
            // The label offset applies only to ungrouped detail.
            ApplyLabelOffset();
            RenderDetailDeferred(context, DataCursor, state);
          }
        }
        MoveToLastRecord();
        // A repeating report footer is not rendered here.
        if (!sections.Footer.Repeat)
        {
          SuppressReportHeaders = true;
          TryRenderSection(sections.Footer);
          SuppressReportHeaders = false;
        }
        RenderPageFooter(CursorY);
        AddPages(CurrentPage);
        OnEndPage(CurrentPage.Pages[CurrentPage.Pages.Count - 1].PageNo);
        foreach (GroupEntry entry in PendingGroups)
          entry.Complete(this);
        Document.DocumentInfo = Info.ToDocumentInfo();
      }
      catch (RenderAbortException)
      {
        foreach (GroupEntry entry in PendingGroups)
          entry.Complete(this);
        return;
      }
      finally
      {
        RunEndScripts();
        ReleaseRenderResources();
        PageState = BreakKind.None;
        PageDataScope = null;
        BookmarkIndex = -1;
        CurrentPage = null;
        CurrentColumn = null;
        PrimaryRows = null;
        SecondaryRows = null;
        SectionList = null;
        PendingGroups = null;
        EvaluationContext = null;
        DefaultStyle = null;
        EmphasisStyle = null;
        WarningStyle = null;
      }
    }
  }
}
