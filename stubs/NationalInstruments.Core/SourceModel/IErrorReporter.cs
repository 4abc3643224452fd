// Stand-in for the host's IErrorReporter: where error detectors report messages on processes.
using NationalInstruments.CommonModel;

namespace NationalInstruments.SourceModel
{
    public interface IErrorReporter
    {
        /// <summary>Reports a warning on the process; the arguments fill the message's placeholders.</summary>
        void SetWarningOnResource(IProcess process, MessageDescriptor message, params string[] arguments);
    }
}
