using System;
using System.Windows.Input;

namespace C1.WPF.GanttView
{
    /// <summary>
    /// A command that runs a delegate. Its availability is the CanExecuteb flag, which the owner sets
    /// (for example the undo and redo buttons).
    /// </summary>
    internal class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private bool _canExecute = true;

        public RelayCommand(Action<object> execute)
        {
            _execute = execute;
        }

        public RelayCommand(Action execute)
            : this(p => execute())
        {
        }

        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Gets or sets whether the command can run; a change raises CanExecuteChanged.
        /// </summary>
        public bool CanExecuteb
        {
            get { return _canExecute; }
            set
            {
                if (_canExecute != value)
                {
                    _canExecute = value;
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The same flag under the names the dialogs set it by.</summary>
        public bool IsEnabled { get { return CanExecuteb; } set { CanExecuteb = value; } }

        public bool CanExecute { get { return CanExecuteb; } set { CanExecuteb = value; } }

        bool ICommand.CanExecute(object parameter)
        {
            return _canExecute;
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }

    /// <summary>
    /// A name and value pair shown in the dialogs' combo boxes.
    /// </summary>
    internal class ComboItem
    {
        public string Name { get; set; }
        public object Value { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
