using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using C1.GanttView;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// How the cells of one field (or of all fields) of a task look.
    /// </summary>
    public class FieldStyle
    {
        internal static readonly Color DefaultBackColor = Colors.Transparent;
        internal static readonly Color DefaultForeColor = Colors.Black;

        public StyleField Field { get; set; }
        public string FieldName { get; set; }
        public Color BackgroundColor { get; set; } = DefaultBackColor;
        public Color ForegroundColor { get; set; } = DefaultForeColor;
        public FontFamily FontFamily { get; set; } = new FontFamily("Segoe UI");
        public FontStyle FontStyle { get; set; } = FontStyles.Normal;
        public FontWeight FontWeight { get; set; } = FontWeights.Normal;
        public double FontSize { get; set; } = 12;
        public bool Underline { get; set; }
        public bool Strikethrough { get; set; }

        /// <summary>
        /// Gets the decorations that Underline and Strikethrough ask for.
        /// </summary>
        public TextDecorationCollection TextDecorations
        {
            get
            {
                var decorations = new TextDecorationCollection();
                if (Underline)
                    decorations.Add(System.Windows.TextDecorations.Underline);
                if (Strikethrough)
                    decorations.Add(System.Windows.TextDecorations.Strikethrough);
                return decorations;
            }
        }

        public bool IsChangedBackColor()
        {
            return BackgroundColor != DefaultBackColor;
        }

        public bool IsChangedForeColor()
        {
            return ForegroundColor != DefaultForeColor;
        }

        public FieldStyle Clone()
        {
            return (FieldStyle)MemberwiseClone();
        }
    }

    /// <summary>
    /// The field styles of a task; a later style overrides an earlier one.
    /// </summary>
    public class FieldStyleCollection : Collection<FieldStyle>
    {
        /// <summary>
        /// Creates a default style for a field (a custom field is named by <paramref name="fieldName"/>).
        /// </summary>
        public static FieldStyle CreateFieldStyle(StyleField field, string fieldName)
        {
            return new FieldStyle { Field = field, FieldName = field == StyleField.All ? null : (field == StyleField.CustomField ? fieldName : field.ToString()) };
        }
    }

    /// <summary>
    /// Gives the selected tasks the edited field styles, undoably.
    /// </summary>
    internal class ApplyFieldStylesCommand : GanttCommand
    {
        private readonly C1.GanttView.Task[] _tasks;
        private readonly List<FieldStyle> _styles;
        private readonly Dictionary<C1.GanttView.Task, List<FieldStyle>> _old = new Dictionary<C1.GanttView.Task, List<FieldStyle>>();

        public ApplyFieldStylesCommand(C1GanttView view, C1.GanttView.Task[] tasks, List<FieldStyle> styles) : base(view)
        {
            _tasks = tasks;
            _styles = styles;
        }

        protected override void Do()
        {
            foreach (var t in _tasks)
            {
                _old[t] = t.FieldStyles.ToList();
                Set(t, _styles.Select(s => s.Clone()));
            }
        }

        public override void Undo()
        {
            foreach (var pair in _old)
                Set(pair.Key, pair.Value);
        }

        public override void Redo()
        {
            foreach (var t in _tasks)
                Set(t, _styles.Select(s => s.Clone()));
        }

        private static void Set(C1.GanttView.Task task, IEnumerable<FieldStyle> styles)
        {
            var list = styles.ToList();
            task.FieldStyles.Clear();
            foreach (var s in list)
                task.FieldStyles.Add(s);
        }
    }

    /// <summary>
    /// The line styles of the progress line.
    /// </summary>
    public enum ProgressLineStyle
    {
        None, Solid, Dash, Dot, DashDot, DashDotDot
    }
}

namespace C1.GanttView
{
    /// <summary>
    /// The view's progress line.
    /// </summary>
    public class ProgressLine : ProgressLineState
    {
    }
}

/// <summary>
/// The settings of the progress line (the line through the tasks' progress at a status date).
/// </summary>
public class ProgressLineState
{
    public ProgressLineState()
    {
    }

    public ProgressLineState(ProgressLineState other)
    {
        other.CopyTo(this);
    }

    public bool Visible { get; set; }
    public System.DateTime? StatusDate { get; set; }
    public System.Windows.Media.Color LineColor { get; set; } = System.Windows.Media.Colors.Red;
    public System.Windows.Media.Color PointColor { get; set; } = System.Windows.Media.Colors.Red;
    public bool UseAntialiasing { get; set; } = true;
    public C1.WPF.GanttView.ProgressLineStyle LineStyle { get; set; } = C1.WPF.GanttView.ProgressLineStyle.Solid;
    /// <summary>Gets or sets the index of the point shape in the shape bitmaps.</summary>
    public int ShapeIndex { get; set; } = 3;
    public int PointShape { get { return ShapeIndex; } set { ShapeIndex = value; } }

    public void CopyTo(ProgressLineState target)
    {
        target.Visible = Visible;
        target.StatusDate = StatusDate;
        target.LineColor = LineColor;
        target.PointColor = PointColor;
        target.UseAntialiasing = UseAntialiasing;
        target.LineStyle = LineStyle;
        target.ShapeIndex = ShapeIndex;
    }
}

/// <summary>
/// Applies progress line settings to the view, undoably; a line style other than None shows it.
/// </summary>
internal class ProgressLineChangeAction : C1.GanttView.GanttCommand
{
    private readonly ProgressLineState _previous;
    private readonly ProgressLineState _next;

    public ProgressLineChangeAction(C1.WPF.GanttView.C1GanttView view, ProgressLineState previous, ProgressLineState next) : base(view)
    {
        _previous = previous;
        _next = next;
    }

    protected override void Do()
    {
        _next.Visible = _next.LineStyle != C1.WPF.GanttView.ProgressLineStyle.None;
        _next.CopyTo(View.ProgressLine);
    }

    public override void Undo() { _previous.CopyTo(View.ProgressLine); }
    public override void Redo() { _next.CopyTo(View.ProgressLine); }
}
