using System;
using System.Windows;
using C1.WPF.Document;
using C1.WPF.Document.Serialization;

namespace C1.WPF.FlexReport
{
  /// <summary>
  /// <see cref="Section"/> defines a portion of a <see cref="C1FlexReport"/>.
  /// </summary>
  public class Section : VisualReportObject
  {
    const SectionTypeEnum _defType = SectionTypeEnum.Undefined;
    const ForcePageBreakEnum _defForcePageBreak = ForcePageBreakEnum.None;
    const SplitBehavior _defSplitBehavior = SplitBehavior.KeepTogether;

    // Flags.
    const bool _defVisible = true;
    const bool _defRepeat = false;
    const bool _defPrintAtPageBottom = false;
    const bool _defUseColumnLayout = true;
    /// <summary>
    /// Bits 0 and 3 are Visible and UseColumnLayoutFlag, matching _defVisible and
    /// _defUseColumnLayout being true while Repeat and PrintAtPageBottom default to false.
    /// </summary>
    const int _defFlags = 1 << 0 | 1 << 3; // 1 and 8;
    const AutoSizeBehavior _defAutoHeight = AutoSizeBehavior.CanGrow;

    C1FlexReport _report;
    SubSectionCollection _subSections;
    SectionFieldCollection _fields;

    // Flags.
    ForcePageBreakEnum _forcePageBreak;
    /// <summary>
    /// Bit positions inside _flags; saved files store each one by name, so the bits can move but
    /// each must stay distinct.
    /// </summary>
    const int _visible = 1 << 0, _repeat = 1 << 1, _printAtPageBottom = 1 << 2;
    internal const int UseColumnLayoutFlag = 1 << 3;
    SectionTypeEnum _type = SectionTypeEnum.Undefined;
    int _flags = _defFlags;
    AutoSizeBehavior _autoHeight = _defAutoHeight;
    SplitBehavior _splitBehavior = _defSplitBehavior;
    string _onFormat, _onPrint;
    double? _renderHeight;

    /// <summary>
    /// Private constructor for CreateSame: it makes the collections but adds no subsection and sets
    /// no report, so a copy gets these from AssignFrom or loading.
    /// </summary>
    private Section() : base()
    {
      _subSections = new SubSectionCollection(this);
      _fields = new SectionFieldCollection(this);
    }

    internal Section(C1FlexReport report, SectionTypeEnum type, string name, bool visible) : this()
    {
      _report = report;

      _type = type;

      this.name = name;

      SetFlag(_visible, visible);

      // Each new section starts with one subsection, which Height and LoadLegacy rely on.
      SubSection ss = new SubSection() { ParentSection = this };

      _subSections.Items.Add(ss);
    }

    internal override void LoadLegacy(XmlNodeWrapperBase node)
    {
      this.name = Legacy.Utils.ReadString(node, "Name", null);
      _type = Legacy.Utils.ReadEnum<SectionTypeEnum>(node, "Type", _type);
      // Legacy files hold a single height, split behavior and auto height, so they all go to the
      // first subsection and are mirrored on the section.
      SubSections[0].heightValue = Legacy.Utils.ReadDouble(node, "Height", 0d);
      SubSections[0].Name = _subSections.GetUniqueName();

      // KeepTogether.
      if (Legacy.Utils.ReadBool(node, "KeepTogether", true))
        _splitBehavior = SplitBehavior.KeepTogether;
      else
        _splitBehavior = SplitBehavior.SplitIfNeeded;
      SubSections[0].splitBehaviorValue = _splitBehavior;

      // Flags.
      Legacy.Utils.ReadFlag(ref _flags, _printAtPageBottom, node, "PrintAtPageBottom", _defPrintAtPageBottom);
      Legacy.Utils.ReadFlag(ref _flags, _visible, node, "Visible", _defVisible);
      _forcePageBreak = Legacy.Utils.ReadEnum<ForcePageBreakEnum>(node, "ForcePageBreak", _defForcePageBreak);
      _autoHeight = Legacy.Utils.ReadAutoHeight(node, _defAutoHeight);
      SubSections[0].autoHeightValue = _autoHeight;

      ((C1SolidBrush)Background).SetColor(Legacy.Utils.ReadColor(node, "BackColor", C1Colors.Transparent));
      Legacy.Utils.ReadFlag(ref _flags, _repeat, node, "Repeat", _defRepeat);
      tag = Legacy.Utils.ReadTag(node, "Tag", null);

      // Scripting.
      _onFormat = Legacy.Utils.ReadString(node, "OnFormat", null);
      _onPrint = Legacy.Utils.ReadString(node, "OnPrint", null);
    }

