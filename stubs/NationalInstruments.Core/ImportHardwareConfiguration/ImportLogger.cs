// Stand-in for the host's ImportLogger: collects the lines an import logs.
using System.Collections.Generic;

namespace NationalInstruments.ImportHardwareConfiguration
{
    public class ImportLogger
    {
        public ImportLogger(bool logToFile)
        {
        }

        /// <summary>Gets the lines logged.</summary>
        public List<string> Lines { get; } = new List<string>();
    }
}
