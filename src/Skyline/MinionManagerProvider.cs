/*
 * A single shared MEF part creates one MinionManager over the local systems manager and caches the
 * creation task. Every caller receives that same task. A failed attempt is retried only when the
 * caller requests it.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Foundation;
using NationalInstruments.Core;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    [Export(typeof(IMinionManagerProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [PartMetadata("ExcludedIfFeatureToggle", "RemoteManagement.FeatureToggle.UseSystemConfiguration")]
    [Preserve(AllMembers = true)]
    internal class MinionManagerProvider : Disposable, IMinionManagerProvider
    {
        private readonly SystemsManagerProvider _systemsManagerProvider;
        private readonly object _lock = new object();
        /// <summary>
        /// Null until the first call; afterward it holds the task that callers share.
        /// </summary>
        private Task<IMinionManager> _initializeTask;

        [ImportingConstructor]
        public MinionManagerProvider(SystemsManagerProvider systemsManagerProvider)
        {
            _systemsManagerProvider = systemsManagerProvider;
        }

        public Task<IMinionManager> InitializeLocalServerInstanceAsync(bool reinitializeIfFailed)
        {
            ThrowIfDisposed();
            // The lock makes concurrent first calls share one creation task instead of starting
            // several.
            lock (_lock)
            {
                // With a faulted task and reinitializeIfFailed false, the same faulted task is
                // returned again; with true, a new attempt starts. A canceled task is not faulted,
                // so it is never replaced.
                if (_initializeTask == null ||
                    (reinitializeIfFailed && _initializeTask.IsFaulted))
                {
                    _initializeTask = CreateMinionManagerAsync();
                }
                return _initializeTask;
            }
        }

        private async Task<IMinionManager> CreateMinionManagerAsync()
        {
            // The awaited systems manager comes from the provider's own initialization; any
            // exception it throws faults this task.
            var systemsManager = await _systemsManagerProvider.InitializeLocalServerInstanceAsync();
            return new MinionManager(systemsManager);
        }
    }
}
