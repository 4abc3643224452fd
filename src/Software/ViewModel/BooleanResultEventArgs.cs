using System;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Carries the result a view model asks its dialog to close with.
    /// </summary>
    internal class BooleanResultEventArgs : EventArgs
    {
        public BooleanResultEventArgs(bool result)
        {
            Result = result;
        }

        /// <summary>
        /// True when the dialog's work succeeded; false when it was cancelled.
        /// </summary>
        public bool Result { get; }
    }
}
