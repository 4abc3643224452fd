/*
 * Shares one local systems manager through MEF, started lazily by an initialization task that runs
 * on a worker-priority scheduler from the prioritized scheduler manager. The created manager keeps
 * that scheduler for its own work. A lock guards the task field, so concurrent callers share one
 * attempt, and a faulted attempt is replaced on the next call. Disposal clears the task and the
 * instance, then releases both the local server instance and the scheduler manager, but only if
 * some attempt was started.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

using NationalInstruments.Core;
using NationalInstruments.Restricted.FeatureToggles;
using NationalInstruments.SystemsManagement;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    [Export(typeof(SystemsManagerProvider))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    [Foundation.Preserve(AllMembers = true)]
    internal class SystemsManagerProvider : Disposable
    {
        private readonly object _lock = new object();
        private Task<ISystemsManager> _initializeTask;
        private SystemsManager _systemsManagerInstance;

        /// <summary>
        /// Idempotent until disposed: the first call starts initialization and every later call
        /// gets back that same task, unless it faulted: then the call starts a new attempt.
        /// </summary>
        public Task<ISystemsManager> InitializeLocalServerInstanceAsync()
        {
            ThrowIfDisposed();
            lock (_lock)
            {
                if (_initializeTask == null || _initializeTask.IsFaulted)
                {
                    // The scheduler manager is held by one attempt at a time, so the one
                    // ReleaseManager call in disposal balances it.
                    if (_initializeTask != null)
                    {
                        PrioritizedTaskSchedulerManager.ReleaseManager();
                    }

                    var schedulerManager = PrioritizedTaskSchedulerManager.InitializeManager();
                    var taskScheduler = schedulerManager.GetTaskScheduler(AsyncTaskPriorityToken.WorkerNormal, nameof(InitializeLocalServerInstanceAsync));
                    // StartNew with this scheduler makes GetSystemsManager itself run on the
                    // worker-normal scheduler, and CancellationToken.None means the attempt cannot
                    // be cancelled.
                    _initializeTask = Task.Factory.StartNew(() => GetSystemsManager(taskScheduler), CancellationToken.None, TaskCreationOptions.None, taskScheduler);
                }

                return _initializeTask;
            }
        }

        /// <summary>
        /// Virtual so that a subclass can replace creation of the local server instance.
        /// </summary>
        protected virtual ISystemsManager GetSystemsManager(TaskScheduler scheduler)
        {
            _systemsManagerInstance = SystemsManager.InitializeLocalServerInstance();
            _systemsManagerInstance.TaskScheduler = scheduler;
            return _systemsManagerInstance;
        }

        protected virtual void ReleaseSystemsManager()
        {
            SystemsManager.ReleaseLocalServerInstance();
        }

        protected override void DisposeManagedResources()
        {
            lock (_lock)
            {
                // With no attempt started, InitializeManager was never called, so skipping here
                // keeps each ReleaseManager call paired with one InitializeManager call. A faulted
                // last attempt is still released.
                if (_initializeTask != null)
                {
                    _systemsManagerInstance = null;
                    _initializeTask = null;

                    ReleaseSystemsManager();
                    PrioritizedTaskSchedulerManager.ReleaseManager();
                }
            }
        }
    }
}
