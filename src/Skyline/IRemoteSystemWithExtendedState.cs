using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Indicates a compatibility state for a remote system.
    /// </summary>
    internal interface IRemoteSystemWithExtendedState
    {
        /// <summary>
        /// Gets the registration state of the remote system, as indicated by the discovery service.
        /// </summary>
        RegistrationState DiscoveredRegistrationState { get; }
    }
}
