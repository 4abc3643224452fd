// Stand-in for the host's messages pane: records the warnings error detectors report.
using System.Collections.Generic;
using NationalInstruments.CommonModel;

namespace NationalInstruments.SourceModel
{
    public sealed class RecordingErrorReporter : IErrorReporter
    {
        /// <summary>Gets the warnings reported so far.</summary>
        public List<(IProcess Process, MessageDescriptor Message, string[] Arguments)> Warnings { get; } =
            new List<(IProcess, MessageDescriptor, string[])>();

        public void SetWarningOnResource(IProcess process, MessageDescriptor message, params string[] arguments)
        {
            Warnings.Add((process, message, arguments));
        }
    }
}
