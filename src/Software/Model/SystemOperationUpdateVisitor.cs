/*
 * Routes system operation updates to assignable callbacks: ToProgress wraps the visitor in a
 * Progress instance whose handler passes the visitor to each update's Visit method.
 */
using System;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class SystemOperationUpdateVisitor
    {
        /// <summary>
        /// Shared no-op delegates serve as defaults, so any handler left unassigned does nothing
        /// when called.
        /// </summary>
        private static readonly Action _defaultVoidCase = () => { };
        private static readonly Action<bool> _defaultBooleanCase = _ => { };
        private static readonly Action<int> _defaultNumericCase = _ => { };
        private static readonly Action<string> _defaultStringCase = _ => { };

        public IProgress<ISystemOperationUpdate> ToProgress()
        {
            // Progress<T> runs the handler on the synchronization context captured when ToProgress
            // is called, or on the thread pool when there is none.
            return new Progress<ISystemOperationUpdate>(update => update.Visit(this));
        }

        public Action WhenBeginningFormat { get; set; } = _defaultVoidCase;

        public Action WhenCompletingFormat { get; set; } = _defaultVoidCase;

        public Action<int> WhenOperationProgressUpdated { get; set; } = _defaultNumericCase;

        public Action<bool> WhenBeginningRestart { get; set; } = _defaultBooleanCase;

        public Action<string> WhenProcessingComponent { get; set; } = _defaultStringCase;

        public Action<string> WhenDownloadingFile { get; set; } = _defaultStringCase;

        public Action WhenBeginningRegistration { get; set; } = _defaultVoidCase;
    }
}
