/*
 * Wraps one target event's arguments as a system operation update. When visited, it maps the event
 * type to the matching visitor callback. Event types without a case here produce no callback at
 * all.
 */
using System;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class TargetEventOperationUpdate : ISystemOperationUpdate
    {
        public TargetEventOperationUpdate(TargetEventArgs arguments)
        {
            Arguments = arguments;
        }

        public TargetEventArgs Arguments { get; }

        public void Visit(SystemOperationUpdateVisitor visitor)
        {
            switch (Arguments.TargetEventType)
            {
                case TargetEventType.BeginningFormat:
                    visitor.WhenBeginningFormat();
                    break;
                case TargetEventType.CompletingFormat:
                    visitor.WhenCompletingFormat();
                    break;
                case TargetEventType.OperationProgress:
                    // The progress value is passed through unchanged from NumericData.
                    visitor.WhenOperationProgressUpdated(Arguments.NumericData);
                    break;
                case TargetEventType.BeginningRestart:
                    // Only a NumericData of 0 counts as rebooting into run mode. Any other value,
                    // such as 1, calls WhenBeginningRestart(false).
                    var isRebootingIntoRunMode = Arguments.NumericData == RebootIntoRunMode;
                    visitor.WhenBeginningRestart(isRebootingIntoRunMode);
                    break;
                case TargetEventType.CurrentComponent:
                    // The component name and the file name are trimmed before the visitor sees
                    // them.
                    visitor.WhenProcessingComponent(Arguments.StringData.Trim());
                    break;
                case TargetEventType.DownloadingFile:
                    visitor.WhenDownloadingFile(Arguments.StringData.Trim());
                    break;
            }
        }

        private const int RebootIntoRunMode = 0;
    }
}
