using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Places to store the Job options for SMS
    /// </summary>
    internal class SystemManagementJobOptions
    {
        /// <summary>
        /// Job timeouts are in seconds. A restart gets three times the standard budget, 180 against
        /// 60, because the target has to reboot and come back before the job can report.
        /// </summary>
        private const int JobTimeoutSec = 60;
        private const int RestartJobTimeoutSec = 180;

        /// <summary>
        /// A standard timeout option that expires after 60 seconds.
        /// </summary>
        internal static readonly JobOptions StandardTimeoutOption = new JobOptions { Timeout = JobTimeoutSec };

        /// <summary>
        /// A restart minion timeout option that expires after 180 seconds.
        /// </summary>
        internal static readonly JobOptions RestartTimeoutOption = new JobOptions { Timeout = RestartJobTimeoutSec };
    }
}