    internal override IC1PropsTable GetPropsTable()
    {
      return _props;
    }


    bool GetFlag(int flag)
    {
      return C1.WPF.Document.Utils.GetFlag(_flags, flag);
    }

    internal void SetFlag(int flag, bool value)
    {
      C1.WPF.Document.Utils.SetFlag(ref _flags, flag, value);
    }

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    protected internal override ReportObject CreateSame()
    {
      return new Section();
    }

    internal override void InitializeChildren()
    {
      base.InitializeChildren();
      foreach (SubSection item in _subSections)
        item.InitializeChildren();
    }

    internal override void Release()
    {
      base.Release();
      foreach (SubSection item in _subSections)
        item.Release();
    }

    internal void ResetFieldLayouts()
    {
      foreach (FieldBase field in ParentReport.UnboundFields)
      {
        if (field.Section == Type)
        {
          field.RefreshValue();
        }
      }
    }

    internal void ClearOutlines()
    {
      OutlineLabel.InvalidateValue();
      Bookmark.InvalidateValue();
      foreach (SubSection ss in _subSections)
        ss.ResetRenderState();
    }

    /// <summary>
    /// Computes field values for this section type and stores the total render height read by
    /// RenderHeight and Calculated.
    /// </summary>
    internal void LayoutSection(bool render, bool raiseEvent = true)
    {
      // Outline, bookmark and subsection render state are cleared first so values from a previous
      // pass are not carried into this one.
      ClearOutlines();

      // Format scripts run before the field values are worked out, so a script can change
      // visibility or content that the height below then reflects.
      if (raiseEvent)
        _report.RunSectionFormatScripts(this);
      foreach (FieldBase field in ParentReport.UnboundFields)
      {
        if (field.Section == Type)
        {
          Field f = field as Field;
          if (f != null)
          {
            f.CalculateValue(render);
          }
        }
      }

      // Calcuate section height.
      _renderHeight = 0;

      // Hidden subsections add nothing to the height and skip grow and shrink.
      foreach (SubSection ss in _subSections)
      {
        if (ss.Visible)
        {
          ss.ApplyGrowShrink();
          _renderHeight = _renderHeight + ss.RenderHeight;
        }
      }

      // Half of each border width is added, so a 2-unit top and a 4-unit bottom border add 1 + 2 =
      // 3 to the sum of visible subsection render heights.
      _renderHeight = _renderHeight + (Border.Top.ActualWidth / 2 + Border.Bottom.ActualWidth / 2);
    }

    internal SectionElement CreateRenderInfo()
    {
      SectionElement rb = new SectionElement(this);
      rb.SectionType = Type;
      rb.SplitBehavior = SplitBehavior;
      // Repeat is written into IsKeepTogether and PrintAtPageBottom into IsPageBreakAfter, so the
      // render block reads these two flags under those names; a change here changes how repeated
      // and bottom-anchored sections are placed.
      rb.IsKeepTogether = Repeat;
      rb.IsPageBreakAfter = PrintAtPageBottom;

      // Page and report header and footer bands never take part in column layout, whatever
      // UseColumnLayout says.
      if (Type == SectionTypeEnum.PageHeader || Type == SectionTypeEnum.PageFooter ||
        Type == SectionTypeEnum.Header || Type == SectionTypeEnum.Footer)
      {
        rb.Footer = ColumnMode.None;
      }
      else
      {
        if (this.UseColumnLayout)
        {
          // Any layout value other than Down is treated as Across.
          rb.Footer = (ParentReport.Layout.ColumnLayout ==
            ColumnLayoutEnum.Down) ? ColumnMode.Down : ColumnMode.Across;
        }
        else
          rb.Footer = ColumnMode.None;
      }

      // Setup RenderArea.
      rb.RenderArea = new RenderArea();
      rb.RenderArea.Tag = (int)Type;
      rb.Fragment2 = new RenderAreaFragment(rb.RenderArea);
      rb.RenderArea.BordersSplitVertMode = BordersSplitVertMode;
      rb.RenderArea.BordersSplitHorzMode = BordersSplitHorzMode;
      rb.SetMarginsFromBorder(Border);

      // A repeated section drops a forced break before it, so a copy printed at the top of each
      // page does not force a page of its own; After and other values pass through unchanged, and
      // a non-repeated section keeps ForcePageBreak as set.
      rb.PageBreak = (Repeat == false) ? ForcePageBreak :
        (ForcePageBreak == ForcePageBreakEnum.Before) ? ForcePageBreakEnum.None : ForcePageBreak;

      double w = 0, h = 0;
      // Visible subsections are stacked top to bottom in collection order; each one's top is the
      // sum of the heights placed before it.
      foreach (SubSection ss in _subSections)
      {
        if (ss.Visible)
        {
          SubSectionFragment rss = ss.CreateRenderSubSection(rb);
          rb.Rows.Add(rss);

          // Start this subsection vertically at the end of previous child subsection.
          var pos = rss.Bounds;
          rss.Bounds = new Rect(0, h, pos.Width, pos.Height);
          h = h + pos.Height;

          // Set width at larger area.
          w = Math.Max(w, pos.Width);
        }
      }

      // Make all subsections as same as wide as the section.
      foreach (SubSectionFragment rss in rb.Rows)
        rss.Width = w;

      // Make section as high as all subsections plus its borders.
      rb.Bounds = new Rect(0, 0, w, h + rb.TopBorderWidth + rb.BottomBorderWidth);

      rb.Context = BookmarkInfo.Create(OutlineLabel, Name, OutlineParent);

      rb.RenderArea.Bookmark = Bookmark.Value;

      return rb;
    }

