// Stand-in for the host's SystemDiagramCommandHelpers: shows an operation's progress and result (on
// the console) and offers a restart when the result asks for one.
using System;
using System.Threading.Tasks;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemDiagram.Design
{
    public static class SystemDiagramCommandHelpers
    {
        /// <summary>The status of a result that needs a restart of the system to take effect.</summary>
        public const int RestartNeededStatus = 1;

        public static async Task ShowProgressAndResultWithRestartIfNeededAsync(ISystemModelContent content, string displayName, Task<DeploymentResult> operation, DocumentEditSite site)
        {
            Console.WriteLine($"[progress] {displayName}...");
            var result = await operation;
            Console.WriteLine($"[result] {displayName}: {result}");
            if (result.StatusCode == RestartNeededStatus)
            {
                Console.WriteLine($"[result] {displayName} must be restarted for the change to take effect.");
            }
        }
    }
}
