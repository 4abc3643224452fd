using System;
using System.Diagnostics;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Provides system file operation environment specific utilities.
    /// </summary>
    internal class SystemFileOperationEnvironmentStrategy
    {
        /// <summary>
        /// Gets the current user's home directory as set for the currently-running process.
        /// </summary>
        public virtual string CurrentUserHomeDirectory => Environment.GetEnvironmentVariable("WINEHOMEDIR");

        /// <summary>
        /// Gets the Linux file path that corresponds to a given Wine-based Windows file path.
        /// </summary>
        public virtual string GetLinuxFilePath(string wineWindowsPath)
        {
            // Runs the Wine "winepath -u" tool, which prints the Unix path for a Windows path. A
            // null input is passed as an empty argument.
            using var proc = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "winepath",
                    ArgumentList = { "-u", wineWindowsPath ?? string.Empty },
                    RedirectStandardOutput = true,
                    CreateNoWindow = true
                }
            };

            proc.Start();
            // The process is waited on before its output is read. Very large output could fill the
            // pipe before the process exits.
            proc.WaitForExit();

            // Only newline characters are trimmed, so the output of "winepath" is returned without
            // its trailing line break.
            return proc.StandardOutput.ReadToEnd().Trim('\n');
        }
    }
}