    internal void ApplyStyle(SectionElement rb)
    {
      // Is there any style object to assign at section area? If not create a new one.
      if (styleCache.CurrentStyle == null)
      {
        // Create.
        BorderBrushStyle style = new BorderBrushStyle();
        style.Border = Border;
        style.Brush = Background;
        styleCache.Resolve(style);
      }

      // Assign section background and border.
      rb.RenderArea.Style.Parents = styleCache.CurrentStyle;

      foreach (SubSectionFragment ss in rb.Rows)
      {
        ss.SubSection.ApplyRenderStyle(ss);
      }

      // The block lets go of its section once styles are applied.
      rb.Section = null;
    }

    /// <summary>
    /// Calculates the <see cref="Section"/> render height.
    /// </summary>
    public void CalculateSize()
    {
      // No render and no format scripts: this only measures the section.
      LayoutSection(false, false);
    }

    /// <summary>
    /// Assigns the specified <see cref="ReportObject"/> to the current <see cref="Section"/>.
    /// </summary>
    /// <param name="source"> The <see cref="ReportObject"/> to copy from. </param>
    /// <param name="assignName"> A value indicating whether to copy object specific properties. </param>
    public override void AssignFrom(ReportObject source, bool assignName)
    {
      base.AssignFrom(source, assignName);

      Section section = source as Section;
      if (section != null)
      {
        // Flags are copied as one value, so Visible, Repeat, PrintAtPageBottom and UseColumnLayout
        // all follow the source together.
        this._forcePageBreak = section._forcePageBreak;
        this._flags = section._flags;
        this._onFormat = section._onFormat;
        this._onPrint = section._onPrint;

        this._splitBehavior = section._splitBehavior;
        this._autoHeight = section._autoHeight;

        this._subSections.CopyItemsFrom(section._subSections);
      }
    }

    /// <summary>
    /// Gets or sets the report that owns this <see cref="Section"/>.
    /// </summary>
    public override C1FlexReport ParentReport
    {
      get { return _report; }
      internal set { _report = value; }
    }

    /// <summary>
    /// Gets or sets the name of this <see cref="Section"/>.
    /// </summary>
    public override string Name
    {
      get { return base.Name; }
      set { base.Name = value; }
    }

    /// <summary>
    /// Gets the type of the section.
    /// </summary>
    /// <value> A value of <see cref="SectionTypeEnum"/> enumeration. </value>
    public SectionTypeEnum Type
    {
      get { return _type; }
      internal set { _type = value; }
    }

    /// <summary>
    /// Gets the collection of fields in this <see cref="Section"/>.
    /// </summary>
    public FieldCollection Fields
    {
      get { return _fields; }
    }

