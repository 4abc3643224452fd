/*
 * Implements ICommand for dialog buttons, with bindable CanExecute, Text and Visibility properties
 * that page view models change through internal setters or SetCanExecute. Execute runs the stored
 * action only while CanExecute is true, and the ICommand members ignore their parameter.
 */
using System;
using NationalInstruments.Core;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Represents a command whose logic is defined by the using class.
    /// </summary>
    internal class SoftwareDialogCommand : NotifyPropertyChangedBase, System.Windows.Input.ICommand
    {
        private readonly Action _executeAction;
        private bool _canExecute;
        private System.Windows.Visibility _visibility;
        private string _text;
        public SoftwareDialogCommand(Action executeAction, bool canExecute = true)
            : this(executeAction, string.Empty, System.Windows.Visibility.Visible, canExecute)
        {
        }

        public SoftwareDialogCommand(Action executeAction, string text, System.Windows.Visibility visibility = System.Windows.Visibility.Visible, bool canExecute = true, bool isCancelButton = false)
        {
            _executeAction = executeAction;
            _canExecute = canExecute;
            _visibility = visibility;
            _text = text;
            IsCancelButton = isCancelButton;
        }

        public event EventHandler CanExecuteChanged;
        public bool IsCancelButton { get; }
        /// <summary>
        /// CanExecuteChanged fires only when SetPropertyValue reports an actual change, so
        /// repeating the current value does not raise it.
        /// </summary>
        public bool CanExecute
        {
            get { return _canExecute; }
            internal set
            {
                if (SetPropertyValue(ref _canExecute, value))
                {
                    CanExecuteChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A null action, which SoftwareDialogAsyncCommand passes, makes this a no-op; that
        /// subclass overrides Execute.
        /// </summary>
        public virtual void Execute()
        {
            if (CanExecute && _executeAction != null)
            {
                _executeAction.Invoke();
            }
        }

        public string Text
        {
            get
            {
                return _text;
            }
            internal set
            {
                SetPropertyValue(ref _text, value);
            }
        }

        public System.Windows.Visibility Visibility
        {
            get
            {
                return _visibility;
            }
            internal set
            {
                SetPropertyValue(ref _visibility, value);
            }
        }

        bool System.Windows.Input.ICommand.CanExecute(object parameter)
        {
            return CanExecute;
        }

        void System.Windows.Input.ICommand.Execute(object parameter)
        {
            Execute();
        }

        /// <summary>
        /// Visibility defaults to Visible, so a call that passes only the flag also shows a hidden
        /// command.
        /// </summary>
        public void SetCanExecute(bool canExecute, System.Windows.Visibility visibility = System.Windows.Visibility.Visible)
        {
            CanExecute = canExecute;
            Visibility = visibility;
        }
    }
}
