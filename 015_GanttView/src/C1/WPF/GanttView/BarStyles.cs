using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The kinds of bars a task can draw.
    /// </summary>
    public enum BarType
    {
        Undefined, None, AutoTask, ManualTask, Progress, SummaryProgress, GroupTask, SummaryTask, Summary, ProjectSummary,
        Milestone, NormalMilestone, Deadline, DurationOnly, DurationOnlyMilestone, StartOnly, FinishOnly, Normal,
        InactiveTask, InactiveMilestone, InactiveSummary, InactiveDurationOnly, OnlyThisTask, OnlyThisTaskMilestone
    }

    /// <summary>
    /// The shape of a bar within its row.
    /// </summary>
    public enum BarShape
    {
        ThickBar,
        MiddleBar,
        TopBar,
        Frame,
        HalfFrame
    }

    /// <summary>
    /// The fill patterns of bars and end shapes.
    /// </summary>
    public enum HatchPattern
    {
        Solid,
        Horizontal,
        Vertical,
        ForwardDiagonal,
        BackwardDiagonal,
        Cross,
        DiagonalCross,
        None
    }

    /// <summary>
    /// How one kind of bar is drawn: shape, colours, end shapes, height and texts around it.
    /// </summary>
    public class BarStyle : IDisposable
    {
        public BarType BarType { get; set; }
        public BarShape BarShape { get; set; }
        public Color BarColor { get; set; } = Color.FromRgb(64, 135, 220);
        public HatchPattern BarPattern { get; set; }
        public int StartShape { get; set; }
        public Color StartColor { get; set; } = Colors.Black;
        public HatchPattern StartPattern { get; set; }
        public int EndShape { get; set; }
        public Color EndColor { get; set; } = Colors.Black;
        public HatchPattern EndPattern { get; set; }
        public double BarHeight { get; set; } = 11.0;
        public bool AdaptiveBarHeight { get; set; }
        public bool UseCommonBarHeightSettings { get; set; } = true;

        /// <summary>Ids of the task columns shown around the bar (0 for none).</summary>
        public int LeftText1_ID { get; set; }
        public int LeftText2_ID { get; set; }
        public int RightText1_ID { get; set; }
        public int RightText2_ID { get; set; }
        public int TopText1_ID { get; set; }
        public int TopText2_ID { get; set; }
        public int BottomText1_ID { get; set; }
        public int BottomText2_ID { get; set; }

        public C1.GanttView.BaseColumn LeftText1 { get { return Column(LeftText1_ID); } set { LeftText1_ID = Id(value); } }
        public C1.GanttView.BaseColumn LeftText2 { get { return Column(LeftText2_ID); } set { LeftText2_ID = Id(value); } }
        public C1.GanttView.BaseColumn RightText1 { get { return Column(RightText1_ID); } set { RightText1_ID = Id(value); } }
        public C1.GanttView.BaseColumn RightText2 { get { return Column(RightText2_ID); } set { RightText2_ID = Id(value); } }
        public C1.GanttView.BaseColumn TopText1 { get { return Column(TopText1_ID); } set { TopText1_ID = Id(value); } }
        public C1.GanttView.BaseColumn TopText2 { get { return Column(TopText2_ID); } set { TopText2_ID = Id(value); } }
        public C1.GanttView.BaseColumn BottomText1 { get { return Column(BottomText1_ID); } set { BottomText1_ID = Id(value); } }
        public C1.GanttView.BaseColumn BottomText2 { get { return Column(BottomText2_ID); } set { BottomText2_ID = Id(value); } }

        /// <summary>Gets the view whose columns the text ids name.</summary>
        public C1GanttView View { get; private set; }

        public void SetView(C1GanttView view)
        {
            View = view;
        }

        private C1.GanttView.BaseColumn Column(int id)
        {
            return id == 0 || View == null ? null : TimescaleHelper.GetColumn(id, View);
        }

        private static int Id(C1.GanttView.BaseColumn column)
        {
            return column == null ? 0 : column.ColumnId;
        }

        /// <summary>
        /// Sets the bar's height and vertical place in its row from the bar shape.
        /// </summary>
        public void AdjustBounds(ref Rectangle rect)
        {
            switch (BarShape)
            {
                case BarShape.MiddleBar:
                    rect.Height = BarHeight / 2;
                    rect.VerticalAlignment = VerticalAlignment.Center;
                    break;
                case BarShape.TopBar:
                    rect.Height = BarHeight / 2;
                    rect.VerticalAlignment = VerticalAlignment.Top;
                    break;
                default:
                    rect.Height = BarHeight;
                    rect.VerticalAlignment = VerticalAlignment.Center;
                    break;
            }
        }

        /// <summary>
        /// Scales an end-shape width to the bar height (shape bitmaps are 11 pixels high).
        /// </summary>
        public int AdjustWidth(double width)
        {
            return (int)Math.Round(width * BarHeight / 11.0);
        }

        /// <summary>
        /// Fills a bar rectangle with the style's colour, pattern and shape.
        /// </summary>
        public void DrawBar(ref Rectangle rect)
        {
            AdjustBounds(ref rect);
            rect.Fill = BarPattern == HatchPattern.None ? Brushes.Transparent : (Brush)new SolidColorBrush(BarColor);
            rect.Stroke = BarShape == BarShape.Frame || BarShape == BarShape.HalfFrame ? new SolidColorBrush(BarColor) : null;
        }

        /// <summary>
        /// Applies the style to the rectangle of one part of a split task.
        /// </summary>
        public void UpdatePartBarParameters(ref Rectangle bar)
        {
            DrawBar(ref bar);
        }

        /// <summary>
        /// Draws the bar into a bitmap of the given size.
        /// </summary>
        public System.Drawing.Bitmap GetBarBitmap(int width, int height)
        {
            var bmp = new System.Drawing.Bitmap(Math.Max(1, width), Math.Max(1, height));
            using (var g = System.Drawing.Graphics.FromImage(bmp))
            using (var brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(BarColor.A, BarColor.R, BarColor.G, BarColor.B)))
            {
                int h = BarShape == BarShape.ThickBar ? height : height / 2;
                int top = BarShape == BarShape.TopBar ? 0 : (height - h) / 2;
                if (BarPattern != HatchPattern.None)
                    g.FillRectangle(brush, 0, top, width, h);
            }
            return bmp;
        }

        /// <summary>
        /// Draws a sample bar of the given size.
        /// </summary>
        public System.Drawing.Bitmap DrawBar(int width, int height)
        {
            return GetBarBitmap(width, height);
        }

        public BarStyle Clone()
        {
            return (BarStyle)MemberwiseClone();
        }

        public void Dispose()
        {
            View = null;
        }
    }

    /// <summary>
    /// A list of bar styles (the view's, or a task's own).
    /// </summary>
    public class BarStyleCollection : Collection<BarStyle>
    {
        private C1GanttView _view;

        /// <summary>
        /// Gets or sets the view whose columns the styles' texts name; set on every style.
        /// </summary>
        public C1GanttView View
        {
            get { return _view; }
            set
            {
                _view = value;
                foreach (var s in this)
                    s.SetView(value);
            }
        }

        protected override void InsertItem(int index, BarStyle item)
        {
            if (_view != null)
                item.SetView(_view);
            base.InsertItem(index, item);
        }

        /// <summary>Gets the style of a bar type, or null.</summary>
        public BarStyle Search(BarType barType)
        {
            int i = IndexOf(barType);
            return i < 0 ? null : this[i];
        }

        public int IndexOf(BarType barType)
        {
            for (int i = 0; i < Count; i++)
                if (this[i].BarType == barType)
                    return i;
            return -1;
        }
    }
}

namespace C1.GanttView
{
    /// <summary>
    /// A column of the task grid: a task property or a custom field.
    /// </summary>
    public class BaseColumn
    {
        public int ColumnId { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public bool Visible { get; set; } = true;
        public double Width { get; set; } = 80;

        /// <summary>
        /// Copies this column's settings into <paramref name="target"/>.
        /// </summary>
        public void CopyTo(BaseColumn target)
        {
            target.ColumnId = ColumnId;
            target.Name = Name;
            target.Caption = Caption;
            target.Visible = Visible;
            target.Width = Width;
            var property = this as C1.WPF.GanttView.TaskPropertyColumn;
            if (property != null && target is C1.WPF.GanttView.TaskPropertyColumn)
                ((C1.WPF.GanttView.TaskPropertyColumn)target).Property = property.Property;
            var field = this as C1.WPF.GanttView.CustomFieldColumn;
            if (field != null && target is C1.WPF.GanttView.CustomFieldColumn)
                ((C1.WPF.GanttView.CustomFieldColumn)target).Format = field.Format;
        }

        public override string ToString()
        {
            return Caption ?? Name;
        }
    }
}
