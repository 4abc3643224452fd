using System.Threading.Tasks;
using System.Net.Http;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    /// <summary>
    /// Abstracts the process of determining whether a feed can be resolved by the target system and host.
    /// </summary>
    internal interface IFeedConnectivityChecker
    {
        /// <summary>
        /// Initializes the connectivity checker using a timeout value if the checker is a target checker.
        /// </summary>
        /// <param name="timeoutSeconds"> The amount of time in seconds to wait before timing out. </param>
        Task InitializeIfNeededAsync(int timeoutSeconds);

        /// <summary>
        /// Tests whether the target system is capable of connecting with the given feed location.
        /// </summary>
        /// <param name="feedLocation"> The feed location to test. </param>
        /// <param name="timeoutSeconds"> The amount of time in seconds to wait before timing out. </param>
        Task<bool> TestTargetAccessAsync(string feedLocation, int timeoutSeconds);

        /// <summary>
        /// Tests whether the host system is capable of connecting with the given feed location.
        /// </summary>
        /// <param name="httpClient"> An HTTP client to use when attempting to connect. </param>
        /// <param name="feedLocation"> The feed location to test. </param>
        /// <param name="cancellationToken"> Allows the caller to cancel the operation. </param>
        Task<bool> TestHostAccessAsync(HttpClient httpClient, string feedLocation, System.Threading.CancellationToken cancellationToken);

        /// <summary>
        /// Gets an appropriate address for the target system to use when connecting with this system.
        /// </summary>
        string FindRoutableHostAddressForTarget();
    }
}
