// Stand-in for the host's ErrorDetector: checks a process and reports messages on it.
namespace NationalInstruments.SourceModel
{
    public abstract class ErrorDetector
    {
        /// <summary>Checks the process and reports what is found.</summary>
        public void Check(IProcess process, IErrorReporter reporter) => CheckCore(process, reporter);

        /// <summary>Checks the process and reports what is found.</summary>
        protected abstract void CheckCore(IProcess process, IErrorReporter reporter);
    }
}
