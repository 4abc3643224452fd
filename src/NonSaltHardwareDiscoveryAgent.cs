/*
 * Turns network-discovered systems that the remote systems manager is not already tracking into
 * AvailableHardwareInfo entries. SubscribeToDiscoveryEvents seeds DiscoveredHardware from the
 * local hardware manager's resources and then keeps it in step with that manager's added, removed
 * and changed resources. Each system added to the remote systems manager's collection evicts
 * entries with the same hostname. Every candidate passes the same filter: it must carry an OS
 * architecture and must not match a tracked system, and the support checker then marks it
 * CanRegister or Unsupported. GetHardwareAtAddressAsync answers a lookup by address from
 * DiscoveredHardware, or else opens a configuration session and sends its fields through that same
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Discovers systems that do not have SALT installed and registers Hardware based on discovery.
    /// </summary>
    [Export(typeof(INetworkHardwareDiscovery))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartMetadata("ExcludedIfFeatureToggle", "RemoteManagement.FeatureToggle.UseSystemConfiguration")]
    internal sealed class NonSaltHardwareDiscoveryAgent : INetworkHardwareDiscovery, IWeightedService
    {
        /// <summary>
        /// A resource's driver program name must equal this value for IsNetworkTargetBag to accept
        /// it, so resources from any other expert are ignored.
        /// </summary>
        private const string NetworkExpertName = "network";

        private readonly IReadOnlyLocalHardwareManager _localHardwareManager;
        /// <summary>
        /// Its RemoteSystems collection serves two roles: it hides candidates that are already
        /// tracked, and its CollectionChanged event drives evictions from DiscoveredHardware.
        /// </summary>
        private readonly IRemoteSystemsManager _remoteSystemsManager;
        /// <summary>
        /// Decides whether each candidate is marked CanRegister or Unsupported, both for the
        /// candidate itself and for the provisioned variant built in CanSupportIfProvisioned.
        /// </summary>
        private readonly RemoteSystemsSupportChecker _remoteSystemsSupportChecker;
        private readonly IScheduledActivityManager _scheduledActivityManager;
        private readonly ISystemConfigurationSessionFactory _systemConfigurationSessionFactory;

        /// <inheritdoc/>
        public ObservableCollection<AvailableHardwareInfo> DiscoveredHardware { get; } = new ObservableCollection<AvailableHardwareInfo>();

        /// <summary>
        /// Initializes an instance of the <see cref="NonSaltHardwareDiscoveryAgent"/> class.
        /// </summary>
        /// <param name="localHardwareManager">Represents a connection to the local System API hardware manager.</param>
        /// <param name="remoteSystemsManager">Provides access to any discovered remote systems.</param>
        /// <param name="remoteSystemsSupportChecker">Provides a mechanism for checking whether a remote system is supported.</param>
        /// <param name="scheduledActivityManager">Schedules work to be executed on a background thread.</param>
        /// <param name="systemConfigurationSessionFactory">Produces SysConfig sessions.</param>
        [ImportingConstructor]
        public NonSaltHardwareDiscoveryAgent(
            IReadOnlyLocalHardwareManager localHardwareManager,
            IRemoteSystemsManager remoteSystemsManager,
            RemoteSystemsSupportChecker remoteSystemsSupportChecker,
            IScheduledActivityManager scheduledActivityManager,
            ISystemConfigurationSessionFactory systemConfigurationSessionFactory)
        {
            _localHardwareManager = localHardwareManager;
            _remoteSystemsManager = remoteSystemsManager;
            _remoteSystemsSupportChecker = remoteSystemsSupportChecker;
            _scheduledActivityManager = scheduledActivityManager;
            _systemConfigurationSessionFactory = systemConfigurationSessionFactory;
        }

        /// <inheritdoc/>
        public bool SupportsAddToRemoteSystems => false;

        /// <inheritdoc/>
        public Task<IEnumerable<IProcess>> AddHardwareToSystemAsync(string persistentSystemId, IEnumerable<AvailableHardwareInfo> hardware, string userName, string password)
        {
            // This matches SupportsAddToRemoteSystems returning false, since this agent never adds
            // hardware to a system.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public bool CanForgetHardware(AvailableHardwareInfo hardware)
        {
            // Entries exist only as long as discovery reports them, so there is nothing to forget,
            // and ForgetHardwareAsync throws to match.
            return false;
        }

        /// <inheritdoc/>
        public Task ForgetHardwareAsync(AvailableHardwareInfo hardware)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public async Task<IEnumerable<AvailableHardwareInfo>> GetHardwareAtAddressAsync(string systemAddress, string userName, string password)
        {
            // Moves the rest of the method onto a background worker, so the initialization,
            // session creation and image query below do not run on the caller's thread.
            await _scheduledActivityManager.ContinueOnBackground(AsyncTaskPriorityToken.WorkerNormal, nameof(GetHardwareAtAddressAsync));

            // The manager must be initialized before GetSupportedHardwareInfo consults its
            // RemoteSystems. A failed initialization is reported the same way as an address with
            // no hardware.
            var initializeState = await _remoteSystemsManager.InitializeIfNeededAsync();
            if (initializeState == RemoteSystemsManagerState.Failed)
            {
                throw new AvailableHardwareNotFoundException();
            }

            // An exact, case-sensitive match against the address as discovered. A hit returns at
            // once without opening a session, and the credentials go unused.
            var matchingDiscoveredHardware = DiscoveredHardware.FirstOrDefault(x => x.NetworkConnectionAddress == systemAddress);
            if (matchingDiscoveredHardware != null)
            {
                return matchingDiscoveredHardware.ToEnumerable();
            }

            try
            {
                var accessInfo = new SimpleRemoteSystemAccessInformation(systemAddress, userName, password, RemoteSystemAccessIdentifier.NoSystem);
                // The using declaration disposes the session when the method exits, which happens
                // only after GetHardwareInfoFromSessionAsync has awaited everything it reads from
                // it.
                using var activeSession = await _systemConfigurationSessionFactory.CreateSystemSessionAsync(accessInfo);
                var availableSystemInfo = await GetHardwareInfoFromSessionAsync(activeSession);
                return availableSystemInfo.ToEnumerable();
            }
            catch (SystemConfigurationException e)
            {
                // Two specific error codes become a credential failure, and every other
                // configuration error becomes not found. Exceptions of other types, including the
                // not-found exceptions thrown by GetHardwareInfoFromSessionAsync, are not caught
                // here and propagate unchanged.
                if ((int)e.ErrorCode == -2147220598 || (int)e.ErrorCode == -2147220611)
                {
                    throw new InvalidCredentialsRegistrationException();
                }

                // SysCfg will produce generic exceptions on everything from unreachable systems to `res://ApiMgr.dll/000/MSG_SESSION_NEEDS_SYSTEM_FQDN.html` on localhost.
                throw new AvailableHardwareNotFoundException();
            }
        }

        /// <summary>
        /// Turns the session into the same bag shape a discovery resource carries, so the session
        /// is judged by the same rules as discovered hardware. A null result means there was no
        /// architecture or the system is already tracked, and both cases are reported as not found.
        /// </summary>
        private async Task<AvailableRemoteSystemInfo> GetHardwareInfoFromSessionAsync(ISystemConfigurationSession session)
        {
            var bag = CreatePropertyBagFromSession(session);
            var availableSystemInfo = GetSupportedHardwareInfo(bag);
            if (availableSystemInfo == null)
            {
                throw new AvailableHardwareNotFoundException();
            }

            // Only a CanRegister candidate on this architecture gets the extra image query. An
            // installed image whose component type is anything but None rejects it, while a null
            // image or None lets it through; Unsupported candidates skip the query.
            if (availableSystemInfo.RegistrationState != RegistrationState.Unsupported
                && session.OperatingSystemArchitecture == "NI-Linux x64")
            {
                // The operating system architecture may be a RT Linux OS, but only systems with an installed Linux OS are supported.
                var installedSystemImage = await session.GetInstalledSystemImageAsync();
                if (installedSystemImage is not null && installedSystemImage.ComponentType is not ComponentType.None)
                {
                    throw new AvailableHardwareNotFoundException();
                }
            }

            return availableSystemInfo;
        }

        /// <summary>
        /// Maps session fields onto the tags RemoteSystemRequiringSetup reads; for example,
        /// Hostname goes into DriverUserAlias0, which becomes HostName. DriverProgName0 is not set,
        /// so this bag is passed straight to the bag overload of GetSupportedHardwareInfo instead
        /// of the resource overload that calls IsNetworkTargetBag.
        /// </summary>
        private IReadOnlyPropertyBag CreatePropertyBagFromSession(ISystemConfigurationSession session)
        {
            return new PropertyBag
            {
                [AttributeTag.TcpAddrIP0] = session.IpAddress,
                [AttributeTag.ModelNumber] = session.ProductId,
                [AttributeTag.DriverUserAlias0] = session.Hostname,
                [AttributeTag.SystemUserComment] = session.SystemComment,
                [AttributeTag.ModelName] = session.ProductName,
                [AttributeTag.SerialNumber] = session.SerialNumber,
                [AttributeTag.SystemDeviceClass] = session.DeviceClass,
                [AttributeTag.OperatingSystemArch] = session.OperatingSystemArchitecture,
                [AttributeTag.VendorName] = session.VendorName
            };
        }

        /// <inheritdoc/>
        public void SubscribeToDiscoveryEvents()
        {
            // Seeds the collection with already-known resources before the handlers attach. Each
            // call is meant to pair with UnsubscribeFromDiscoveryEvents, because a second call
            // without one adds the current resources again and attaches the handlers twice.
            DiscoveredHardware.AddRange(FilterLocalDiscoveredSystems(_localHardwareManager.Resources));

            _localHardwareManager.ResourcesUpdated += LocalHardwareManager_ResourcesUpdated;
            _remoteSystemsManager.RemoteSystems.CollectionChanged += RemoteSystems_CollectionChanged;
        }

        /// <inheritdoc/>
        public void UnsubscribeFromDiscoveryEvents()
        {
            // Detaches the handlers before clearing, so no later event can repopulate the
            // collection after Clear.
            _localHardwareManager.ResourcesUpdated -= LocalHardwareManager_ResourcesUpdated;
            _remoteSystemsManager.RemoteSystems.CollectionChanged -= RemoteSystems_CollectionChanged;
            DiscoveredHardware.Clear();
        }

        private void LocalHardwareManager_ResourcesUpdated(object sender, HardwareManagerUpdateEventArgs e)
        {
            if (e.AddedResources.Any())
            {
                // FilterLocalDiscoveredSystems drops resources that are not network targets, have
                // no architecture or are already tracked, so only candidates get added.
                DiscoveredHardware.AddRange(FilterLocalDiscoveredSystems(e.AddedResources));
            }

            if (e.RemovedResources.Any())
            {
                foreach (var resource in e.RemovedResources)
                {
                    var hardwareInfo = GetSupportedHardwareInfo(resource);
                    DiscoveredHardware.Remove(hardwareInfo);
                }
            }

            if (e.ChangedResources.Any())
            {
                foreach (var resource in e.ChangedResources)
                {
                    var hardwareInfo = GetSupportedHardwareInfo(resource);
                    if (hardwareInfo != null)
                    {
                        // A changed resource is matched to an existing entry by case-insensitive
                        // hostname rather than by object identity. The entry at that index is
                        // replaced in place, and a resource with no entry yet is appended. A
                        // changed resource that now fails the filter leaves any old entry
                        // untouched.
                        var index = DiscoveredHardware.FindIndex(x => MatchesHostname(hardwareInfo.RemoteSystem, x));
                        if (index == -1)
                        {
                            DiscoveredHardware.Add(hardwareInfo);
                        }
                        else
                        {
                            DiscoveredHardware[index] = hardwareInfo;
                        }
                    }
                }
            }
        }

        private void RemoteSystems_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // There are two scenarios why removed RemoteSystems can cause an add item:
            //   1. On registration, SysCfg removes the RemoteSystem and the SystemAPI will rediscover it in the added note. When the remote system is added, SysCfg might fail to find it, putting it back into tBad.
            //   2. When it is forgotten, if SysCfg is able to add it back into TGood the SystemAPI will discover it. Otherwise, the SystemAPI will only discover it if there are multiple NICs.
            // In both events, SystemAPI will find the remote system with both the DHCP and default IP address due to the above reasons.
            foreach (IRemoteSystem item in e.NewItems ?? Array.Empty<IRemoteSystem>())
            {
                // Every entry whose hostname matches a newly added system is removed, and there
                // can be more than one when the same host was seen at two addresses. Remove and
                // Reset notifications carry no NewItems, so they change nothing here.
                DiscoveredHardware.RemoveWhere(x => MatchesHostname(item, x));
            }
        }

        /// <summary>
        /// A lazy iterator: GetSupportedHardwareInfo runs only when AddRange enumerates it, so each
        /// check sees the manager's state at that moment.
        /// </summary>
        private IEnumerable<AvailableHardwareInfo> FilterLocalDiscoveredSystems(IEnumerable<SystemApiResource> resources)
        {
            foreach (var resource in resources)
            {
                var hardwareInfo = GetSupportedHardwareInfo(resource);
                if (hardwareInfo != null)
                {
                    yield return hardwareInfo;
                }
            }
        }

        private AvailableRemoteSystemInfo GetSupportedHardwareInfo(SystemApiResource resource)
        {
            // Resources whose driver program name is not NetworkExpertName yield null and are
            // never shown.
            if (!IsNetworkTargetBag(resource.Bag))
            {
                return null;
            }
            return GetSupportedHardwareInfo(resource.Bag);
        }

        private AvailableRemoteSystemInfo GetSupportedHardwareInfo(IReadOnlyPropertyBag bag)
        {
            // A missing or empty architecture yields null before any candidate is built, so later
            // steps can rely on the architecture being present.
            var osArchitecture = (string)bag.GetPropertyOrDefault(AttributeTag.OperatingSystemArch, string.Empty);
            if (string.IsNullOrEmpty(osArchitecture))
            {
                return null;
            }

            // The candidate reads every value from the bag on access rather than capturing values
            // here.
            var remoteSystem = new RemoteSystemRequiringSetup(bag);
            if (IsDiscoveredByRemoteSystemsManager(remoteSystem))
            {
                // If rsm discovered it, we don't want to tell the user they can upgrade
                return null;
            }

            // CanSupportIfProvisioned gives one specific architecture and device class pair a
            // second chance when the checker rejects the system as it stands.
            if (_remoteSystemsSupportChecker.IsSupported(remoteSystem) ||
                CanSupportIfProvisioned(bag))
            {
                remoteSystem.RegistrationState = RegistrationState.CanRegister;
            }
            else
            {
                remoteSystem.RegistrationState = RegistrationState.Unsupported;
            }

            return new AvailableRemoteSystemInfo(remoteSystem);
        }

        private bool IsNetworkTargetBag(IReadOnlyPropertyBag bag)
        {
            // The cast assumes a string value; a missing property defaults to empty and fails the
            // comparison.
            return (string)bag.GetPropertyOrDefault(AttributeTag.DriverProgName0, string.Empty) == NetworkExpertName;
        }

        private bool IsDiscoveredByRemoteSystemsManager(IRemoteSystem system)
        {
            // A tracked system with the same hostname hides the candidate, with one exception: the
            // tracked system is registered, is in connection error, and is not registered to
            // another system. In that case the candidate still appears.
            return _remoteSystemsManager.RemoteSystems.Any(x => MatchesHostname(system, x) && !IsRegisteredToCurrentSystemAndNotConnected(x));
        }

        private bool IsRegisteredToCurrentSystemAndNotConnected(IRemoteSystem remoteSystem)
        {
            // All three conditions must hold; for example, a registered system that is merely
            // offline, rather than in connection error, still hides the candidate.
            return remoteSystem.RegistrationState == RegistrationState.Registered &&
                remoteSystem.ConnectionState == RemoteSystemConnectionState.ConnectionError &&
                !IsRegisteredToOtherSystem(remoteSystem);
        }

        private bool IsRegisteredToOtherSystem(IRemoteSystem remoteSystem)
        {
            // A system that lacks the extended-state interface counts as not registered to another
            // system.
            return remoteSystem is IRemoteSystemWithExtendedState remoteSystemWithExtendedState
                && remoteSystemWithExtendedState.DiscoveredRegistrationState == RegistrationState.RegisteredToOtherSystem;
        }

        private bool CanSupportIfProvisioned(IReadOnlyPropertyBag bag)
        {
            SysProperty osArchitecture = bag.GetPropertyOrDefault(AttributeTag.OperatingSystemArch, string.Empty);
            SysProperty deviceClass = bag.GetPropertyOrDefault(AttributeTag.SystemDeviceClass, string.Empty);

            // Any other combination of architecture and device class returns false immediately,
            // without consulting the checker.
            if (osArchitecture != "PharLap" ||
                deviceClass != "PXI")
            {
                return false;
            }

            // The checker is asked about a clone whose architecture is overridden to the Linux
            // value. Its answer only decides CanRegister, while the real candidate is built from
            // the original bag.
            var provisionedBag = bag.Clone();
            provisionedBag[AttributeTag.OperatingSystemArch] = "NI-Linux x64";
            var remoteSystem = new RemoteSystemRequiringSetup(provisionedBag);
            return _remoteSystemsSupportChecker.IsSupported(remoteSystem);
        }

        private bool MatchesHostname(IRemoteSystem x, AvailableHardwareInfo y)
        {
            // An entry that is not an AvailableRemoteSystemInfo compares against null and never
            // matches.
            return MatchesHostname(x, (y as AvailableRemoteSystemInfo)?.RemoteSystem);
        }

        private bool MatchesHostname(IRemoteSystem x, IRemoteSystem y)
        {
            // Compares with invariant culture, ignoring case, and a null y gives false. For
            // example, "Lab-A" matches "lab-a".
            return x.HostName.Equals(y?.HostName, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <inheritdoc />
        public double GetWeight<T>() => 0.75;

        /// <summary>
        /// An IRemoteSystem view over a discovery property bag. Missing string values read as empty
        /// and a missing model number reads as 0, and the registration state is the only value set
        /// from outside.
        /// </summary>
        private class RemoteSystemRequiringSetup : IRemoteSystem
        {
            private readonly IReadOnlyPropertyBag _bag;

            public RemoteSystemRequiringSetup(IReadOnlyPropertyBag bag)
            {
                _bag = bag;
            }

            public IEnumerable<System.Net.IPAddress> IPAddresses
            {
                get
                {
                    // Only the first TCP address is used, and a missing or unparseable address
                    // gives an empty sequence.
                    if (System.Net.IPAddress.TryParse((string)_bag.GetPropertyOrDefault(AttributeTag.TcpAddrIP0, string.Empty), out var address))
                    {
                        return address.ToEnumerable();
                    }

                    return Enumerable.Empty<System.Net.IPAddress>();
                }
            }

            public int ProductId => (int)_bag.GetPropertyOrDefault(AttributeTag.ModelNumber, 0);

            /// <summary>
            /// Lowercased with the invariant culture, so PersistentSystemId and hostname
            /// comparisons see a normalized name.
            /// </summary>
            public string HostName => GetStringProperty(AttributeTag.DriverUserAlias0).ToLower(System.Globalization.CultureInfo.InvariantCulture);

            public string UserComment => GetStringProperty(AttributeTag.SystemUserComment);

            public string ProductName => GetStringProperty(AttributeTag.ModelName);

            public string SerialNumber => GetStringProperty(AttributeTag.SerialNumber);

            public string DeviceClass => GetStringProperty(AttributeTag.SystemDeviceClass);

            public string OperatingSystemArchitecture => GetStringProperty(AttributeTag.OperatingSystemArch);

            public string VendorName => GetStringProperty(AttributeTag.VendorName);

            public RegistrationState RegistrationState { get; set; }

            public RemoteSystemConnectionState ConnectionState => RemoteSystemConnectionState.Offline; // leaving this here so that it doesn't show up as connected

            public string RegisteredMaster => string.Empty;

            /// <summary>
            /// Built from the lowercased hostname; for example, host "Lab-A" gives
            /// "RemoteSystemRequiringSetup:lab-a".
            /// </summary>
            public string PersistentSystemId => nameof(RemoteSystemRequiringSetup) + ":" + HostName;

            private string GetStringProperty(AttributeTag tag)
            {
                // The explicit cast throws InvalidCastException if a tag holds a non-string value.
                return (string)_bag.GetPropertyOrDefault(tag, string.Empty);
            }
        }
    }
}
