/*
 * View model for editing or deleting one predecessor link of a task. The constructor copies the
 * link's type and lag into editable properties. OnApply and the delete command both go through
 * PredAct, which rebuilds the owner task's predecessor list in a modification info object and may
 * run a ChangeTaskInfoCommand. Applying replaces the link with a new Predecessor carrying the
 * edited type and lag; deleting only removes it. Both paths then close the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using C1.WPF.Localization;
using GanttCore = C1.GanttView;

namespace C1.WPF.GanttView
{
    internal class PredecessorEditor : DialogViewModel
    {
        private double _lag;
        private RelayCommand _delCommand;
        private GanttCore.Predecessor _pred;
        private PredecessorType _prelType;

        #region Public Properties

        public RelayCommand DeleteCommand
        {
            get { return _delCommand; }
        }

        public Dictionary<string, PredecessorType> PredecessorTypeItems
        {
            get { return PredecessorTypeCreator(); }
        }

        public string FromTaskName
        {
            get { return _pred.OwnerTask.Name; }
        }

        public string ToTaskName
        {
            get { return _pred.PredecessorTask.Name; }
        }

        public PredecessorType LinkType
        {
            get
            {
                return _prelType;
            }
            set
            {
                if (_prelType != value)
                {
                    _prelType = value;
                    RaisePropertyChanged("LinkType");
                }
            }
        }

        public double LinkLag
        {
            get { return _lag; }
            set
            {
                if (_lag != value)
                {
                    _lag = value;
                    RaisePropertyChanged("LinkLag");
                }
            }
        }
        #endregion

        public PredecessorEditor(C1.WPF.GanttView.C1GanttView owner, GanttCore.Predecessor model)
            : base(owner)
        {
            // The delete button runs Reset, which removes the link and closes the dialog.
            _delCommand = new RelayCommand(Reset);

            _pred = model;
            LinkType = model.PredecessorType;
            LinkLag = model.Lag;
        }

        private void PredAct(bool isDelete = false)
        {
            _pred.OwnerTask.Modify();

            var info = _pred.OwnerTask.Modify();

            // The original link object is removed. A new link built from its PredecessorTaskID
            // keeps pointing at the same predecessor task.
            info.Predecessors.Remove(_pred);

            var source = _pred.OwnerTask;

            if (!isDelete)
            {
                info.Predecessors.Add(new GanttCore.Predecessor(_pred.PredecessorTaskID, _prelType, _lag));
            }

            var command = new ChangeTaskInfoCommand(Gantt, source, info);
            // The command executes only when AdjustByPredecessors returns a non-null result.
            // Otherwise the edited info is not applied, and the caller still closes the dialog.
            if (source.AdjustByPredecessors() != null)
            {
                command.Execute(true);
            }
        }

        private void Reset(object obj)
        {
            PredAct(true);
            CloseCommand.Execute(obj);
        }

        internal override bool CanClose(System.Windows.Controls.UserControl content)
        {
            var options = content as C1.WPF.GanttView.TaskInfoOptions;

            // Assumes the content is TaskInfoOptions. It closes the first open combo box and
            // blocks closing for that attempt.
            var cboxs = options.GetChildren<C1ComboBox>().Where(c => c.IsDropDownOpen);

            foreach (var cbox in cboxs)
            {
                cbox.IsDropDownOpen = false;
                return false;
            }
            return true;
        }

        internal override void OnApply(object obj)
        {
            PredAct();
            CloseCommand.Execute(obj);
        }

        private Dictionary<string, PredecessorType> PredecessorTypeCreator()
        {
            // Keys are localized display names mapped to the four link kinds. A new dictionary is
            // built on each read of PredecessorTypeItems.
            return new Dictionary<string, PredecessorType>()
            {
                { C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "PredecessorType_FF", "Finish-to-Finish (FF)"), PredecessorType.FinishToFinish },
                { C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "PredecessorType_FS", "Finish-to-Start (FS)"), PredecessorType.FinishToStart },
                { C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "PredecessorType_SF", "Start-to-Finish (SF)"), PredecessorType.StartToFinish },
                { C1Localizer.GetString("C1.WPF.GanttView.4", "EnumNames", "PredecessorType_SS", "Start-to-Start (SS)"), PredecessorType.StartToStart }
            };
        }
    }
}
