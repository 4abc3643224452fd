// Stand-in for the host's RelayCommandEx: a RelayCommand that asks WPF's command manager to requery
// CanExecute, as its users never raise CanExecuteChanged.
using System;
using System.Windows.Input;

namespace NationalInstruments.Core
{
    public class RelayCommandEx : RelayCommand
    {
        public RelayCommandEx(Action<object> execute, Func<object, bool> canExecute = null)
            : base(execute, canExecute)
        {
        }

        public override event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
