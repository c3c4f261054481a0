/*
 * View model for the dialog shown when a task that has a date constraint is moved. The constructor
 * loads the saved resolution choice and the "ask again" flag from the owning Gantt's Options. The
 * radio buttons and checkbox edit only this object's fields, and OnApply writes both values back
 * to Options. The label texts are localized strings formatted with the constraint type.
 */
using C1.WPF.Localization;

namespace C1.WPF.GanttView
{
    internal class ConstraintConflictDialog : DialogViewModel
    {
        private ConstraintType _type;

        private ResolveConflict _how;

        /// <summary>
        /// Holds the inverse of Options.AskAboutConstraintType: true means the dialog should not be
        /// shown again.
        /// </summary>
        private bool _dontask;

        public string DontAsk
        {
            get { return C1Localizer.GetString("C1.WPF.GanttView.4", "Common", "Text_DontAsk", "Save the selection and don't ask me again"); }
        }

        public string Label
        {
            get
            {
                // The {0} placeholder receives the ConstraintType value, so the label names the
                // constraint being removed.
                return string.Format(Gantt.CultureInfo.DateTimeFormat, C1Localizer.GetString("C1.WPF.GanttView.4",
                    "ConflictResolverDilaog", "Text_Label",
                    "This task has a {0} constraint. Moving the task will remove it."), _type);
            }
        }

        public string ContinueButton
        {
            get
            {
                return string.Format(Gantt.CultureInfo.DateTimeFormat, C1Localizer.GetString("C1.WPF.GanttView.4",
                    "ConflictResolverDilaog", "Text_ContinueRadioButton",
                    "Continue. Remove the {0} constraint."), _type);
            }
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
            // Any assignment selects Cancel, whatever value is passed. Raising both names keeps
            // the paired radio-button bindings in step.
            set { _how = ResolveConflict.Cancel; RaisePropertyChanged("IsContinue"); RaisePropertyChanged("IsCancel"); }
        }

        public bool IsContinue
        {
            get { return _how == ResolveConflict.Continue; }
            set { _how = ResolveConflict.Continue; RaisePropertyChanged("IsContinue"); RaisePropertyChanged("IsCancel"); }
        }

        public ConstraintConflictDialog(C1.WPF.GanttView.C1GanttView owner, ConstraintType cType)
            : base(owner)
        {
            _type = cType;

            // The flag is inverted here and inverted again in OnApply, so Options keeps the "ask"
            // sense.
            _dontask = !Gantt.Options.AskAboutConstraintType;

            _how = Gantt.Options.HowToResolveConstraintType;
        }

        internal override void OnApply(object obj)
        {
            // Until this runs, choices made in the dialog live only in _dontask and _how.
            Gantt.Options.AskAboutConstraintType = !_dontask;

            Gantt.Options.HowToResolveConstraintType = _how;

            base.OnApply(obj);
        }
    }
}
