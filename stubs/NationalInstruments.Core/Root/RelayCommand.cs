// Stand-in for the host's RelayCommand: a command over delegates.
using System;
using System.Windows.Input;

namespace NationalInstruments
{
    /// <summary>
    /// Runs the given delegate; with no predicate every parameter can execute, and this class never
    /// raises CanExecuteChanged.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public virtual event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter) => _execute(parameter);
    }
}
