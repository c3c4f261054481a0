using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace C1.GanttView
{
    /// <summary>
    /// Whether a project is scheduled forward from its start date or backward from its finish date.
    /// ProjectStart and Start are the names some callers use for ProjectStartDate.
    /// </summary>
    public enum ScheduleFrom
    {
        ProjectStartDate,
        ProjectFinishDate,
        ProjectStart = ProjectStartDate,
        Start = ProjectStartDate
    }
}

namespace C1.WPF.GanttView
{
    /// <summary>
    /// The part of a bar under the pointer: Inner is the progress handle, Start the bar body, Part
    /// a split part and PartFinish the finish edge of a split part.
    /// </summary>
    public enum BarHitArea
    {
        Nothing,
        Start,
        Finish,
        Inner,
        TaskStart,
        TaskFinish,
        Part,
        PartFinish,
        Deadline
    }

    /// <summary>
    /// The toolbar buttons ClickButton can press.
    /// </summary>
    public enum CommandButton
    {
        LoadFromXml, SaveAsXml, Undo, Redo, Print, Import, Export,
        GridColumns, TaskInfo, AddTask, AddBlankRow, AddSummaryTask, DeleteTask, MoveTaskUp, MoveTaskDown, Indent, Outdent, ScrollToTask,
        ProjectInfo, WorkingTime, Resources, Timescale, BarStyles, FieldStyles, ProgressLines, ShowProjectSummary,
        Zoom, ZoomEntireProject, ZoomSelectedTask, ZoomIn, ZoomOut,
        Group, NoFilter, CompletedTasksFilter, DateRangeFilter, IncompleteTasksFilter, LateTasksFilter, MilestonesFilter, SummaryTasksFilter,
        TasksWithDurationOnlyFilter, UsingResourceFilter, AdvancedFilter, MoreFilters, ShowRelatedSummaryTasks,
        SortByName, SortByStartDate, SortByFinishDate, SortByDuration, RemoveSort, SortBy
    }

    /// <summary>
    /// The page the task information dialog opens on.
    /// </summary>
    public enum TaskInfoKind
    {
        Default,
        Predecessors,
        Resources,
        Calendar,
        Notes
    }

    /// <summary>
    /// What happens to a task created on a nonworking day.
    /// </summary>
    public enum ResolveStartConflict
    {
        MoveToNextWorking,
        MakeWorking,
        RemainAsIs
    }

    /// <summary>
    /// A binding for a property of the control that has no property of its own (for example a
    /// property of its options).
    /// </summary>
    public class NestedPropertySetter
    {
        public string PropertyName { get; set; }
        public Binding Binding { get; set; }
    }

    /// <summary>
    /// The nested property bindings of the control.
    /// </summary>
    public class NestedPropertySetterCollection : Collection<NestedPropertySetter>
    {
    }

    /// <summary>
    /// Offers the installed cultures' ids for the Culture property (0 is the current culture).
    /// </summary>
    public class CultureConverter : Int32Converter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var ids = CultureInfo.GetCultures(CultureTypes.SpecificCultures).Select(c => c.LCID).Distinct().OrderBy(i => i).ToList();
            ids.Insert(0, 0);
            return new StandardValuesCollection(ids);
        }
    }

    /// <summary>
    /// Shows the default work week as an expandable property.
    /// </summary>
    public class WorkWeekConverter : ExpandableObjectConverter
    {
    }

    /// <summary>
    /// Shows the default working times as an expandable property.
    /// </summary>
    public class WorkingTimesConverter : ExpandableObjectConverter
    {
    }
}
