/*
 * Puts a blank-password warning on a process that reports no administrator password set.
 */
using NationalInstruments.SourceModel;
using NationalInstruments.Skyline.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    internal class TargetHasBlankPasswordChecker : ErrorDetector
    {
        protected override void CheckCore(IProcess process, IErrorReporter reporter)
        {
            // If the value is missing, no warning is raised. Only an explicit false raises it.
            if (process.TryGetValue(NationalInstruments.Skyline.SystemManagement.RemoteSystemControllerSymbols.HasAdministratorPassword, out bool hasAdministratorPassword)
                && !hasAdministratorPassword)
            {
                reporter.SetWarningOnResource(process, RemoteSystemErrorProvider.TargetHasBlankPasswordWarning);
            }
        }
    }
}
