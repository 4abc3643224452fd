/*
 * Sets a warning on a process whose administrator-password value reads false.
 */
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.SourceModel;

namespace NationalInstruments.Remote.SystemManagement
{
    internal class TargetHasBlankPasswordChecker : ErrorDetector
    {
        protected override void CheckCore(IProcess process, IErrorReporter reporter)
        {
            // If TryGetValue returns false, no warning is set; only a retrieved value of false
            // raises it.
            if (process.TryGetValue<bool>(RemoteSystemControllerSymbols.HasAdministratorPassword, out bool hasAdminPassword) && !hasAdminPassword)
            {
                reporter.SetWarningOnResource(process, RemoteSystemErrorProvider.TargetHasBlankPasswordWarning);
            }
        }
    }
}
