using System.Threading.Tasks;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Defines any services provided by a IMinionManager.
    /// </summary>
    internal interface IMinionManagerProvider
    {
        /// <summary>
        /// Initializes a minion manager provider.
        /// </summary>
        /// <param name="reinitializeIfFailed">Indicates whether execution modules should be reinitialized if previous initialization failed.</param>
        /// <returns>The initialized minion manager.</returns>
        Task<IMinionManager> InitializeLocalServerInstanceAsync(bool reinitializeIfFailed);
    }
}
