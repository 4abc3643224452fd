/*
 * Updates a target's firmware through its System Configuration session and forwards the session's
 * operation updates to the caller's progress sink as they arrive. The handler is attached before
 * the update starts and removed in the finally block, so later operations on the same session
 * report nothing to this progress sink.
 */
using System;
using System.Threading.Tasks;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Updates a target's firmware through its System Configuration session.
    /// </summary>
    internal sealed class FirmwareUpdateModel : IFirmwareUpdateModel
    {
        private readonly ISystemConfigurationSession _session;

        public FirmwareUpdateModel(ISystemConfigurationSession session)
        {
            _session = session;
        }

        public async Task UpdateFirmwareAsync(string firmwareFilePath, IProgress<ISystemOperationUpdate> progress)
        {
            // Updates are forwarded only while this update runs.
            void ReportUpdate(object sender, TargetEventArgs e) => progress.Report(new TargetEventOperationUpdate(e));
            _session.OperationUpdateReceived += ReportUpdate;
            try
            {
                // A failing update still throws to the caller, but only after the handler has been
                // removed.
                await _session.UpdateFirmwareAsync(firmwareFilePath);
            }
            finally
            {
                _session.OperationUpdateReceived -= ReportUpdate;
            }
        }
    }
}
