using System;
using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Updates the firmware of one target.
    /// </summary>
    internal interface IFirmwareUpdateModel
    {
        /// <summary>
        /// Installs the firmware in the given file on the target, reporting each step.
        /// </summary>
        /// <param name="firmwareFilePath">The firmware file chosen by the user.</param>
        /// <param name="progress">Receives the target's progress updates.</param>
        Task UpdateFirmwareAsync(string firmwareFilePath, IProgress<ISystemOperationUpdate> progress);
    }
}
