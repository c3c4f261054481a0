namespace C1.WPF.FlexReport
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using C1.WPF.Document.Serialization;
    using C1.WPF.Document;

    /// <summary>
    /// Describes a subsection of report.
    /// <para>A subsection is a horizontal range of a report section (PageHeader, Detail and PageFooter).</para>
    /// <para>Please see the <see cref="C1FlexReport"/> for more information about report structure.</para>
    /// </summary>
    public class SubSection : VisualReportObject
    {
        /// <summary>
        /// A subsection can grow by default but never shrinks below its designed height unless this
        /// is changed.
        /// </summary>
        private const AutoSizeBehavior DefaultAutoHeight = AutoSizeBehavior.CanGrow;
        private const SplitBehavior DefaultSplitBehavior = SplitBehavior.KeepTogether;
        private const double DefaultHeight = 0d;
        private const bool DefaultVisible = true;
        private const bool DefaultPrintAtPageBottom = false;
        /// <summary>
        /// Bit masks into flags; DefaultFlags of 1 means Visible starts set and PrintAtPageBottom
        /// starts clear.
        /// </summary>
        private const int VisibleFlag = 1;
        private const ForcePageBreakEnum DefaultForcePageBreak = ForcePageBreakEnum.None;
        private const int DefaultFlags = 1;
        private const int PrintAtPageBottomFlag = 2;

        /// <summary>
        /// One shared table serves every instance, so it must hold no per-object state.
        /// </summary>
        private static readonly SubSectionPropsTable TableInstance = new SubSectionPropsTable();

        private Section parent;
        private SubSectionFieldCollection fields;
        internal double heightValue;
        private ForcePageBreakEnum forcePageBreak;
        /// <summary>
        /// Built in InitializeChildren and dropped in Release, so it is null outside a render pass
        /// and the render methods below must only run between those two calls.
        /// </summary>
        private List<FieldBase> fieldsAutoSize;
        /// <summary>
        /// Null until ApplyGrowShrink has run; RenderHeight throws while it is null.
        /// </summary>
        private double? calculatedHeight;
        private int flags = DefaultFlags;
        internal AutoSizeBehavior autoHeightValue = DefaultAutoHeight;
        internal SplitBehavior splitBehaviorValue = DefaultSplitBehavior;

        /// <summary>
        /// Initializes a new instance of the <see cref="SubSection" /> class.
        /// </summary>
        internal SubSection()
        {
            this.fields = new SubSectionFieldCollection(this);
        }

        /// <summary>
        /// Gets default property values container.
        /// </summary>
        /// <returns>Returns default property values container.</returns>
        internal override IC1PropsTable GetPropsTable()
        {
            return TableInstance;
        }

        /// <summary>
        /// Gets bit flag value.
        /// </summary>
        /// <param name="bitPos">bit flag position.</param>
        /// <returns>Returns bit flag value.</returns>
        private bool GetFlag(int bitPos)
        {
            return Utils.GetFlag(this.flags, bitPos);
        }

        /// <summary>
        /// Sets bit flag at specified position.
        /// </summary>
        /// <param name="bitPos">bit flag position.</param>
        /// <param name="value">bit flag value.</param>
        private void SetFlag(int bitPos, bool value)
        {
            Utils.SetFlag(ref this.flags, bitPos, value);
        }

        /// <summary>
        /// Creates a new <see cref="ReportObject"/> instance with the same property values.
        /// </summary>
        /// <returns>Returns a new <see cref="ReportObject"/> instance.</returns>
        protected internal override ReportObject CreateSame()
        {
            return new SubSection();
        }

        /// <summary>
        /// Initializes a <see cref="SubSection" />. Called before render process starts.
        /// </summary>
        internal override void InitializeChildren()
        {
            base.InitializeChildren();

            // A fresh list each pass, so fields added or moved since the last render are picked
            // up.
            this.fieldsAutoSize = new List<FieldBase>();

            // Index is a linear search of the parent's list, so it is read once here rather than
            // per field.
            int index = this.Index;

            // calculate grow shrink fields for each subsection
            foreach (FieldBase field in this.ParentReport.UnboundFields)
            {
                if (field.Section == this.parent.Type &&
                    field.SubSectionIndex == index)
                {
                    this.fieldsAutoSize.Add(field);
                    field.InitializeChildren();
                }
            }
        }

        /// <summary>
        /// Finalizes a <see cref="SubSection" />. Called after render process finished.
        /// </summary>
        internal override void Release()
        {
            base.Release();

            // Must stay in step with InitializeChildren: the same section and index test picks the
            // fields to release.
            this.fieldsAutoSize = null;

            int index = this.Index;

            foreach (FieldBase field in this.ParentReport.UnboundFields)
            {
                if (field.Section == this.parent.Type &&
                    field.SubSectionIndex == index)
                {
                    field.Release();
                }
            }
        }

        internal void ResetRenderState()
        {
            this.OutlineLabel.InvalidateValue();
            this.Bookmark.InvalidateValue();
            // Needs fieldsAutoSize, so this throws if called before InitializeChildren or after
            // Release.
            foreach (FieldBase field in this.fieldsAutoSize)
            {
                field.ResetPageInfo();
            }
        }

        /// <summary>
        /// Computes calculatedBounds for each field and the final calculatedHeight, working in
        /// designed coordinates (Left, Top, Height) and writing only the calculated values.
        /// </summary>
        internal void ApplyGrowShrink()
        {
            C1FlexReport report = this.ParentReport;

            bool growShrinkHeight = false;
            bool growShrinkWidth = false;

            foreach (FieldBase field in this.fieldsAutoSize)
            {
                // With this option, hidden fields take no part in layout and keep their old
                // calculated bounds; without it they are laid out as zero-size boxes.
                if (report.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !field.Visible)
                    continue;

                // Starts from the designed position; the passes below may move it.
                field.calculatedBounds.X = field.Left;
                field.calculatedBounds.Y = field.Top;

                if (field.Visible)
                {
                    field.PrepareGrowShrink();
                }
                else
                {
                    // visibly false field has no size
                    field.calculatedBounds.Width = 0;
                    field.calculatedBounds.Height = 0;
                }

                // Any one field with a grow or shrink flag is enough to run the matching reflow
                // pass.
                if ((field.AutoHeight & AutoSizeBehavior.GrowAndShrink) != 0)
                    growShrinkHeight = true;

                if ((field.AutoWidth & AutoSizeBehavior.GrowAndShrink) != 0)
                    growShrinkWidth = true;
            }

            // calculate the correct position of each fields
            if (growShrinkWidth)
            {
                // Sorting by Left lets each field look only at fields before it in the list; equal
                // positions fall back to orderIndex so the order is stable.
                this.fieldsAutoSize.Sort(LeftComparer.Default);

                for (int i = 0; i < this.fieldsAutoSize.Count; ++i)
                {
                    var field = this.fieldsAutoSize[i];

                    if (report.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !field.Visible)
                        continue;

                    // trivial grow/shrink
                    double leftOfs = 0;
                    // Each field is placed after the right edge of the nearest earlier field that
                    // ends at or before its designed Left, keeping the original gap. For example,
                    // a field designed from 0 to 100 that grew to 150, and a field designed at
                    // Left 110, moves to 150 + 110 - 100 = 160.
                    for (int j = 0; j < i; ++j)
                    {
                        var prevField = this.fieldsAutoSize[j];
                        if (report.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !prevField.Visible)
                            continue;

                        if (!DoubleExtensions.IsGreaterThan(prevField.Right, field.Left))
                        {
                            // In BestFit mode every earlier field counts; otherwise only fields
                            // whose vertical ranges overlap can push this one sideways.
                            if (this.ParentReport.GrowShrinkMode == GrowShrinkModeEnum.BestFit || 
                                (!DoubleExtensions.IsLessOrEqual(prevField.Bottom, field.Top) && !DoubleExtensions.IsGreaterOrEqual(prevField.Top, field.Bottom)))
                            {
                                // if block/inline layout check the overlapping
                                // if the fields are not overlapped, push left as much as possible 
                                if (DoubleExtensions.IsGreaterOrEqual(prevField.calculatedBounds.Right, leftOfs))
                                {
                                    field.calculatedBounds.X = prevField.calculatedBounds.Right + field.Left - prevField.Right;
                                    leftOfs = prevField.calculatedBounds.Right;
                                }
                            }
                        }
                    }
                } // for
            }

            // grow shrink is simple
            // field will not be overlapped after grow/shrink
            double shrinkHeight = this.Height;

            if (growShrinkHeight)
            {
                // Same reflow as the width pass, but down the page using Top and Bottom.
                this.fieldsAutoSize.Sort(TopComparer.Default);

                double topOfs = 0;

                for (int i = 0; i < this.fieldsAutoSize.Count; ++i)
                {
                    var field = this.fieldsAutoSize[i];
                    if (report.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !field.Visible)
                        continue;

                    // trivial grow/shrink
                    double upOfs = 0;
                    for (int j = 0; j < i; ++j)
                    {
                        var prevField = this.fieldsAutoSize[j];
                        if (report.BehaviorOptions.IgnoreInvisibleFieldsInGrowShrinkSections && !prevField.Visible)
                            continue;

                        if (!DoubleExtensions.IsGreaterThan(prevField.Bottom, field.Top))
                        {
                            // In BestFit mode every field above counts; otherwise only fields
                            // sharing some horizontal range can push this one down.
                            if (this.ParentReport.GrowShrinkMode == GrowShrinkModeEnum.BestFit ||
                                (!DoubleExtensions.IsLessOrEqual(prevField.Right, field.Left) && !DoubleExtensions.IsGreaterOrEqual(prevField.Left, field.Right)))
                            {
                                // if block/inline layout check the overlapping
                                // if the fields are not overlapped, push up as much as possible 
                                if (DoubleExtensions.IsGreaterOrEqual(prevField.calculatedBounds.Bottom, upOfs))
                                {
                                    field.calculatedBounds.Y = prevField.calculatedBounds.Bottom + field.Top - prevField.Bottom;
                                    upOfs = prevField.calculatedBounds.Bottom;
                                }
                            }
                        }
                    }

                    // The lowest calculated bottom decides the height, keeping the designed space
                    // below that field. For example, Height 200 and a field designed to end at 180
                    // that now ends at 230 give 230 + (200 - 180) = 250.
                    if (DoubleExtensions.IsGreaterOrEqual(field.calculatedBounds.Bottom, topOfs))
                    {
                        shrinkHeight = field.calculatedBounds.Bottom + (this.Height - field.Bottom);
                        topOfs = field.calculatedBounds.Bottom;
                    }
                } // for
            }
            else if (this.fieldsAutoSize.Count <= 0)
            {
                // set the height if fields don't exist and
                // height is set to auto
                // if subsection has fields, use the calculate value
                shrinkHeight = 0;
            }

            // Half of each horizontal border is added, since the border stroke straddles the edge.
            shrinkHeight += this.Border.Top.ActualWidth / 2 +
                            this.Border.Bottom.ActualWidth / 2;

            // The subsection and its section flags are combined with AND, so a behavior applies
            // only when both allow it; a value outside the four cases leaves calculatedHeight
            // unset and RenderHeight will throw.
            switch (this.AutoHeight & this.parent.AutoHeight) // subsection.dwAutoSize and section.dwAutoSize
            {
                case AutoSizeBehavior.CanGrow:
                    this.calculatedHeight = Math.Max(this.Height, shrinkHeight);
                    break;
                case AutoSizeBehavior.GrowAndShrink:
                    this.calculatedHeight = shrinkHeight;
                    break;
                case AutoSizeBehavior.CanShrink:
                    this.calculatedHeight = Math.Min(this.Height, shrinkHeight);
                    break;
                case AutoSizeBehavior.None:
                    this.calculatedHeight = this.Height;
                    break;
            }

            // Applied after the AutoHeight rule, so it can make even a fixed-height subsection
            // taller to show every visible field.
            if (this.ParentReport.BehaviorOptions.IncreaseSubSectionHeightToFitFields)
            {
                double maxBottom = 0;
                for (int i = 0; i < this.fieldsAutoSize.Count; ++i)
                {
                    var field = this.fieldsAutoSize[i];
                    if (!field.Visible)
                        continue;

                    maxBottom = Math.Max(maxBottom, field.calculatedBounds.Bottom);
                }
                this.calculatedHeight = Math.Max(this.calculatedHeight.Value, maxBottom);
            }

            // finalize grow/shrink
            // move the bottom anchored fields to new positions
            foreach (FieldBase field in this.fieldsAutoSize)
            {
                switch (field.Anchor)
                {
                    case AnchorEnum.Bottom:
                        // Keeps the designed gap to the bottom edge. For example, Height 100,
                        // field Bottom 90, calculatedHeight 140 and field height 20 give Y = 140 -
                        // 20 - 10 = 110.
                        field.calculatedBounds.Y = this.calculatedHeight.Value - field.calculatedBounds.Height - (this.Height - field.Bottom);
                        break;
                    case AnchorEnum.TopAndBottom:
                        field.calculatedBounds.Y = field.Top;
                        // Stretches the field so both designed margins, top and bottom, are kept.
                        field.calculatedBounds.Height = this.calculatedHeight.Value - field.Top - (this.Height - field.Bottom);
                        break;
                }
            }
        }

        /// <summary>
        /// Creates the render fragment of the <see cref="SubSection"/> inside the specified section element.
        /// </summary>
        /// <param name="sectionElement">Section element.</param>
        /// <returns>Returns the created subsection render fragment.</returns>
        internal SubSectionFragment CreateRenderSubSection(SectionElement sectionElement)
        {
            SubSectionFragment layout = new SubSectionFragment(this);

            layout.growShrinkMode = this.ParentReport.GrowShrinkMode;
            layout.splitBehavior = this.SplitBehavior;
            // A subsection printed at the page bottom must not be split across pages.
            layout.IsUnsplittable = this.PrintAtPageBottom;

            layout.Parent = sectionElement;
            layout.Render = new RenderArea();
            layout.Fragment = new RenderAreaFragment(layout.Render);

            // The render object and its fragment are added in parallel so the two trees stay
            // matched.
            sectionElement.Render.ChildObjects.Add(layout.Render);
            sectionElement.Fragment.ChildFragments.Add(layout.Fragment);

            layout.Render.BordersSplitHorzMode = BordersSplitHorzMode;
            layout.Render.BordersSplitVertMode = BordersSplitVertMode;

            layout.SetMarginsFromBorder(this.Border);

            layout.PageBreak = ForcePageBreak;

            // Changes the order of fieldsAutoSize, so any code after this that relies on Top or
            // Left order must sort again.
            fieldsAutoSize.Sort(ZOrderTopComparer.Default);

            var renderWidth = 0d;
            foreach (var field in this.fieldsAutoSize)
            {
                if (!field.Visible)
                    continue;

                var item = field.RenderCompleteLayout(layout);
                item.Parent = layout;
                layout.Children.Add(item);

                // The fragment is as wide as the rightmost field; its height comes from
                // RenderHeight, which throws unless ApplyGrowShrink ran first.
                renderWidth = Math.Max(renderWidth, item.Right);
            }
            layout.Bounds = new System.Windows.Rect(0d, 0d, renderWidth, this.RenderHeight);

            layout.Context = BookmarkInfo.Create(this.OutlineLabel, this.Name, this.OutlineParent);

            layout.Render.Bookmark = this.Bookmark.Value;

            return layout;
        }

        internal void ApplyRenderStyle(SubSectionFragment layout)
        {
            // Each subsection has its own StyleSheets, so the style is built once from this
            // subsection's Border and Background and shared by its fragments until it is reset.
            if (StyleSheets.SubSectionStyle == null)
            {
                BorderBrushStyle c = new BorderBrushStyle();
                c.Border = this.Border;
                c.Brush = this.Background;
                StyleSheets.SetSubSectionStyle(c);
            }

            layout.Render.Style.Parents = StyleSheets.SubSectionStyle;

            foreach (FieldElement field in layout.Fields)
            {
                field.Field.ClearLayoutCache(field);
            }

            // Unlinks the fragment from this subsection once styling is done.
            layout.SubSection = null;
        }

        /// <summary>
        /// Assigns property values from the specified source.
        /// </summary>
        /// <param name="source">The source object to assign from.</param>
        /// <param name="assignName">Indicates whether the name should be assigned.</param>
        public override void AssignFrom(ReportObject source, bool assignName)
        {
            base.AssignFrom(source, assignName);

            SubSection t = source as SubSection;
            if (t != null)
            {
                // Flags are copied as a whole, carrying Visible and PrintAtPageBottom together;
                // fields and parent are not copied.
                this.flags = t.flags;
                this.splitBehaviorValue = t.splitBehaviorValue;
                this.heightValue = t.heightValue;
                this.autoHeightValue = t.autoHeightValue;
                this.forcePageBreak = t.forcePageBreak;
            }
        }

        /// <summary>
        /// Gets/sets the <see cref="SubSection"/>'s split behavior.
        /// </summary>
        [DefaultValue(SplitBehavior.KeepTogether)]
        public SplitBehavior SplitBehavior
        {
            get
            {
                return this.splitBehaviorValue;
            }
            set
            {
                if (this.splitBehaviorValue == value)
                {
                    return;
                }
                this.splitBehaviorValue = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets the <see cref="SubSection"/>'s force page break.
        /// </summary>
        [DefaultValue(ForcePageBreakEnum.None)]
        public ForcePageBreakEnum ForcePageBreak
        {
            get
            {
                return this.forcePageBreak;
            }
            set
            {
                if (this.forcePageBreak == value)
                {
                    return;
                }
                this.forcePageBreak = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// A <see cref="FieldCollection"/> that contains all fields in this subsection.
        /// </summary>
        [Browsable(false)]
        public FieldCollection Fields
        {
            get
            {
                return fields;
            }
        }

        /// <summary>
        /// Gets the index of the <see cref="SubSection"/> in the parent <see cref="ParentSection"/>.
        /// </summary>
        [Browsable(false)]
        public int Index
        {
            get
            {
                if (this.parent != null)
                {
                    // -1 when detached; a field index compared against it then matches no field.
                    return this.parent.SubSections.IndexOf(this);
                }
                return -1;
            }
        }

        /// <summary>
        /// Gets the host <see cref="ParentSection"/> that the <see cref="SubSection"/> belongs to.
        /// </summary>
        [Browsable(false)]
        public Section ParentSection
        {
            get
            {
                return this.parent;
            }
            internal set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Gets the host <see cref="C1FlexReport"/> that <see cref="SubSection"/> belongs to.
        /// </summary>
        /// <exception cref="NotSupportedException">Thrown when attempting to set ParentReport.</exception>
        public override C1FlexReport ParentReport
        {
            get
            {
                if (this.parent != null)
                {
                    return this.parent.ParentReport;
                }
                return null;
            }
            internal set
            {
                // The report always comes from the parent section and cannot be set directly.
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Gets/sets the nominal <see cref="SubSection"/>'s height.
        /// The nominal height is designed by user in designer.
        /// </summary>
        [DefaultValue(0d)]
        public double Height
        {
            get
            {
                return this.heightValue;
            }
            set
            {
                if (this.heightValue == value)
                {
                    return;
                }
                this.heightValue = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets whether the <see cref="SubSection"/> is visible.
        /// </summary>
        [DefaultValue(true)]
        public bool Visible
        {
            get
            {
                // Bit 1 is VisibleFlag, the same mask the serializer reads into.
                return this.GetFlag(VisibleFlag);
            }
            set
            {
                if (this.Visible == value)
                {
                    return;
                }
                this.SetFlag(VisibleFlag, value);
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets the <see cref="SubSection"/>'s auto height generation behavior. See <see cref="AutoSizeBehavior"/>.
        /// </summary>
        [DefaultValue(AutoSizeBehavior.CanGrow)]
        public AutoSizeBehavior AutoHeight
        {
            get
            {
                return this.autoHeightValue;
            }
            set
            {
                if (this.autoHeightValue == value)
                {
                    return;
                }
                this.autoHeightValue = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets/sets whether the subsection is printed at the bottom of page.
        /// </summary>
        [DefaultValue(false)]
        public bool PrintAtPageBottom
        {
            get
            {
                // Bit 2 is PrintAtPageBottomFlag.
                return this.GetFlag(PrintAtPageBottomFlag);
            }
            set
            {
                if (this.PrintAtPageBottom == value)
                {
                    return;
                }
                this.SetFlag(PrintAtPageBottomFlag, value);
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Gets whether the <see cref="SubSection"/> already calculated the grow-shrink.
        /// </summary>
        [Browsable(false)]
        public bool Calculated
        {
            get
            {
                return this.calculatedHeight.HasValue;
            }
        }

        /// <summary>
        /// Gets the <see cref="SubSection"/>'s final height.
        /// The render height is calculated through some factors such as auto resize option, grow-shrink result,
        /// nominal height.
        /// </summary>
        [Browsable(false)]
        public double RenderHeight
        {
            get
            {
                if (!this.calculatedHeight.HasValue)
                {
                    // Thrown when read before ApplyGrowShrink or when the combined AutoHeight
                    // matched no case.
                    throw new Exception(string.Format(Strings.SubSectionRenderHeightNotCalculated, this.Name));
                }
                return this.calculatedHeight.Value;
            }
        }

        /// <summary>
        /// Serialization table of the <see cref="SubSection"/> properties.
        /// </summary>
        private class SubSectionPropsTable : VisualReportObject.VisualReportObjectSerializer<SubSection>
        {
            private const string SplitBehaviorProp = "SplitBehavior";
            private const string VisibleProp = "Visible";
            private const string PrintAtPageBottomProp = "PrintAtPageBottom";
            private const string HeightProp = "Height";
            private const string AutoHeightProp = "AutoHeight";
            private const string ForcePageBreakProp = "ForcePageBreak";

            public SubSectionPropsTable()
            {
                // Readers write the backing fields straight in, so loading raises no property
                // change notification.
                this.RegisterProp(SplitBehaviorProp,
                    (writer, obj) => writer.WriteEnum<SplitBehavior>(SplitBehaviorProp, obj.SplitBehavior, DefaultSplitBehavior),
                    (reader, obj) => obj.splitBehaviorValue = reader.ReadEnum<SplitBehavior>());
                this.RegisterProp(VisibleProp,
                    (writer, obj) => writer.WriteBool(VisibleProp, obj.Visible, DefaultVisible),
                    (reader, obj) => reader.ReadFlag(ref obj.flags, VisibleFlag));
                this.RegisterProp(PrintAtPageBottomProp,
                    (writer, obj) => writer.WriteBool(PrintAtPageBottomProp, obj.PrintAtPageBottom, DefaultPrintAtPageBottom),
                    (reader, obj) => reader.ReadFlag(ref obj.flags, PrintAtPageBottomFlag));
                this.RegisterProp(HeightProp,
                    (writer, obj) => writer.WriteDouble(HeightProp, obj.heightValue, DefaultHeight),
                    (reader, obj) => obj.heightValue = reader.ReadDouble());
                this.RegisterProp(AutoHeightProp,
                    (writer, obj) => writer.WriteEnum<AutoSizeBehavior>(AutoHeightProp, obj.autoHeightValue, DefaultAutoHeight),
                    (reader, obj) => obj.autoHeightValue = reader.ReadEnum<AutoSizeBehavior>());
                this.RegisterProp(ForcePageBreakProp,
                    (writer, obj) => writer.WriteEnum<ForcePageBreakEnum>(ForcePageBreakProp, obj.forcePageBreak, DefaultForcePageBreak),
                    (reader, obj) => obj.forcePageBreak = reader.ReadEnum<ForcePageBreakEnum>());
            }
        }

        /// <summary>
        /// Orders fields by z-order, then by top position.
        /// </summary>
        private class ZOrderTopComparer : IComparer<FieldBase>
        {
            public static readonly ZOrderTopComparer Default = new ZOrderTopComparer();

            int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y)
            {
                // Plain int subtraction; very large ZOrder values of opposite sign could overflow
                // and reverse the order.
                int result = x.ZOrder - y.ZOrder;
                if (result != 0)
                {
                    return result;
                }
                if (DoubleExtensions.AlmostEquals(x.Top, y.Top))
                {
                    // orderIndex breaks ties so fields at nearly the same position keep a fixed
                    // order.
                    return x.orderIndex - y.orderIndex;
                }
                return Math.Sign(x.Top - y.Top);
            }
        }

        /// <summary>
        /// Orders fields by top position.
        /// </summary>
        private class TopComparer : IComparer<FieldBase>
        {
            public static readonly TopComparer Default = new TopComparer();

            int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y)
            {
                if (DoubleExtensions.AlmostEquals(x.Top, y.Top))
                {
                    return x.orderIndex - y.orderIndex;
                }
                return Math.Sign(x.Top - y.Top);
            }
        }

        /// <summary>
        /// Orders fields by left position.
        /// </summary>
        private class LeftComparer : IComparer<FieldBase>
        {
            public static readonly LeftComparer Default = new LeftComparer();

            int IComparer<FieldBase>.Compare(FieldBase x, FieldBase y)
            {
                if (DoubleExtensions.AlmostEquals(x.Left, y.Left))
                {
                    return x.orderIndex - y.orderIndex;
                }
                return Math.Sign(x.Left - y.Left);
            }
        }
    }
}
