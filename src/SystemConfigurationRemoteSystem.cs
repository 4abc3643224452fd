using System.Collections.Generic;
using System.Linq;
using System.Net;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// A remote system described by an open System Configuration session; the instance owns the
    /// session and disposes it with itself.
    /// </summary>
    internal abstract class SystemConfigurationRemoteSystem : Disposable, IRemoteSystem
    {
        /// <summary>
        /// The system is described by the session alone; the access information and sources the
        /// subclass names are not needed for that.
        /// </summary>
        protected SystemConfigurationRemoteSystem(
            IRemoteSystemAccessInformation accessInformation,
            RemoteTargetSources? sources,
            ISystemConfigurationSession session)
        {
            Session = session;
        }

        public ISystemConfigurationSession Session { get; }

        public string HostName => Session.Hostname;

        /// <summary>
        /// An address the session does not report as an IP address gives an empty sequence.
        /// </summary>
        public IEnumerable<IPAddress> IPAddresses =>
            IPAddress.TryParse(Session.IpAddress, out var address) ? address.ToEnumerable() : Enumerable.Empty<IPAddress>();

        public string UserComment => Session.SystemComment;

        public int ProductId => Session.ProductId;

        public string ProductName => Session.ProductName;

        public string SerialNumber => Session.SerialNumber;

        public string DeviceClass => Session.DeviceClass;

        public string OperatingSystemArchitecture => Session.OperatingSystemArchitecture;

        public string VendorName => Session.VendorName;

        /// <summary>
        /// The session is open for this process, so the system counts as registered here and
        /// connected until it is disposed.
        /// </summary>
        public RegistrationState RegistrationState => RegistrationState.Registered;

        public RemoteSystemConnectionState ConnectionState => IsDisposed ? RemoteSystemConnectionState.Disconnected : RemoteSystemConnectionState.Connected;

        public string RegisteredMaster => string.Empty;

        public virtual string PersistentSystemId => Session.Hostname;

        protected override void DisposeManagedResources()
        {
            Session.Dispose();
            base.DisposeManagedResources();
        }
    }
}
