/*
 * Keeps one observable list of remote systems by merging two views that the minion manager
 * reports: registered minions and systems found by discovery. Initialization adds this object as
 * an async observer, then fetches both views and publishes each supported ID. After that, the
 * update handlers keep the per-ID dictionaries and RemoteSystems in step, all under one lock.
 * Registration resolves a system and starts a register call, then returns a task that a later
 * minion update, a failure or a timeout completes. Callers can also freeze a listed record, wait
 * for a connection, run callbacks before unregistering, and list in-process ephemeral systems.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using NationalInstruments.Core;
using NationalInstruments.Restricted;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemApi;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemsManagement;
using SmsMinion = NationalInstruments.SystemsManagement.Minion;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
   /// <summary>
   /// With the Shared creation policy, one instance serves all three exported contracts, so every
   /// importer shares the same lock, dictionaries and RemoteSystems list.
   /// </summary>
   [Export(typeof(IRemoteSystemsManager))]
   [Export(typeof(ISuppressRemoteSystemStateChange))]
   [Export(typeof(IRemoteSystemStateCoordinator))]
   [PartMetadata("ExcludedIfFeatureToggle", "RemoteManagement.FeatureToggle.UseSystemConfiguration")]
   [PartCreationPolicy(CreationPolicy.Shared)]
   [Preserve(AllMembers = true)]
   class RemoteSystemsManager : Disposable, IRemoteSystemsManager, IRemoteSystemsManagerNotification, ISuppressRemoteSystemStateChange, IMinionManagerAsyncObserver, IRemoteSystemStateCoordinator
   {
      /// <summary>
      /// Used only by InitializeSystemsManagerAsync to get the minion manager.
      /// </summary>
      private readonly IMinionManagerProvider _minionManagerProvider;
      private readonly RemoteSystemsSupportChecker _remoteSystemsSupportChecker;
      /// <summary>
      /// Guards every dictionary, the callback list and RemoteSystems. UpdateRemoteSystemWithId
      /// asserts that it is held, so changes to RemoteSystems and their notifications happen on the
      /// thread holding it.
      /// </summary>
      private readonly object _lock = new object();

      /// <summary>
      /// Holds one completion source per minion ID under registration. A second request for the
      /// same ID gets the first one's task instead of starting another register call. The entry is
      /// removed by whichever of success, failure or timeout settles it first.
      /// </summary>
      private readonly Dictionary<string, TaskCompletionSource<IRemoteSystem>> _pendingRegistrations =
         new Dictionary<string, TaskCompletionSource<IRemoteSystem>>();

      /// <summary>
      /// Holds a registered record captured when suppression begins. UpdateRemoteSystemWithId looks
      /// here before the live dictionaries, so the listed entry stays frozen until the disposable
      /// returned by SuppressStateChangesForSystem runs.
      /// </summary>
      private readonly Dictionary<string, SkylineRemoteSystem> _systemsWithSuppressedChanges =
         new Dictionary<string, SkylineRemoteSystem>();

      /// <summary>
      /// Records built only from minions that pass MinionStateSupported and the support checker,
      /// keyed by persistent ID.
      /// </summary>
      private readonly Dictionary<string, SkylineRemoteSystem> _registeredSystems = new Dictionary<string, SkylineRemoteSystem>();
      /// <summary>
      /// Discovery records keyed by minion ID. Besides listing unregistered systems, they supply
      /// host name, comment and vendor when a registered record is disconnected.
      /// </summary>
      private readonly Dictionary<string, SkylineRemoteSystem> _discoveredSystems = new Dictionary<string, SkylineRemoteSystem>();
      /// <summary>
      /// These systems are added to and removed from RemoteSystems directly, not through
      /// UpdateRemoteSystemWithId, and the manager disposes them.
      /// </summary>
      private readonly Dictionary<string, IRemoteSystem> _ephemeralSystems = new Dictionary<string, IRemoteSystem>();
      /// <summary>
      /// Invoked in list order by UnregisterSystemAsync; each returned task is awaited before the
      /// unregister call.
      /// </summary>
      private readonly IList<Func<IRemoteSystem, Task>> _unregistrationCallbacks = new List<Func<IRemoteSystem, Task>>();
      /// <summary>
      /// Null until initialization gets a manager and null again after CleanupSystemsManager.
      /// </summary>
      private IMinionManager _minionManager;
      private IDisposable _minionManagerObserverRegistration;
      /// <summary>
      /// Returned to every caller that arrives while the state is Initializing, so concurrent
      /// callers await the same run.
      /// </summary>
      private Task<RemoteSystemsManagerState> _initializationTask;

      /// <summary>
      /// Read by StopRegistrationAfterTimeoutAsync each time a registration starts, so changing it
      /// affects only later registrations.
      /// </summary>
      public TimeSpan RegistrationTimeout { get; internal set; } = TimeSpan.FromMinutes(2);

      /// <summary>
      /// The system manager will automatically maintain this collection. External entities can bind to this and get updates when the
      /// manager syncs with the host. Do not modify this collection.
      /// </summary>
      public ObservableCollection<IRemoteSystem> RemoteSystems { get; } = new ObservableCollection<IRemoteSystem>();

      /// <summary>
      /// MEF builds the single shared instance through this constructor; no connection is made
      /// until InitializeIfNeededAsync is called.
      /// </summary>
      [ImportingConstructor]
      internal RemoteSystemsManager(IMinionManagerProvider minionManagerProvider, RemoteSystemsSupportChecker remoteSystemsSupportChecker)
      {
         _minionManagerProvider = minionManagerProvider;
         _remoteSystemsSupportChecker = remoteSystemsSupportChecker;
      }

      /// <summary>
      /// Set under the lock: Initializing when a run starts, then Initialized or Failed when it
      /// ends; disposal forces Failed.
      /// </summary>
      public RemoteSystemsManagerState InitializationState { get; private set; }

      /// <summary>
      /// Does not retry a failed initialization; a Failed state is returned as a completed task.
      /// </summary>
      public Task<RemoteSystemsManagerState> InitializeIfNeededAsync()
      {
         return InitializeIfNeededAsync(false);
      }

      /// <summary>
      /// Under the lock, a Failed state is cleared only when the caller asks. A settled state
      /// returns at once as a completed task, and only a caller that finds NotInitialized starts a
      /// run. For example, if two callers arrive together, the first sets Initializing and stores
      /// the task, and the second finds Initializing and returns that same stored task.
      /// </summary>
      public Task<RemoteSystemsManagerState> InitializeIfNeededAsync(bool reinitializeIfFailed)
      {
         ThrowIfDisposed();

         lock (_lock)
         {
            if (reinitializeIfFailed && InitializationState == RemoteSystemsManagerState.Failed)
            {
               InitializationState = RemoteSystemsManagerState.NotInitialized;
            }

            if (InitializationState == RemoteSystemsManagerState.Initialized
               || InitializationState == RemoteSystemsManagerState.Failed)
            {
               return Task.FromResult(InitializationState);
            }

            if (InitializationState == RemoteSystemsManagerState.NotInitialized)
            {
               InitializationState = RemoteSystemsManagerState.Initializing;
               // The async method runs on this thread until its first incomplete await while the
               // lock is still held. Monitor locks are reentrant, so its own lock blocks can run
               // here without deadlocking.
               _initializationTask = InitializeSystemsManagerAsync(reinitializeIfFailed);
            }

            // Reached both by the caller that just started the run and by callers that found
            // Initializing.
            Log.AssertIsNotNull(1763074286, _initializationTask, "The RemoteSystemsManager initialization task was not set properly.");
            return _initializationTask;
         }
      }

      /// <summary>
      /// Gets the local server instance and subscribes to it, then loads the registered and
      /// discovered lists and publishes every supported ID. A SystemsManagementException is
      /// swallowed, so the result is Failed rather than a faulted task. The finally block marks
      /// every unfinished path as Failed and drops the subscription.
      /// </summary>
      private async Task<RemoteSystemsManagerState> InitializeSystemsManagerAsync(bool reinitializeIfFailed)
      {
         try
         {
            _minionManager = await _minionManagerProvider.InitializeLocalServerInstanceAsync(reinitializeIfFailed);
            // The observer is added before the initial lists are fetched, so update callbacks can
            // arrive while the fetch is in flight; they wait on the same lock as the block below.
            _minionManagerObserverRegistration = _minionManager.AddAsyncObserver(this);
            var initialSystemIds = new HashSet<string>();
            // Both requests run at the same time. After WhenAll completes, reading Result does not
            // block.
            var getMinionTask = _minionManager.GetMinionsAsync();
            var getDiscoveredSystemsTask = _minionManager.GetDiscoveredSystemsAsync();
            await Task.WhenAll(getMinionTask, getDiscoveredSystemsTask).ConfigureAwait(false);
            var initialMinions = getMinionTask.Result;
            var initialDiscoveredSystems = getDiscoveredSystemsTask.Result;
            lock (_lock)
            {
               // Incomplete minions are filtered out here because the SkylineRemoteSystem minion
               // constructor throws InvalidOperationException for them.
               foreach (var minion in initialMinions.Where(MinionStateSupported))
               {
                  var registeredSystem = new SkylineRemoteSystem(minion);
                  if (SystemIsSupported(registeredSystem))
                  {
                     // The ID set joins both sources, so an ID that is both registered and
                     // discovered is published once with the merged view.
                     initialSystemIds.Add(registeredSystem.PersistentSystemId);
                     _registeredSystems[registeredSystem.PersistentSystemId] = registeredSystem;
                  }
               }

               foreach (var discoveredSystem in initialDiscoveredSystems)
               {
                  var system = new SkylineRemoteSystem(discoveredSystem);
                  if (SystemIsSupported(system))
                  {
                     initialSystemIds.Add(system.PersistentSystemId);
                     _discoveredSystems[system.PersistentSystemId] = system;
                  }
               }

               foreach (var systemId in initialSystemIds)
               {
                  UpdateRemoteSystemWithId(systemId);
               }

               // Set inside the lock after the lists are published, so ThrowIfNotInitialized lets
               // registration calls through only once the dictionaries are filled.
               InitializationState = RemoteSystemsManagerState.Initialized;
            }
         }
         catch (SystemsManagementException)
         {
            // If we fail to initialize (i.e. due to failure when connecting to the host) then we don't throw.
            // In cases where the machine is configured not to allow remote management services can never be started.
            // Since some callers call us all the time (e.g. TDM always shows remote systems) we can't know what system
            // to report errors on until the user is calling a service that needs it.
         }
         finally
         {
            // Any path that did not reach Initialized ends as Failed with the observer removed.
            // That includes a swallowed SystemsManagementException and any other exception, which
            // still faults the returned task after this block.
            lock (_lock)
            {
               if (InitializationState != RemoteSystemsManagerState.Initialized)
               {
                  InitializationState = RemoteSystemsManagerState.Failed;
                  CleanupSystemsManager();
               }
            }
         }

         // A Failed result here lets InitializeIfNeededAsync(true) try again later.
         return InitializationState;
      }

      /// <summary>
      /// Stopgap while NS-RemoteSys is on a separate thread from System Api.
      /// </summary>
      private static bool MinionStateSupported(SmsMinion m)
      {
         // All four checks must pass: the minion constructor reads ConnectionInformation.State and
         // the grains, and PopulateSystemApiInformation reads the bag list. A missing system bag
         // means the minion is not treated as registered yet.
         return m.ConnectionInformation != null
            && m.Grains != null
            && m.BagsWithResourceUris != null
            && m.BagsWithResourceUris.Any(b => b.ResourceUri == MinionManagerConstants.SystemBagResourceUri);
      }

      /// <summary>
      /// Every record, from discovery or from a minion, passes this checker before it is stored or
      /// registered.
      /// </summary>
      private bool SystemIsSupported(IRemoteSystem system)
      {
         return _remoteSystemsSupportChecker.IsSupported(system);
      }

      /// <summary>
      /// Updates the symbolic item in the list of systems exposed to the user.
      ///
      /// CALLER MUST HOLD LOCK.
      /// </summary>
      private void UpdateRemoteSystemWithId(string id, bool notifyWhenIdentical = false)
      {
         // Checks the precondition stated above; every caller in this class calls it inside lock
         // (_lock).
         Log.Assert(4009853236, Monitor.IsEntered(_lock), "The current thread does not hold the lock on this object.");

         // There are three good states for the model to be in:
         //    - Registered AND discovered = good information that may be different
         //    - Registered = only have one view of the system (the more complete)
         //    - Neither = this system is gone

         var hasNewRecord = _systemsWithSuppressedChanges.TryGetValue(id, out var recordForSystem)
            || _registeredSystems.TryGetValue(id, out recordForSystem)
            || _discoveredSystems.TryGetValue(id, out recordForSystem);

         // Check if its disconnected, in which case we'll show host name, comment, and vendor from discovery.
         // For TDM we only ever see registered systems, so combine them to support lost connections.
         if (hasNewRecord
            && recordForSystem.ConnectionState == RemoteSystemConnectionState.Disconnected
            && _discoveredSystems.TryGetValue(id, out var discoveredSystem))
         {
            // The lookup above tries the suppressed snapshot first, then the registered record,
            // then the discovered record. Only a minion record can be Disconnected, so merging
            // applies only to registered or suppressed records. For example, a registered minion
            // reported OffLine maps to Disconnected. If discovery still lists it, the published
            // record shows discovery's host name and comment, with RegistrationState Registered
            // and ConnectionState Disconnected.
            recordForSystem = new SkylineRemoteSystem(discoveredSystem, recordForSystem);
         }

         // Matches the listed entry by persistent ID; -1 means the ID is not listed yet.
         var remoteSystemIndex = RemoteSystems.FindIndex(s => s.PersistentSystemId == id);

         if (remoteSystemIndex == -1 && hasNewRecord)
         {
            RemoteSystems.Add(recordForSystem);
         }
         else if (hasNewRecord)
         {
            // Replacing an item raises a Replace notification for bound views. It is skipped when
            // every compared field matches, unless the caller forces it, as ending a suppression
            // and NotifyConnectionLostAsync do.
            if (!recordForSystem.IsIdenticalTo(RemoteSystems[remoteSystemIndex]) || notifyWhenIdentical)
            {
               RemoteSystems[remoteSystemIndex] = recordForSystem;
            }
         }
         else if (remoteSystemIndex != -1)
         {
            // No source holds the ID any more, so the listed entry is removed.
            RemoteSystems.RemoveAt(remoteSystemIndex);
         }
      }

      /// <summary>
      /// Drops the observer registration and disposes every ephemeral system. Setting Failed makes
      /// InitializationState report a dead manager, while ThrowIfDisposed stops further calls.
      /// </summary>
      protected override void DisposeManagedResources()
      {
         CleanupSystemsManager();
         foreach (var ephemeralSystem in _ephemeralSystems.Values)
         {
            (ephemeralSystem as IDisposable)?.Dispose();
         }

         InitializationState = RemoteSystemsManagerState.Failed;
      }

      /// <summary>
      /// The null check lets the initialization finally block call this after a partial start. If
      /// the provider threw, there is nothing to release; if the observer was added, its
      /// registration is disposed.
      /// </summary>
      private void CleanupSystemsManager()
      {
         if (_minionManager != null)
         {
            _minionManagerObserverRegistration?.Dispose();
            _minionManagerObserverRegistration = null;
            _minionManager = null;
         }
      }

      /// <summary>
      /// Turns the address into credentials, then pings it, which requires Initialized and resolves
      /// a record through the minion manager. The private overload then registers that record using
      /// the same credentials.
      /// </summary>
      public async Task<IRemoteSystem> RegisterSystemAsync(
         string systemAddress,
         string userName,
         string password,
         object context,
         Func<IRemoteSystem, object, Task<bool>> shouldRegisterFunction)
      {
         var credentials = GenerateSystemCredentials(systemAddress, userName, password);

         var ipSystem = await PingSystemAsync(credentials).ConfigureAwait(false);

         // Ping returns an IRemoteSystem not a IRemoteSystemWithExtendedState, so we can't use it in RegisterSystemAsync(systemToRegister,...)
         // Pass the credentials we used for the Ping instead of GetSystemToRegisterAsync because TGTD is sometimes inaccurate.
         return await RegisterSystemAsync(ipSystem, credentials, context, shouldRegisterFunction).ConfigureAwait(false);
      }

      /// <summary>
      /// Builds credentials from the record's host name and the first string
      /// GetValidIpAddressStrings yields, or null if it yields none.
      /// </summary>
      public Task<IRemoteSystem> RegisterSystemAsync(IRemoteSystem system, string userName, string password, object context, Func<IRemoteSystem, object, Task<bool>> shouldRegisterFunction)
      {
         var validIpAddress = system.IPAddresses.GetValidIpAddressStrings().FirstOrDefault();
         var credentials = new SystemCredentials(system.HostName, validIpAddress, userName, password);
         return RegisterSystemAsync(system, credentials, context, shouldRegisterFunction);
      }

      /// <summary>
      /// Steps run in order. An unsupported system throws, and a caller veto returns null. A system
      /// already connected is returned as-is without contacting the service. Anything else is
      /// registered, and the call waits for the minion to report back.
      /// </summary>
      private async Task<IRemoteSystem> RegisterSystemAsync(IRemoteSystem systemToRegister, SystemCredentials credentials, object context, Func<IRemoteSystem, object, Task<bool>> shouldRegisterFunction)
      {
         if (!SystemIsSupported(systemToRegister))
         {
            throw new RegistrationException(LocalizedStrings.RegistrationError_UnsupportedSystem);
         }

         if (shouldRegisterFunction != null)
         {
            // A false answer returns null to the caller instead of throwing, so callers must
            // handle a null system.
            var shouldRegister = await shouldRegisterFunction(systemToRegister, context).ConfigureAwait(false);
            if (!shouldRegister)
            {
               return null;
            }
         }

         //We might have a system not currently connected, to make sure we have the correct credentials were going to try and register it with credentials passed in
         if (systemToRegister.IsConnected())
         {
            // A connected system is returned unchanged and no register call is made, even if the
            // credentials differ.
            return systemToRegister;
         }

         var minionId = systemToRegister.PersistentSystemId;
         // The task completes with the registered record from HandleMinionUpdatedAsync, or fails
         // with a RegistrationException on error or timeout.
         return await RegisterMinionAndWaitForUpdateAsync(minionId, credentials).ConfigureAwait(false);
      }

      /// <summary>
      /// An address that parses as an IP gives an empty host name and the IP's string form.
      /// Anything else is kept as the host name with a null IP, because TryParse leaves the out
      /// value null on failure. For example, "hostA" gives host "hostA" and IP null.
      /// </summary>
      private static SystemCredentials GenerateSystemCredentials(string systemAddress, string userName, string password)
      {
         var isIpAddress = IPAddress.TryParse(systemAddress, out var ipAddress);

         var hostString = isIpAddress ? string.Empty : systemAddress;
         var ipString = ipAddress?.ToString();
         return new SystemCredentials(hostString, ipString, userName, password);
      }

      /// <summary>
      /// Asks the minion manager about the system behind the credentials and maps the answer to a
      /// stored or new record. Service errors become RegistrationException subtypes.
      /// ObjectDisposedException becomes a cancellation only when this manager is disposed;
      /// otherwise it is rethrown.
      /// </summary>
      private async Task<IRemoteSystem> GetSystemToRegisterAsync(SystemCredentials credentials)
      {
         try
         {
            var discoveredSystem = await _minionManager.GetSystemInformationAsync(credentials).ConfigureAwait(false);
            // Runs under the lock inside FindOrCreateSystemFromInformation; the support check
            // below is done outside it.
            var systemToRegister = FindOrCreateSystemFromInformation(discoveredSystem);
            if (!SystemIsSupported(systemToRegister))
            {
               throw new RegistrationException(LocalizedStrings.RegistrationError_UnsupportedSystem);
            }

            return systemToRegister;
         }
         catch (SystemsManagementException e)
         {
            throw TranslateSystemsManagementExceptionToRegistrationException(e);
         }
         catch (ObjectDisposedException e)
         {
            if (IsDisposed)
            {
               // The inner exception is kept, so callers see a cancellation during shutdown with
               // its cause attached.
               throw new OperationCanceledException(null, e);
            }

            throw;
         }
      }

      /// <summary>
      /// Returns the registered record only when it is connected, then the stored discovery record,
      /// and otherwise a new record built from the information. A new record is not stored. A
      /// disconnected registered record is passed over, so RegisterSystemAsync goes on to register
      /// it again with the new credentials.
      /// </summary>
      private IRemoteSystem FindOrCreateSystemFromInformation(DiscoveredSystem discoveredSystem)
      {
         lock (_lock)
         {
            if (_registeredSystems.TryGetValue(discoveredSystem.MinionId, out var systemToRegister) && systemToRegister.IsConnected())
            {
               return systemToRegister;
            }

            if (_discoveredSystems.TryGetValue(discoveredSystem.MinionId, out systemToRegister))
            {
               return systemToRegister;
            }
         }

         return new SkylineRemoteSystem(discoveredSystem);
      }

      /// <summary>
      /// Deduplicates by minion ID under the lock. Only the caller that creates the completion
      /// source starts the register call and the timeout watcher, and later callers share its task.
      /// Both started tasks are fire-and-forget, so their outcome reaches callers only through the
      /// completion source.
      /// </summary>
      private Task<IRemoteSystem> RegisterMinionAndWaitForUpdateAsync(string minionId, SystemCredentials credentials)
      {
         var isUnderRegistration = false;
         TaskCompletionSource<IRemoteSystem> registration;
         lock (_lock)
         {
            if (!_pendingRegistrations.TryGetValue(minionId, out registration))
            {
               registration = new TaskCompletionSource<IRemoteSystem>();
               _pendingRegistrations[minionId] = registration;
               isUnderRegistration = true;
            }
         }

         if (isUnderRegistration)
         {
            // A register call that succeeds does not complete the task; success arrives later
            // through HandleMinionUpdatedAsync and UpdatePendingRegistrationForNewConnection.
            AsyncHelpers.IgnoreAwait(RegisterMinionWithTimeoutAsync(minionId, credentials, registration));
            AsyncHelpers.IgnoreAwait(StopRegistrationAfterTimeoutAsync(minionId, registration));
         }

         return registration.Task;
      }

      /// <summary>
      /// Only failures settle the registration here. Each failure removes the pending entry and
      /// sets the exception under the lock, and TrySetException leaves alone a source that a
      /// timeout or an update already settled.
      /// </summary>
      private async Task RegisterMinionWithTimeoutAsync(string minionId, SystemCredentials credentials, TaskCompletionSource<IRemoteSystem> registration)
      {
         try
         {
            await _minionManager.RegisterMinionAsync(credentials).ConfigureAwait(false);
         }
         catch (SystemsManagementException e)
         {
            lock (_lock)
            {
               _pendingRegistrations.Remove(minionId);
               var registrationException = TranslateSystemsManagementExceptionToRegistrationException(e);
               registration.TrySetException(registrationException);
            }
         }
         catch (ObjectDisposedException e)
         {
            lock (_lock)
            {
               _pendingRegistrations.Remove(minionId);
               // Same rule as in GetSystemToRegisterAsync: a disposal of this manager becomes a
               // cancellation, and any other ObjectDisposedException passes through as-is.
               var exception = IsDisposed ? new OperationCanceledException(null, e) : (Exception)e;
               registration.TrySetException(exception);
            }
         }
      }

      private async Task StopRegistrationAfterTimeoutAsync(string minionId, TaskCompletionSource<IRemoteSystem> registration)
      {
         // On timeout, just clean up the TaskCompletionSource. We don't want to try to unregister the minion here, because we'll see
         // the results of that registration after it's gone (i.e. the callback must handle the unregister case). This allows us to 
         // fail independently from the unregister call.
         // E.g. if the timeout is 2 minutes and the registration takes 3 minutes, the system would show as OnLine when the registration
         // finishes, we'd see the callback for that and update the UI even though the task has already failed back to the caller.
         var timeoutCancellation = new CancellationTokenSource();
         var timeoutTask = Task.Delay(RegistrationTimeout, timeoutCancellation.Token);

         // Ends when the registration settles by success, failure or another path, or when
         // RegistrationTimeout passes, whichever comes first.
         var firstTask = await Task.WhenAny(timeoutTask, registration.Task).ConfigureAwait(false);
         // WhenAny returns the task that finished, so a reference comparison tells which one won.
         if (firstTask == timeoutTask)
         {
            lock (_lock)
            {
               _pendingRegistrations.Remove(minionId);
               var exception = new RegistrationException(LocalizedStrings.RegistrationError_RegistrationTimeout);
               // TrySetException tolerates a success that settled the source after WhenAny
               // returned.
               registration.TrySetException(exception);
            }
         }
         else
         {
            // if the registration finished first, then cancel the the pending delay so we don't get warnings of a pending item
            timeoutCancellation.Cancel();
         }
      }

      /// <summary>
      /// Duplicates are allowed, and each copy runs once per unregistration;
      /// RemovePreUnregistrationCallback removes only the first match.
      /// </summary>
      public void AddPreUnregistrationCallback(Func<IRemoteSystem, Task> callback)
      {
         lock (_lock)
         {
            _unregistrationCallbacks.Add(callback);
         }
      }

      public void RemovePreUnregistrationCallback(Func<IRemoteSystem, Task> callback)
      {
         lock (_lock)
         {
            _unregistrationCallbacks.Remove(callback);
         }
      }

      /// <summary>
      /// Unregisters by the record's persistent ID; the record's other fields are not used.
      /// </summary>
      public Task UnregisterSystemAsync(IRemoteSystem system)
      {
         return UnregisterSystemAsync(system.PersistentSystemId);
      }

      /// <summary>
      /// Requires Initialized. An ID that is not registered returns without running callbacks.
      /// Callbacks are started under the lock but awaited after it is released, and if any of them
      /// faults, WhenAll throws before the unregister call is made. On success the registered
      /// record is dropped, and the ID is republished, so a discovery record may stay listed.
      /// </summary>
      public async Task UnregisterSystemAsync(string persistentSystemId)
      {
         ThrowIfNotInitialized();

         var tasks = new List<Task>();
         lock (_lock)
         {
            if (!_registeredSystems.TryGetValue(persistentSystemId, out var system))
            {
               return;
            }

            foreach (var callback in _unregistrationCallbacks)
            {
               // Each callback's synchronous part runs while the lock is held, so a callback must
               // not wait on work that needs this lock.
               tasks.Add(callback.Invoke(system));
            }
         }

         await Task.WhenAll(tasks).ConfigureAwait(false);

         try
         {
            await _minionManager.UnregisterMinionAsync(persistentSystemId, true).ConfigureAwait(false);
            lock (_lock)
            {
               // HandleUnregistrationCompletedAsync may already have removed the ID; the bool
               // result stops a second republish.
               if (_registeredSystems.Remove(persistentSystemId))
               {
                  UpdateRemoteSystemWithId(persistentSystemId);
               }
            }
         }
         catch (SystemsManagementException sme)
         {
            throw new RegistrationException(LocalizedStrings.UnregistrationError_UnregistrationFailed, sme);
         }
         catch (ObjectDisposedException e)
         {
            if (IsDisposed)
            {
               throw new OperationCanceledException(null, e);
            }

            throw;
         }
      }

      /// <summary>
      /// Maps InvalidCredentials and CouldNotJoinSalt to specific RegistrationException subtypes;
      /// every other code gets the general registration-failed message. The original exception is
      /// kept as the inner exception.
      /// </summary>
      private RegistrationException TranslateSystemsManagementExceptionToRegistrationException(SystemsManagementException e)
      {
         switch (e.ErrorCode)
         {
            case ErrorCode.InvalidCredentials:
               return new InvalidCredentialsRegistrationException(LocalizedStrings.RegistrationError_InvalidCredentials, e);

            case ErrorCode.CouldNotJoinSalt:
               return new InvalidTargetRegistrationException(LocalizedStrings.RegistrationError_CouldNotReachTarget, e);

            default:
               return new RegistrationException(LocalizedStrings.RegistrationError_RegistrationFailed, e);
         }
      }

      /// <summary>
      /// Checks disposal first, so a disposed manager throws ObjectDisposedException rather than
      /// the initialization error.
      /// </summary>
      private void ThrowIfNotInitialized()
      {
         ThrowIfDisposed();

         if (InitializationState != RemoteSystemsManagerState.Initialized)
         {
            throw new RegistrationException(LocalizedStrings.RemoteSystemsManager_InitializeFailed);
         }
      }

      #region Update Handlers

      /// <summary>
      /// Each ID that was registered is dropped and republished; its discovery record, if present,
      /// keeps it listed as discovered.
      /// </summary>
      public Task HandleUnregistrationCompletedAsync(IReadOnlyCollection<string> minionIds, ErrorCode statusCode)
      {
         lock (_lock)
         {
            foreach (var minionId in minionIds)
            {
               if (_registeredSystems.Remove(minionId))
               {
                  UpdateRemoteSystemWithId(minionId);
               }
            }
         }
         return Task.CompletedTask;
      }

      /// <summary>
      /// Added and changed systems are handled the same way: each is rebuilt and stored when
      /// supported. When it is unsupported, any older record is dropped, and the ID is republished
      /// only if one was removed. Removed IDs are always republished, so a system that is still
      /// registered stays listed.
      /// </summary>
      public Task HandleDiscoveredSystemsChangedAsync(
         IReadOnlyCollection<DiscoveredSystem> addedSystems,
         IReadOnlyCollection<DiscoveredSystem> changedSystems,
         IReadOnlyCollection<string> removedSystems)
      {
         lock (_lock)
         {
            foreach (var addedItem in addedSystems.Concat(changedSystems))
            {
               var system = new SkylineRemoteSystem(addedItem);

               bool updatedListing;
               if (SystemIsSupported(system))
               {
                  _discoveredSystems[addedItem.MinionId] = system;
                  updatedListing = true;
               }
               else
               {
                  updatedListing = _discoveredSystems.Remove(addedItem.MinionId);
               }

               if (updatedListing)
               {
                  UpdateRemoteSystemWithId(addedItem.MinionId);
               }
            }

            foreach (var removedItemMinionId in removedSystems)
            {
               _discoveredSystems.Remove(removedItemMinionId);
               // Republishing here leaves a registered record listed without discovery's details.
               UpdateRemoteSystemWithId(removedItemMinionId);
            }
         }
         return Task.CompletedTask;
      }

      /// <summary>
      /// Fetches the current minion outside the lock, then applies it under the lock. A new minion
      /// becomes registered once it carries full information. An update for a known minion is
      /// dropped if its timestamp is not newer than the stored one, and otherwise refreshes the
      /// record. The finally block hands the outcome to any pending registration on every path.
      /// </summary>
      public async Task HandleMinionUpdatedAsync(string minionId, IReadOnlyCollection<UpdatableMinionProperty> propertiesUpdated)
      {
         SkylineRemoteSystem newlyConnectedSystem = null;
         string newConnectionErrorMessage = null;

         try
         {
            var updatedSystem = await _minionManager.GetMinionAsync(minionId).ConfigureAwait(false);
            if (updatedSystem == null)
            {
               // Thrown so the catch below treats a missing minion like any other service error.
               throw new SystemsManagementException(ErrorCode.SystemNotFound, "Could not find system " + minionId);
            }

            lock (_lock)
            {
               // A complete, supported minion becomes registered and is offered to any pending
               // registration whatever its connection state.
               // UpdatePendingRegistrationForNewConnection then settles it only if the system is
               // connected or there is an error message.
               if (!_registeredSystems.TryGetValue(minionId, out _))
               {
                  if (MinionStateSupported(updatedSystem))
                  {
                     var registeredSystem = new SkylineRemoteSystem(updatedSystem);
                     if (SystemIsSupported(registeredSystem))
                     {
                        _registeredSystems[minionId] = registeredSystem;
                        newlyConnectedSystem = registeredSystem;
                     }
                     else
                     {
                        newConnectionErrorMessage = LocalizedStrings.RegistrationError_UnsupportedSystem;
                     }
                  }
                  else if (MinionConnectionChangedToState(updatedSystem, propertiesUpdated, ConnectionState.Failed))
                  {
                     newConnectionErrorMessage = LocalizedStrings.RegistrationError_UpdateFailed;
                  }
               }
               else if (propertiesUpdated.Any())
               {
                  var lastUpdateSeen = _registeredSystems[minionId].LastUpdated;
                  var latestUpdate = updatedSystem.LastUpdatedTimeStamp;
                  // Example: if the stored LastUpdated equals the incoming timestamp, the update
                  // is stale and the method returns. That return skips the republish, and the
                  // finally block then runs with no system and no message, which does nothing.
                  var isUpdateStale = lastUpdateSeen >= latestUpdate;
                  if (isUpdateStale)
                  {
                     // Saw a callback out of order for this system. Wait to see the latest update.
                     return;
                  }

                  // The stored record is refreshed only from a minion that carries all required
                  // information; otherwise the last complete record stays.
                  if (MinionStateSupported(updatedSystem))
                  {
                     _registeredSystems[minionId] = new SkylineRemoteSystem(updatedSystem);
                  }

                  // When the connection changes to OnLine or Failed, a complete minion offers the
                  // freshly stored record to the pending registration. An incomplete one settles
                  // it with the update-failed message.
                  if (MinionConnectionChangedToState(updatedSystem, propertiesUpdated, ConnectionState.OnLine, ConnectionState.Failed))
                  {
                     if (MinionStateSupported(updatedSystem))
                     {
                        newlyConnectedSystem = _registeredSystems[minionId];
                     }
                     else
                     {
                        newConnectionErrorMessage = LocalizedStrings.RegistrationError_UpdateFailed;
                     }
                  }
               }

               // Republishes on every path that reaches here, so the listed entry reflects the
               // dictionaries just changed.
               UpdateRemoteSystemWithId(minionId);
            }
         }
         catch (SystemsManagementException)
         {
            // The exception is swallowed. The message is set before returning so the finally block
            // fails any pending registration with it.
            newConnectionErrorMessage = LocalizedStrings.RegistrationError_UpdateFailed;
            return;
         }
         finally
         {
            // Called after the lock is released; it takes the lock itself.
            UpdatePendingRegistrationForNewConnection(minionId, newlyConnectedSystem, newConnectionErrorMessage);
         }
      }

      /// <summary>
      /// True only when ConnectionInformation is among the updated properties and the minion's
      /// current state is one of the given states. Example: an update listing ConnectionInformation
      /// with state Failed matches (OnLine, Failed); the same state with only other properties
      /// listed does not.
      /// </summary>
      private bool MinionConnectionChangedToState(
         SmsMinion minion,
         IEnumerable<UpdatableMinionProperty> updatedProperties,
         params ConnectionState[] states)
      {
         Log.AssertIsNotNull(2717953368, minion, "The minion should not be null.");

         return updatedProperties.Any(p => p == UpdatableMinionProperty.ConnectionInformation)
            && minion.ConnectionInformation != null
            && states.Contains(minion.ConnectionInformation.State);
      }
      #endregion

      #region Minion Initialization
      /// <summary>
      /// Returns early when the system is not connected and there is no message. Otherwise a
      /// pending entry for the ID is removed and settled: with the system when one is given, or
      /// with a RegistrationException carrying the message. If no entry is pending, nothing
      /// happens.
      /// </summary>
      private void UpdatePendingRegistrationForNewConnection(string minionId, SkylineRemoteSystem newlyConnectedSystem, string connectionErrorMessage)
      {
         if (!newlyConnectedSystem.IsConnected()
            && string.IsNullOrEmpty(connectionErrorMessage))
         {
            // nothing to do, system is still disconnected
            return;
         }

         lock (_lock)
         {
            if (_pendingRegistrations.TryGetValue(minionId, out var registration))
            {
               _pendingRegistrations.Remove(minionId);

               if (newlyConnectedSystem != null)
               {
                  registration.TrySetResult(newlyConnectedSystem);
               }
               else
               {
                  registration.TrySetException(new RegistrationException(connectionErrorMessage));
               }
            }
         }
      }
      #endregion

      #region Ping System

      /// <summary>
      /// Resolves an address to a record without registering it; it throws if the manager is not
      /// Initialized.
      /// </summary>
      public Task<IRemoteSystem> PingSystemAsync(string systemAddress, string userName, string password)
      {
         var credentials = GenerateSystemCredentials(systemAddress, userName, password);
         return PingSystemAsync(credentials);
      }

      /// <summary>
      /// ThrowIfNotInitialized runs when the caller invokes this, so a manager that is not ready
      /// throws here instead of returning a faulted task.
      /// </summary>
      private Task<IRemoteSystem> PingSystemAsync(SystemCredentials credentials)
      {
         ThrowIfNotInitialized();
         return GetSystemToRegisterAsync(credentials);
      }

      #endregion

      #region Suppress State Changes

      /// <summary>
      /// Only a registered ID can be suppressed; for any other ID, null is returned and nothing is
      /// frozen. Disposing the result removes the snapshot and republishes with a forced
      /// notification, so bound views refresh even if no field changed.
      /// </summary>
      public IDisposable SuppressStateChangesForSystem(string persistentSystemId)
      {
         lock (_lock)
         {
            if (!_registeredSystems.TryGetValue(persistentSystemId, out var system))
            {
               return null;
            }

            _systemsWithSuppressedChanges[persistentSystemId] = system;
         }

         return new DisposeAction(() =>
         {
            lock (_lock)
            {
               _systemsWithSuppressedChanges.Remove(persistentSystemId);
               UpdateRemoteSystemWithId(persistentSystemId, true);
            }
         });
      }

      #endregion

      #region Await System Connected

      /// <summary>
      /// Polls every 100 ms. It returns once the ID is no longer registered or its record is
      /// connected, so an unknown ID returns at once. A cancelled token ends the loop and throws
      /// OperationCanceledException.
      /// </summary>
      public async Task WaitUntilSystemConnectedAsync(string persistentSystemId, CancellationToken token)
      {
         while (!token.IsCancellationRequested)
         {
            lock (_lock)
            {
               if (!_registeredSystems.TryGetValue(persistentSystemId, out var system) || system.IsConnected())
               {
                  break;
               }
            }

            try
            {
               // The disposable action created in SuppressStateChangesForSystem executes on the calling thread
               // Await a task on a background thread to avoid locking up the UI thread while suppressing
               await Task.Delay(100, token).ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
               // Completed or Cancelled
            }
         }

         // Reached after a normal break as well, but it throws only if the token was cancelled.
         token.ThrowIfCancellationRequested();
      }

      #endregion

      #region Ephemeral Systems

      /// <summary>
      /// Lists a system that exists only in this process, such as an opened technical support
      /// report, so it can be found by its persistent ID. The manager owns it from here on and
      /// disposes it when its connection is lost or the manager is disposed.
      /// </summary>
      public void RegisterEphemeralSystem(IRemoteSystem remoteSystem)
      {
         // IDs known to the service are rejected, so the dictionaries and ephemeral entries never
         // describe the same system.
         lock (_lock)
         {
            // An ID the management service knows belongs to a real system, not an ephemeral one.
            if (_registeredSystems.ContainsKey(remoteSystem.PersistentSystemId)
               || _discoveredSystems.ContainsKey(remoteSystem.PersistentSystemId))
            {
               throw new ArgumentException("The system is not an ephemeral system.", nameof(remoteSystem));
            }

            _ephemeralSystems[remoteSystem.PersistentSystemId] = remoteSystem;
            RemoteSystems.Add(remoteSystem);
         }
      }

      /// <summary>
      /// An ephemeral system cannot reconnect, so it is removed from the list and disposed. For
      /// other systems the service reports the connection state itself, so the listed record is
      /// refreshed.
      /// </summary>
      public Task NotifyConnectionLostAsync(string persistentSystemId)
      {
         IRemoteSystem lostSystem;
         lock (_lock)
         {
            // A non-ephemeral ID is republished with a forced notification, so listeners refresh
            // from the current dictionaries.
            if (!_ephemeralSystems.Remove(persistentSystemId, out lostSystem))
            {
               UpdateRemoteSystemWithId(persistentSystemId, true);
               return Task.CompletedTask;
            }

            // Removed under the lock, but disposed after the lock is released.
            RemoteSystems.Remove(lostSystem);
         }

         (lostSystem as IDisposable)?.Dispose();
         return Task.CompletedTask;
      }

      #endregion

      private static string GetMasterDisplayName(string commaSeparatedMasters)
      {
         commaSeparatedMasters = commaSeparatedMasters ?? string.Empty;

         // Multiple masters are serialized as a CSV string by the minion mananger for IPC
         return GetMasterDisplayName(commaSeparatedMasters.Split(','));
      }

      /// <summary>
      /// A string is wrapped as one address and is not split on commas. An ArrayList is read as
      /// strings, and any other value gives an empty name.
      /// </summary>
      private static string GetMasterDisplayName(object grainsMasterObject)
      {
         string[] masterAddresses = null;

         if (grainsMasterObject is string s)
         {
            masterAddresses = new[] {s};
         }
         else if (grainsMasterObject is ArrayList arrayList)
         {
            // if its hostname/URL it will be deserialized as a string, if its an IP it will be an ArrayList<string>
            masterAddresses = arrayList.Cast<string>().ToArray();
         }

         if (masterAddresses != null)
         {
            return GetMasterDisplayName(masterAddresses);
         }

         return string.Empty;
      }

      // Shortname is parsed for the user facing name so the first part of the host name is displayed instead of the full address
      private static string GetMasterDisplayName(string[] masterAddresses)
      {
         var firstMasterName = masterAddresses.FirstOrDefault(x => !IPAddress.TryParse(x, out var unusedIp));
         if (firstMasterName != null)
         {
            return firstMasterName.Split('.').FirstOrDefault();
         }

         // If there's no name master it's just the first IP
         return masterAddresses.FirstOrDefault();
      }

      /// <summary>
      /// Converts from salt grains os_family and cpuarch to a user visible name.
      ///
      /// https://docs.saltstack.com/en/latest/ref/modules/all/salt.modules.grains.html#salt.modules.grains.Minion
      /// https://docs.saltstack.com/en/latest/topics/targeting/grains.html#targeting-grains
      /// </summary>
      internal static string ParseOperatingSystemArchitecture(string family, string architecture)
      {
         // Only the listed family and architecture pairs get a label; any other pair, including
         // null values, gives an empty string.
         if (architecture == MinionManagerConstants.CpuArchitecture64bit32bit || architecture == MinionManagerConstants.CpuArchitecture64bit)
         {
            if (family == MinionManagerConstants.OperatingSystemFamilyWindows)
            {
               return "Windows x64";
            }

            if (family == MinionManagerConstants.OperatingSystemFamilyLinuxRealTime)
            {
               return "NI-Linux x64";
            }
         }
         else if (architecture == MinionManagerConstants.CpuArchitectureArmV7 && family == MinionManagerConstants.OperatingSystemFamilyLinuxRealTime)
         {
            return "Linux-ARMv7";
         }

         return string.Empty;
      }

      /// <summary>
      /// Record exposed in RemoteSystems, built from a discovery entry, from a minion, or by
      /// merging a discovery record with a registered one. Its registration, connection, master, ID
      /// and timestamp are fixed after construction.
      /// </summary>
      private class SkylineRemoteSystem : IRemoteSystem, IRemoteSystemWithExtendedState
      {
         /// <summary>
         /// Builds a record from discovery data alone: connection state is Unknown, and the
         /// registration state comes only from whether a master is set.
         /// </summary>
         public SkylineRemoteSystem(DiscoveredSystem system)
         {
            HostName = system.Hostname;
            IPAddresses = ParseAddresses(system.IPAddresses);
            UserComment = system.Comments;
            ProductId = system.ModelNumber;
            ProductName = system.ModelName;
            SerialNumber = system.SerialNumber;
            DeviceClass = system.DeviceClass;
            OperatingSystemArchitecture = ParseOperatingSystemArchitecture(system.OperatingSystemFamily, system.CpuArchitecture);
            VendorName = system.VendorName;
            RegisteredMaster = GetMasterDisplayName(system.Master);
            PersistentSystemId = system.MinionId;
            LastUpdated = system.LastUpdatedTimestamp;
            ConnectionState = RemoteSystemConnectionState.Unknown;
            // A discovered system with any master is taken as registered with some other host;
            // only minion records mark Registered.
            RegistrationState = string.IsNullOrEmpty(RegisteredMaster)
               ? RegistrationState.Discovered
               : RegistrationState.RegisteredToOtherSystem;
            // Kept so a merged record still carries discovery's own view of registration.
            DiscoveredRegistrationState = RegistrationState;
         }

         /// <summary>
         /// Descriptive fields and the timestamp come from the discovery record. Registration state
         /// comes from the registered record, and its connection state is kept only when that
         /// record says Registered.
         /// </summary>
         public SkylineRemoteSystem(SkylineRemoteSystem discoveredSystem, SkylineRemoteSystem registeredSystem)
         {
            HostName = discoveredSystem.HostName;
            IPAddresses = discoveredSystem.IPAddresses;
            UserComment = discoveredSystem.UserComment;
            ProductId = discoveredSystem.ProductId;
            ProductName = discoveredSystem.ProductName;
            SerialNumber = discoveredSystem.SerialNumber;
            DeviceClass = discoveredSystem.DeviceClass;
            OperatingSystemArchitecture = discoveredSystem.OperatingSystemArchitecture;
            VendorName = discoveredSystem.VendorName;
            RegisteredMaster = discoveredSystem.RegisteredMaster;
            PersistentSystemId = discoveredSystem.PersistentSystemId;
            LastUpdated = discoveredSystem.LastUpdated;
            DiscoveredRegistrationState = discoveredSystem.RegistrationState;

            RegistrationState = registeredSystem.RegistrationState;
            ConnectionState = RegistrationState == RegistrationState.Registered ? registeredSystem.ConnectionState : RemoteSystemConnectionState.Unknown;
         }

         /// <summary>
         /// Throws for minions that fail MinionStateSupported, so callers check first. Missing
         /// grains leave fields null, and PopulateSystemApiInformation fills in host name and
         /// comment from the system bag only where they are still null.
         /// </summary>
         public SkylineRemoteSystem(SmsMinion system)
         {
            if (!MinionStateSupported(system))
            {
               throw new InvalidOperationException("The remote system could not be added because it is missing required information.");
            }

            // A missing or null master leaves RegisteredMaster null, which IsIdenticalTo compares
            // like any other value.
            if (system.Grains.TryGetValue(MinionManagerConstants.MasterGrainsDataKey, out var masterObject)
               && masterObject != null)
            {
               RegisteredMaster = GetMasterDisplayName(masterObject);
            }

            if (system.Grains.TryGetValue(MinionManagerConstants.OperatingSystemFamilyGrainsDataKey, out var family)
               && system.Grains.TryGetValue(MinionManagerConstants.CpuArchitectureGrainsDataKey, out var architecture))
            {
               // Both grains are cast to string, so a value of another type throws
               // InvalidCastException.
               OperatingSystemArchitecture = ParseOperatingSystemArchitecture((string)family, (string)architecture);
            }

            if (system.Grains.TryGetValue(MinionManagerConstants.Ipv4AddressesGrainsDataKey, out var values))
            {
               // ParseAddresses is lazy; PopulateSystemApiInformation later copies the result into
               // a list, so the final IPAddresses is a list.
               IPAddresses = ParseAddresses(((ICollection)values).Cast<string>());
            }

            if (system.Grains.TryGetValue(MinionManagerConstants.HostnameGrainsDataKey, out var hostname))
            {
               HostName = (string)hostname;
            }

            if (system.Grains.TryGetValue(MinionManagerConstants.SystemCommentGrainsDataKey, out var comments))
            {
               UserComment = (string)comments;
            }

            RegistrationState = RegistrationState.Registered;
            ConnectionState = ConvertToRemoteSystemConnectionState(system.ConnectionInformation.State);
            PersistentSystemId = system.Id;
            LastUpdated = system.LastUpdatedTimeStamp;
            // Runs after the grains, so grain values for host name and comment take precedence
            // over the system bag.
            PopulateSystemApiInformation(system.BagsWithResourceUris);

            // Fixed to Discovered for minion records; only discovery records and merged ones take
            // it from discovery data.
            DiscoveredRegistrationState = RegistrationState.Discovered;
         }

         /// <summary>
         /// Negotiating and OffLine both map to Disconnected, which is the state that triggers the
         /// discovery merge in UpdateRemoteSystemWithId. Unlisted states map to Unknown.
         /// </summary>
         private RemoteSystemConnectionState ConvertToRemoteSystemConnectionState(ConnectionState minionState)
         {
            switch (minionState)
            {
               case NationalInstruments.SystemsManagement.ConnectionState.Negotiating:
               case NationalInstruments.SystemsManagement.ConnectionState.OffLine:
                  return RemoteSystemConnectionState.Disconnected;

               case NationalInstruments.SystemsManagement.ConnectionState.OnLine:
                  return RemoteSystemConnectionState.Connected;

               case NationalInstruments.SystemsManagement.ConnectionState.Failed:
                  return RemoteSystemConnectionState.ConnectionError;

               case NationalInstruments.SystemsManagement.ConnectionState.Connecting:
                  return RemoteSystemConnectionState.Connecting;

               default:
                  return RemoteSystemConnectionState.Unknown;
            }
         }

         public DateTime LastUpdated { get; }

         public string HostName { get; private set; }

         public IEnumerable<IPAddress> IPAddresses { get; private set; }

         public string UserComment { get; private set; }

         public int ProductId { get; private set; }

         public string ProductName { get; private set; }

         public string SerialNumber { get; private set; }

         public string DeviceClass { get; private set; }

         public string OperatingSystemArchitecture { get; private set; }

         public string VendorName { get; private set; }

         public RegistrationState RegistrationState { get; }

         public RemoteSystemConnectionState ConnectionState { get; }

         public string RegisteredMaster { get; }

         public string PersistentSystemId { get; }

         public RegistrationState DiscoveredRegistrationState { get; }

         private static IEnumerable<IPAddress> ParseAddresses(IEnumerable<string> addresses)
         {
            foreach (var address in addresses)
            {
               if (IPAddress.TryParse(address, out var ipAddress)
                  && !ipAddress.Equals(IPAddress.Loopback))
               {
                  yield return ipAddress;
               }
            }
         }

         private void PopulateSystemApiInformation(IEnumerable<PropertyBagWithResourceUri> bagsWithResourceUris)
         {
            // Uses the first bag with the system resource URI; MinionStateSupported ensures one
            // exists, but its Bag may still be null.
            var systemBag = bagsWithResourceUris.FirstOrDefault(bagWithUri => bagWithUri.ResourceUri == MinionManagerConstants.SystemBagResourceUri);
            if (systemBag?.Bag != null)
            {
               var propertyBag = systemBag.Bag;

               // Fills in only what the grains did not provide.
               if (HostName == null)
               {
                  HostName = (string)propertyBag.GetPropertyOrDefault(AttributeTag.DriverUserAlias0, string.Empty);
               }

               if (UserComment == null)
               {
                  UserComment = (string)propertyBag.GetPropertyOrDefault(AttributeTag.SystemUserComment, string.Empty);
               }

               // When a system bag exists, these fields are always overwritten from it, and absent
               // properties give 0 or an empty string.
               ProductId = (int)propertyBag.GetPropertyOrDefault(AttributeTag.ModelNumber, 0);
               ProductName = (string)propertyBag.GetPropertyOrDefault(AttributeTag.ModelName, string.Empty);
               SerialNumber = (string)propertyBag.GetPropertyOrDefault(AttributeTag.SerialNumber, string.Empty);
               DeviceClass = (string)propertyBag.GetPropertyOrDefault(AttributeTag.SystemDeviceClass, string.Empty);
               VendorName = (string)propertyBag.GetPropertyOrDefault(AttributeTag.VendorName, string.Empty);
            }

            // Add more ip addresses we got from system API that we didn't see from Grains
            var ipAddresses = IPAddresses?.ToList() ?? new List<IPAddress>();
            // Covers every bag with a network service, including the system bag, and skips bags
            // whose Bag is null.
            var pbisWithNetworking = bagsWithResourceUris.Where(
               x => x.Bag != null && x.Bag.HasService(ServiceType.Network));

            foreach (var bag in pbisWithNetworking)
            {
               // Address attributes are numbered from TcpIPv4Address0. With a count of 2, the loop
               // reads TcpIPv4Address0 and TcpIPv4Address0 + 1, and strings that do not parse are
               // skipped.
               for (var i = 0; i < (int)bag.Bag.GetPropertyOrDefault(NetworkAttribute.TcpIPv4AddressCount, 0); i++)
               {
                  if (IPAddress.TryParse(
                      (string)bag.Bag.GetPropertyOrDefault(NetworkAttribute.TcpIPv4Address0 + i, string.Empty),
                      out var ipAddress))
                  {
                     // Contains uses IPAddress equality, so an address already seen in the grains
                     // or in an earlier bag is not added twice.
                     if (!ipAddresses.Contains(ipAddress))
                        ipAddresses.Add(ipAddress);
                  }
               }
            }

            IPAddresses = ipAddresses;
         }

         /// <summary>
         /// UpdateRemoteSystemWithId uses this to skip needless replacements. LastUpdated and
         /// DiscoveredRegistrationState are not compared, so a change in the timestamp alone leaves
         /// the listed item in place.
         /// </summary>
         internal bool IsIdenticalTo(IRemoteSystem other)
         {
            if (other == this)
            {
               return true;
            }

            return other != null
               && HostName == other.HostName
               && IpAddressesMatch(IPAddresses, other.IPAddresses)
               && UserComment == other.UserComment
               && ProductId == other.ProductId
               && ProductName == other.ProductName
               && SerialNumber == other.SerialNumber
               && DeviceClass == other.DeviceClass
               && OperatingSystemArchitecture == other.OperatingSystemArchitecture
               && VendorName == other.VendorName
               && RegisteredMaster == other.RegisteredMaster
               && PersistentSystemId == other.PersistentSystemId
               && ConnectionState == other.ConnectionState
               && RegistrationState == other.RegistrationState;
         }

         /// <summary>
         /// Two null collections match and a single null does not; otherwise the comparison is left
         /// to UnorderedEquals.
         /// </summary>
         private static bool IpAddressesMatch(
            IEnumerable<IPAddress> collection1,
            IEnumerable<IPAddress> collection2)
         {
            if (collection1 == null && collection2 == null)
            {
               return true;
            }

            if (collection1 == null || collection2 == null)
            {
               return false;
            }

            return collection1.UnorderedEquals(collection2);
         }
      }
   }
}
