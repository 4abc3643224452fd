/*
 * Adds warnings to a process whose content lies in a remote system: one when SSH is on and no
 * administrator password is reported, and one when the first system-controller process among it
 * and its descendants reports a safe-mode boot, with that controller's boot details attached.
 */
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemManagement;
using System.Linq;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// This Class represents an error checker for RemoteSystemController
    /// </summary>
    public sealed class RemoteSystemControllerErrorChecker : ErrorDetector
    {
        /// <inheritdoc/>
        protected override void CheckCore(IProcess process, IErrorReporter reporter)
        {
            if (DiscoveryUtilities.IsContentInRemoteSystem(process))
            {
                if (IsRemoteSystemWithSshEnabledAndBlankPassword(process))
                {
                    reporter.SetWarningOnResource(process, RemoteSystemErrorProvider.TargetHasBlankPasswordWarning);
                }

                // FirstOrDefault gives null when neither the process nor any descendant is a
                // system controller; the safe-mode check tests for null, so that warning is just
                // skipped.
                var systemController = process.SelfAndDescendantProcesses.FirstOrDefault(DiscoveryUtilities.IsSystemController);
                if (IsRemoteSystemWithSafeModeEnabled(systemController))
                {
                    // The success flag is ignored, so whatever the out argument holds is passed
                    // with the warning.
                    systemController.TryGetValue(SystemControllerSymbols.SystemBootDetails, out string systemBootDetails);
                    reporter.SetWarningOnResource(process, RemoteSystemErrorProvider.SafeModeWarning, LocalizedStrings.SafeModeWarning, systemBootDetails);
                }
            }
        }

        private bool IsRemoteSystemWithSshEnabledAndBlankPassword(IProcess process)
        {
            // The && means the password value is read only once SSH reports enabled.
            return process.CheckValueIsTrue(RemoteSystemControllerSymbols.IsSshEnabled) &&
                process.CheckValue<bool>(RemoteSystemControllerSymbols.HasAdministratorPassword, v => !v);
        }

        private bool IsRemoteSystemWithSafeModeEnabled(IProcess process)
        {
            return process != null && process.CheckValueIsTrue(SystemControllerSymbols.IsSystemBootSafeMode);
        }
    }
}