    /// <summary>
    /// Gets the collection of subsections in this <see cref="Section"/>.
    /// </summary>
    public SubSectionCollection SubSections
    {
      get { return _subSections; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the section should be rendered in the report.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defVisible)]
    public bool Visible
    {
      get { return GetFlag(_visible); }
      set
      {
        if (Visible == value) return;
        SetFlag(_visible, value);
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the height of this <see cref="Section"/>, in document units.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    public double Height
    {
      get
      {
        // Assumes at least one subsection, which the public constructor always adds; an empty
        // collection would throw here.
        double height = SubSections[0].Height;
        for (int i = 1; i < _subSections.Count; i++)
        {
          height = height + SubSections[i].Height;
        }
        return height;
      }
      set
      {
        // With several subsections one total height cannot be split among them, so setting it is
        // refused.
        if (SubSections.Count > 1)
          throw new Exception(Strings.SectionHeightCanNotBeSet);

        SubSections[0].Height = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the section can auto-size its height.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defAutoHeight)]
    public AutoSizeBehavior AutoHeight
    {
      get { return _autoHeight; }
      set
      {
        if (_autoHeight == value)
          return;
        _autoHeight = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the section can automatically allow its height to be increased.
    /// </summary>
    [Obsolete("Use AutoHeight instead.")]
    [System.ComponentModel.Browsable(false)]
    public bool CanGrow
    {
      // Tests one bit of the flag enum, so CanGrow and CanShrink can both be true at once.
      get { return (AutoHeight & AutoSizeBehavior.CanGrow) == AutoSizeBehavior.CanGrow; }
      set
      {
        if (value)
          AutoHeight |= AutoSizeBehavior.CanGrow;
        else
          AutoHeight &= ~AutoSizeBehavior.CanGrow;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the section can automatically allow its height to be decreased.
    /// </summary>
    [Obsolete("Use AutoHeight instead.")]
    [System.ComponentModel.Browsable(false)]
    public bool CanShrink
    {
      get { return (AutoHeight & AutoSizeBehavior.CanShrink) == AutoSizeBehavior.CanShrink; }
      set
      {
        if (value)
          AutoHeight |= AutoSizeBehavior.CanShrink;
        else
          AutoHeight &= ~AutoSizeBehavior.CanShrink;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Section"/> can be split between two pages.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [Obsolete("Use SplitBehavior instead.")]
    public bool KeepTogether
    {
      get { return SplitBehavior == SplitBehavior.KeepTogether; }
      set { SplitBehavior = value ? SplitBehavior.KeepTogether : SplitBehavior.SplitIfNeeded; }
    }

    /// <summary>
    /// Gets or sets a value indicating wheter the <see cref="Section"/> can split between two pages.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defSplitBehavior)]
    public SplitBehavior SplitBehavior
    {
      get { return _splitBehavior; }
      set
      {
        if (_splitBehavior == value)
          return;
        _splitBehavior = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether manual page breaks are inserted before or after the
    /// <see cref="Section"/>.
    /// </summary>
    /// <value> One of the <see cref="ForcePageBreakEnum"/> values. The default value is None.</value>
    [System.ComponentModel.DefaultValue(_defForcePageBreak)]
    public ForcePageBreakEnum ForcePageBreak
    {
      get { return _forcePageBreak; }
      set
      {
        if (_forcePageBreak == value)
          return;
        _forcePageBreak = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Section"/> is repeated at the
    /// beginning of every page until the next section of the same type.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defRepeat)]
    public bool Repeat
    {
      get { return GetFlag(_repeat); }
      set
      {
        if (Repeat == value)
          return;
        SetFlag(_repeat, value);
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Section" />
    /// prints at the physical page bottom.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defPrintAtPageBottom)]
    public bool PrintAtPageBottom
    {
      get { return GetFlag(_printAtPageBottom); }
      set
      {
        if (PrintAtPageBottom == value)
          return;
        SetFlag(_printAtPageBottom, value);
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Section" /> is using
    /// a multi-column layout.
    /// </summary>
    [System.ComponentModel.DefaultValue(_defUseColumnLayout)]
    public bool UseColumnLayout
    {
      get { return GetFlag(UseColumnLayoutFlag); }
      set
      {
        if (UseColumnLayout == value)
          return;
        SetFlag(UseColumnLayoutFlag, value);
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the script triggered when this <see cref="Section"/> starts to format.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public string OnFormat
    {
      get { return _onFormat; }
      set
      {
        if (_onFormat == value) return;
        _onFormat = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Gets or sets the script triggered when this <see cref="Section"/> starts to print.
    /// </summary>
    [System.ComponentModel.DefaultValue(null)]
    public string OnPrint
    {
      get { return _onPrint; }
      set
      {
        if (_onPrint == value) return;
        _onPrint = value;
        OnPropertyChanged();
      }
    }

    /// <summary>
    /// Returns true if the section has been already calculated.
    /// </summary>
    public bool Calculated
    {
      get { return _renderHeight.HasValue; }
    }

    /// <summary>
    /// Gets the <see cref="Section"/> render height (sum of all its <see cref="SubSection"/> render heights).
    /// </summary>
    public double RenderHeight
    {
      get
      {
        var report = ParentReport?.RootReport;
        // Gives -1 outside a render or invalidate pass, or before the section has been laid out,
        // so callers should check for -1 rather than treat it as a height.
        if ((report == null) || (report.BusyState != C1DocumentSourceBusyState.Rendering && report.BusyState != C1DocumentSourceBusyState.Invalidating))
        {
          return -1;
        }

        if (_renderHeight.HasValue == false)
        {
          return -1;
        }

        return _renderHeight.Value;
      }
    }

    class SectionPropsTable : VisualReportObjectSerializer<Section>
    {
      const string _subSections = "SubSections";
      const string _type = "Type";
      const string _forcePageBreak = "ForcePageBreak";
      const string _gKeepTogether = "gKeepTogether";
      const string _visible = "Visible";
      const string _repeat = "Repeat";
      const string _printAtPageBottom = "PrintAtPageBottom";
      const string _autoHeight = "AutoHeight";
      const string _onFormat = "OnFormat";
      const string _onPrint = "OnPrint";
      const string _splitBehavior = "SplitBehavior";
      const string _useColumnLayout = "UseColumnLayout";

      public SectionPropsTable()
      {
        // Subsections are written first so they are in place before the scalar settings; the extra
        // flags passed to WriteCollection control how items are written.
        RegisterProp(_subSections,
          (writer, obj) => writer.WriteCollection(_subSections, obj._subSections, false, false, false, true),
          (reader, obj) => reader.ReadCollection(obj._subSections, null));

        RegisterProp(_type,
          (writer, obj) => writer.WriteEnum(_type, obj._type, _defType),
          (reader, obj) => obj._type = reader.ReadEnum<SectionTypeEnum>());

        RegisterProp(_forcePageBreak,
          (writer, obj) => writer.WriteEnum(_forcePageBreak, obj._forcePageBreak, _defForcePageBreak),
          (reader, obj) => obj._forcePageBreak = reader.ReadEnum<ForcePageBreakEnum>());

        RegisterProp(_splitBehavior,
          (writer, obj) => writer.WriteEnum(_splitBehavior, obj._splitBehavior, _defSplitBehavior),
          (reader, obj) => obj._splitBehavior = reader.ReadEnum<SplitBehavior>());

        // Flag readers set or clear one bit in _flags, so a value missing from the file keeps the
        // default bit set by the field initializer.
        RegisterProp(_visible,
          (writer, obj) => writer.WriteBool(_visible, obj.Visible, _defVisible),
          (reader, obj) => reader.ReadFlag(ref obj._flags, Section._visible));

        RegisterProp(_repeat,
          (writer, obj) => writer.WriteBool(_repeat, obj.Repeat, _defRepeat),
          (reader, obj) => reader.ReadFlag(ref obj._flags, Section._repeat));

        RegisterProp(_printAtPageBottom,
          (writer, obj) => writer.WriteBool(_printAtPageBottom, obj.PrintAtPageBottom, _defPrintAtPageBottom),
          (reader, obj) => reader.ReadFlag(ref obj._flags, Section._printAtPageBottom));

        RegisterProp(_useColumnLayout,
          (writer, obj) => writer.WriteBool(_useColumnLayout, obj.UseColumnLayout, _defUseColumnLayout),
          (reader, obj) => reader.ReadFlag(ref obj._flags, UseColumnLayoutFlag));

        RegisterProp(_autoHeight,
          (writer, obj) => writer.WriteEnum(_autoHeight, obj._autoHeight, _defAutoHeight),
          (reader, obj) => obj._autoHeight = reader.ReadEnum<AutoSizeBehavior>());

        // Null and empty scripts are not written, so both load back as null.
        RegisterProp(_onFormat,
          (writer, obj) => writer.WriteIfNotNullOrEmpty(_onFormat, obj._onFormat),
          (reader, obj) => obj._onFormat = reader.ReadString());

        RegisterProp(_onPrint,
          (writer, obj) => writer.WriteIfNotNullOrEmpty(_onPrint, obj._onPrint),
          (reader, obj) => obj._onPrint = reader.ReadString());
      }
    }

    static readonly SectionPropsTable _props = new SectionPropsTable();
  }
}
