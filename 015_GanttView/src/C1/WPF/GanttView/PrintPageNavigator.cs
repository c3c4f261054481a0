/*
 * Pages through a list of print page templates for a preview. It keeps a zero-based index but
 * exposes a one-based CurrentPageNumber. Every navigation command only adjusts CurrentPageNumber.
 * Its setter clamps the value, re-evaluates which of the four commands can run, and raises
 * notifications for both the number and the displayed page.
 */
using System.Collections.Generic;

namespace C1.WPF.GanttView
{
    internal class PrintPageNavigator : DialogViewModel
    {
        /// <summary>
        /// Zero-based index of the shown page, stored as a double to match the bound number.
        /// </summary>
        private double _curPage;
        private RelayCommand _nextCmd;
        private RelayCommand _preCmd;
        private RelayCommand _endCmd;
        private RelayCommand _startCmd;
        private List<PrintPageTemplate> _printPages;

        public string Count
        {
            get { return _printPages != null ? _printPages.Count.ToString() : "0"; }
        }

        public double MaxPageNumber
        {
            get { return _printPages != null ? _printPages.Count : 0; }
        }

        public double CurrentPageNumber
        {
            get { return _curPage + 1; }
            set
            {
                // Clamps at both ends. With 5 pages, 9 gives index min(4, 8) = 4 and shows page 5;
                // 0 becomes 1, giving index 0. With an empty list the index becomes -1, and
                // PrintPage returns null.
                if (value < 1) { value = 1; }

                _curPage = System.Math.Min(_printPages.Count - 1, value - 1);

                // On the last page, Next and End are disabled; on the first page, Pre and Start
                // are disabled.
                _nextCmd.CanExecute = _curPage < _printPages.Count - 1;

                _endCmd.CanExecute = _curPage != _printPages.Count - 1;

                _startCmd.CanExecute = _curPage != 0;

                _preCmd.CanExecute = _curPage > 0;

                RaisePropertyChanged("CurrentPageNumber");
                RaisePropertyChanged("PrintPage");
            }
        }

        public PrintPageTemplate PrintPage
        {
            get
            {
                // Casts the stored index back to int for list access.
                return _printPages != null && _printPages.Count > 0 ? _printPages[(int)_curPage] : null;
            }
        }

        public RelayCommand NextCommand
        {
            get { return _nextCmd; }
        }

        public RelayCommand PreCommand
        {
            get { return _preCmd; }
        }

        public RelayCommand EndCommand
        {
            get { return _endCmd; }
        }

        public RelayCommand StartCommand
        {
            get { return _startCmd; }
        }

        public PrintPageNavigator(C1.WPF.GanttView.C1GanttView owner, List<PrintPageTemplate> pages)
            : base(owner)
        {
            _printPages = pages;

            _nextCmd = new RelayCommand(Next);
            _preCmd = new RelayCommand(Pre);
            _endCmd = new RelayCommand(End);
            _startCmd = new RelayCommand(Start);

            // The first assignment also sets the initial CanExecute state of all four commands.
            CurrentPageNumber = 1;
        }

        private void Next()
        {
            CurrentPageNumber++;
        }

        private void Pre()
        {
            CurrentPageNumber--;
        }

        private void End()
        {
            CurrentPageNumber = _printPages.Count;
        }

        private void Start()
        {
            CurrentPageNumber = 1;
        }

        internal override void ReleasePages()
        {
            // After the list is dropped, Count reports "0", MaxPageNumber reports 0 and PrintPage
            // returns null.
            _printPages = null;

            base.ReleasePages();
        }
    }
}
