// Stand-in for the host's ShellRelayCommand: a command of the host's shell, run with the host and the
// active editor. Execute(parameter, host, site) is the host's way in.
using System;
using NationalInstruments.Composition;
using NationalInstruments.Core;
using NationalInstruments.Shell;

namespace NationalInstruments.Controls.Shell
{
    public class ShellRelayCommand : ICommandEx
    {
        private readonly Action<ICommandParameter, ICompositionHost, DocumentEditSite> _execute;

        public ShellRelayCommand()
        {
        }

        public ShellRelayCommand(Action<ICommandParameter, ICompositionHost, DocumentEditSite> execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public string LabelTitle { get; set; }

        public string UniqueId { get; set; }

        public double Weight { get; set; }

        /// <summary>Runs the command as the host does.</summary>
        public void Execute(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site) => _execute?.Invoke(parameter, host, site);

        public bool CanExecute(object parameter) => _execute != null;

        public void Execute(object parameter) => Execute(parameter as ICommandParameter, null, null);
    }
}
