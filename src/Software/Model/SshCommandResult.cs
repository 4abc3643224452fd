namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// The outcome of a command run over SSH.
    /// </summary>
    internal sealed class SshCommandResult
    {
        public SshCommandResult(int exitCode, string standardOut)
        {
            ExitCode = exitCode;
            StandardOut = standardOut;
        }

        public int ExitCode { get; }

        public string StandardOut { get; }
    }
}
