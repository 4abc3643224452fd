/*
 * MinionManager passes each query and registration call straight to the ISystemsManager it was
 * built with. Its three events store subscribers on that systems manager rather than on this
 * object. AddAsyncObserver instead wraps an async observer in an adapter. The adapter subscribes
 * to the same three events and turns each raised event into a call on the observer. Disposing the
 * returned adapter removes those subscriptions, so the caller owns the subscription's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    internal sealed class MinionManager : IMinionManager
    {
        public MinionManager(ISystemsManager systemsManager)
        {
            SystemsManager = systemsManager;
        }

        /// <summary>
        /// Set once in the constructor; every member of this class reads it and none adds logic of
        /// its own.
        /// </summary>
        public ISystemsManager SystemsManager { get; }

        public Task<IEnumerable<Minion>> GetMinionsAsync()
        {
            return SystemsManager.GetMinionsAsync();
        }

        public Task<Minion> GetMinionAsync(string minionId)
        {
            return SystemsManager.GetMinionAsync(minionId);
        }

        public Task<IEnumerable<DiscoveredSystem>> GetDiscoveredSystemsAsync()
        {
            return SystemsManager.GetDiscoveredSystemsAsync();
        }

        public Task<DiscoveredSystem> GetSystemInformationAsync(SystemCredentials systemCredentials)
        {
            return SystemsManager.GetSystemInformationAsync(systemCredentials);
        }

        public Task<string> RegisterMinionAsync(SystemCredentials systemCredentials)
        {
            return SystemsManager.RegisterMinionAsync(systemCredentials);
        }

        public Task UnregisterMinionAsync(string minionId, bool force)
        {
            return SystemsManager.UnregisterMinionAsync(minionId, force);
        }

        public IDisposable AddAsyncObserver(IMinionManagerAsyncObserver observer)
        {
            // Checked here because the adapter would otherwise subscribe and then dereference a
            // null observer on the first event.
            Verifier.VerifyArgumentIsNotNull(observer, nameof(observer));
            // The returned IDisposable is the only handle for detaching; until it is disposed, the
            // systems manager's events keep the adapter and observer reachable.
            return new ObserverAdapter(SystemsManager, observer);
        }

        public event EventHandler<MinionUpdatedEventArgs> MinionUpdated
        {
            // Handlers added here land on the systems manager's event, so removing them through
            // either object has the same effect.
            add { SystemsManager.MinionUpdated += value; }
            remove { SystemsManager.MinionUpdated -= value; }
        }

        public event EventHandler<DiscoveredSystemsChangedEventArgs> DiscoveredSystemsChanged
        {
            add { SystemsManager.DiscoveredSystemsChanged += value; }
            remove { SystemsManager.DiscoveredSystemsChanged -= value; }
        }

        public event EventHandler<UnregistrationEventArgs> UnregistrationCompleted
        {
            add { SystemsManager.UnregistrationCompleted += value; }
            remove { SystemsManager.UnregistrationCompleted -= value; }
        }

        /// <summary>
        /// Bridges synchronous event callbacks to the observer's task-returning methods.
        /// </summary>
        private class ObserverAdapter : Disposable
        {
            private readonly ISystemsManager _systemsManager;
            private readonly IMinionManagerAsyncObserver _observer;

            public ObserverAdapter(ISystemsManager systemsManager, IMinionManagerAsyncObserver observer)
            {
                _systemsManager = systemsManager;
                _observer = observer;
                // Subscription happens in the constructor, so events raised by the systems manager
                // reach the observer as soon as construction finishes.
                _systemsManager.MinionUpdated += HandleMinionUpdated;
                _systemsManager.DiscoveredSystemsChanged += HandleDiscoveredSystemsChanged;
                _systemsManager.UnregistrationCompleted += HandleUnregistrationCompleted;
            }

            protected override void DisposeManagedResources()
            {
                // Removal uses the same instance method groups added in the constructor; delegates
                // with the same target and method compare equal, so each handler is detached.
                _systemsManager.MinionUpdated -= HandleMinionUpdated;
                _systemsManager.DiscoveredSystemsChanged -= HandleDiscoveredSystemsChanged;
                _systemsManager.UnregistrationCompleted -= HandleUnregistrationCompleted;
                base.DisposeManagedResources();
            }

            private void HandleMinionUpdated(object sender, MinionUpdatedEventArgs e)
            {
                // ToList materializes the event's collection at the moment the event is raised, so
                // the observer works on its own list; the returned task is passed to IgnoreAwait
                // instead of being awaited, so the event thread does not wait for the observer.
                _observer
                    .HandleMinionUpdatedAsync(e.MinionId, e.PropertiesUpdated.ToList())
                    .IgnoreAwait(nameof(HandleMinionUpdated));
            }

            private void HandleDiscoveredSystemsChanged(object sender, DiscoveredSystemsChangedEventArgs e)
            {
                // All three collections are copied before the call, each to a separate list.
                _observer
                    .HandleDiscoveredSystemsChangedAsync(e.AddedSystems.ToList(), e.ChangedSystems.ToList(), e.RemovedSystems.ToList())
                    .IgnoreAwait(nameof(HandleDiscoveredSystemsChanged));
            }

            private void HandleUnregistrationCompleted(object sender, UnregistrationEventArgs e)
            {
                _observer
                    .HandleUnregistrationCompletedAsync(e.MinionIds.ToList(), e.StatusCode)
                    .IgnoreAwait(nameof(HandleUnregistrationCompleted));
            }
        }
    }
}
