/*
 * A dialog view model edits a date range filter for a Gantt view and applies it when confirmed.
 * The constructor reuses the view's current filter if it is a DateRangeFilter, so the StartDate
 * and EndDate setters write straight into that live filter object. Otherwise it starts a new
 * filter. ApplyAndClose then runs ApplyFilterCommand with the filter before executing the close
 * command.
 */
using System;
using C1.WPF.FlexGrid;
using C1.GanttView;
using C1.WPF;
using C1.WPF.GanttView;
using C1.WPF.Schedule;
using System.Windows;
using System.Linq;
using System.Windows.Controls;

internal class DateRangeFilterViewModel : DialogViewModel
{
    private DateRangeFilter _filter;

    public DateTime StartDate
    {
        get
        {
            // DateTime.MinValue and DateTime.MaxValue count as an unset bound and show as today.
            // The setter still compares against the raw stored value, so picking today on an unset
            // bound writes it.
            if (_filter.StartRange == DateTime.MinValue || _filter.StartRange == DateTime.MaxValue)
                return DateTime.Today;
            return _filter.StartRange;
        }
        set
        {
            if (_filter.StartRange != value)
            {
                _filter.StartRange = value;
                OnPropertyChanged("StartDate");
            }
        }
    }

    public DateTime EndDate
    {
        get
        {
            if (_filter.EndRange == DateTime.MinValue || _filter.EndRange == DateTime.MaxValue)
                return DateTime.Today;
            return _filter.EndRange;
        }
        set
        {
            if (_filter.EndRange != value)
            {
                _filter.EndRange = value;
                OnPropertyChanged("EndDate");
            }
        }
    }

    public DateRangeFilterViewModel(C1GanttView view)
        : base(view)
    {
        // Any other filter type is not carried over; a fresh DateRangeFilter is created instead.
        _filter = _view.FilterDefinition.CurrentFilter is DateRangeFilter ? _view.FilterDefinition.CurrentFilter as DateRangeFilter : new DateRangeFilter();
    }

    internal override void ApplyAndClose(object o)
    {
        new ApplyFilterCommand(_view, _filter).Execute();
        CloseCommand.Execute(o);
    }

    internal override bool CloseOpenDatePickers(UserControl editor)
    {
        // Only the first open picker found is closed, and the result is false. The result is true
        // only when no picker was open.
        var picker = (editor as DateRangeFilterEditor).GetChildren<C1.WPF.DateTimeEditors.C1DatePicker>().Where(x => x.IsDropDownOpen).FirstOrDefault();
        if (picker != null)
        {
            picker.IsDropDownOpen = false;
            return false;
        }
        return true;
    }

    internal override void ResetFilter()
    {
        // The view's filter description is refreshed before the base reset runs.
        _view.UpdateFilterDescription();
        base.ResetFilter();
    }
}
