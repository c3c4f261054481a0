/*
 * View model for the dialog shown when a moved task falls outside the project's date limits. The
 * constructor decides whether the start or the finish case applies and builds the matching
 * localized message and continue text. It also loads the saved choice and the "ask again" flag
 * from Options. OnApply writes those two values back.
 */
using System;
using C1.WPF.Localization;
using GanttCore = C1.GanttView;

namespace C1.WPF.GanttView
{
    internal class ProjectLimitDialog2 : DialogViewModel
    {
        private ResolveConflict _how;

        private bool _dontask;

        private string _text;

        private string _continue;

        public string DontAsk
        {
            get { return C1Localizer.GetString("C1.WPF.GanttView.4", "Common", "Text_DontAsk", "Save the selection and don't ask me again"); }
        }

        public string Label
        {
            get { return _text; }
        }

        public string ContinueButton
        {
            get { return _continue; }
        }

        public bool SaveDontAsk
        {
            get { return _dontask; }
            set
            {
                _dontask = value;
                RaisePropertyChanged("DontAsk");
            }
        }

        public bool IsCancel
        {
            get { return _how == ResolveConflict.Cancel; }
            // Any assignment selects Cancel, whatever value is passed. Both notifications keep the
            // paired radio buttons in step.
            set { _how = ResolveConflict.Cancel; RaisePropertyChanged("IsContinue"); RaisePropertyChanged("IsCancel"); }
        }

        public bool IsContinue
        {
            get { return _how == ResolveConflict.Continue; }
            set { _how = ResolveConflict.Continue; RaisePropertyChanged("IsContinue"); RaisePropertyChanged("IsCancel"); }
        }

        public ProjectLimitDialog2(C1.WPF.GanttView.C1GanttView owner, GanttCore.BaseTask task, DateTime start, DateTime finish)
            : base(owner)
        {
            // The start case applies only when the project is scheduled from its start and the new
            // start is earlier than the project start. Every other case, including scheduling from
            // the finish, uses the finish wording.
            var isStart = Gantt.Project.ScheduleFrom == GanttCore.ScheduleFrom.Start && start < Gantt.Project.StartDate;

            _how = Gantt.Options.HowToResolveProjectLimits;

            // Inverted relative to Options.AskAboutProjectLimits; OnApply inverts it back.
            _dontask = !Gantt.Options.AskAboutProjectLimits;

            // One-based position shown to the user; a task at list index 2 is reported as task 3.
            var index = Gantt.Tasks.IndexOf(task.ID) + 1;

            var date = isStart ? start : finish;

            var projectDate = isStart ? Gantt.Project.StartDate : Gantt.Project.FinishDate;

            _continue = isStart ? C1Localizer.GetString("C1.WPF.GanttView.4", "ProjectLimitDialog", "Text_ContinueRadioButtonStart", "Continue. Move the task to start before the project start date.")
                : C1Localizer.GetString("C1.WPF.GanttView.4", "ProjectLimitDialog", "Text_ContinueRadioButtonFinish", "Continue. Move the task to finish after the project finish date.");

            var t = isStart ? C1Localizer.GetString("C1.WPF.GanttView.4", "ProjectLimitDialog", "Text_Start", "You moved task {0} to start {1:D}. This is before the project start date ({2:D}).") :
                C1Localizer.GetString("C1.WPF.GanttView.4", "ProjectLimitDialog", "Text_Finish", "You moved task {0} to finish {1:D}. This is after the project finish date ({2:D}).");

            // Arguments are the row number, the task's new date and the project limit. The {1:D}
            // and {2:D} placeholders use the long date pattern of the Gantt's culture.
            _text = string.Format(Gantt.CultureInfo.DateTimeFormat, t, index, date, projectDate);
        }

        internal override void OnApply(object obj)
        {
            // Only here are the choice and flag saved to Options.
            Gantt.Options.AskAboutProjectLimits = !_dontask;

            Gantt.Options.HowToResolveProjectLimits = _how;

            base.OnApply(obj);
        }
    }
}
