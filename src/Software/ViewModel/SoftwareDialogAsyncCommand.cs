/*
 * Adapts an async operation to the dialog command type: the base receives no action, and Execute
 * starts ExecuteAsync without awaiting it.
 */
using System;
using System.Threading.Tasks;
using NationalInstruments.Core;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class SoftwareDialogAsyncCommand : SoftwareDialogCommand
    {
        private readonly Func<Task> _executeOperationAsync;
        public SoftwareDialogAsyncCommand(Func<Task> executeOperationAsync, string text, System.Windows.Visibility visibility, bool canExecute = true)
           : base (null, text, visibility, canExecute)
        {
            _executeOperationAsync = executeOperationAsync;
        }
        public override void Execute()
        {
            AsyncHelpers.IgnoreAwait(ExecuteAsync(), nameof(Execute));
        }

        /// <summary>
        /// Returns a completed task when disabled, so both awaiting callers and Execute honor
        /// CanExecute without running the operation.
        /// </summary>
        public Task ExecuteAsync()
        {
            if (!CanExecute)
            {
                return Task.CompletedTask;
            }

            return _executeOperationAsync.Invoke();
        }
    }
}
