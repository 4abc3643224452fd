// Stand-in for the host's SystemApiDiscoveryBackEndBase: the resource cache and deployment entry points
// of a discovery back end. The public Refresh/Create/Save/Remove members are the host's way in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public abstract class SystemApiDiscoveryBackEndBase : Disposable, IRemoteDiscoveryBackEnd, ISystemApiBackEnd
    {
        private readonly List<SystemApiResource> _resources = new List<SystemApiResource>();
        private readonly List<Task> _outstandingWork = new List<Task>();

        /// <summary>Gets the lock that guards the resource cache.</summary>
        protected object Lock { get; } = new object();

        /// <summary>Gets the resources found by the last refresh.</summary>
        public IReadOnlyList<SystemApiResource> Resources
        {
            get
            {
                lock (Lock)
                {
                    return _resources.ToList();
                }
            }
        }

        /// <inheritdoc />
        public IDiscoveryResource SystemResource
        {
            get
            {
                lock (Lock)
                {
                    return _resources.FirstOrDefault(r => r.ResourceId == "system");
                }
            }
        }

        /// <summary>Gets the persistent id of the system this back end serves.</summary>
        public abstract string PersistentSystemId { get; }

        /// <summary>Initializes the back end for a remote system.</summary>
        public abstract Task InitializeAsync(IRemoteSystem remoteSystem);

        /// <summary>Runs before the system is unregistered.</summary>
        public virtual Task PreUnregisterAsync() => Task.CompletedTask;

        /// <summary>Searches the system for its resources.</summary>
        protected abstract Task<IEnumerable<SystemApiResource>> SearchForResourcesAsync();

        /// <summary>Gets every cached resource.</summary>
        protected abstract IEnumerable<SystemApiResource> AllCachedResources { get; }

        /// <summary>Refreshes one resource.</summary>
        public abstract Task RefreshResourceAsync(IDiscoveryResource resource);

        /// <summary>Resolves a resource to data of the given type.</summary>
        public virtual T ResolveResourceToData<T>(IDiscoveryResource resource)
            where T : class
        {
            return resource as T;
        }

        /// <summary>Creates an item on the system.</summary>
        protected abstract Task<SystemApiCreationDeploymentResult> CreateItemAsync(PropertyBag bagToCreate);

        /// <summary>Saves an item on the system.</summary>
        protected abstract Task<DeploymentResult> SaveItemAsync(SystemApiResource resourceToSave, PropertyBag bagToSave);

        /// <summary>Removes an item from the system.</summary>
        protected abstract Task<DeploymentResult> RemoveItemAsync(SystemApiResource resourceToRemove, DeleteMode mode);

        /// <summary>Resets a device.</summary>
        public abstract Task<DeploymentResult> ExecuteDeviceResetAsync(IDiscoveryResource resource, ResetMode mode);

        /// <summary>Self-tests a device.</summary>
        public abstract Task<DeploymentResult> ExecuteSelfTestAsync(IDiscoveryResource resource, SelfTestMode mode);

        /// <summary>Self-calibrates a device.</summary>
        public abstract Task<DeploymentResult> ExecuteSelfCalibrationAsync(IDiscoveryResource resource);

        /// <summary>Reads the given attributes of a resource.</summary>
        public abstract Task<IReadOnlyPropertyBag> ExecutePopulateRefreshAsync(IDiscoveryResource resource, IEnumerable<AttributeTag> tagsToPopulate);

        /// <summary>Restarts the system.</summary>
        public abstract Task<DeploymentResult> ExecuteRestartAsync(IDiscoveryResource resource);

        /// <summary>The host's deployment of a new item.</summary>
        public Task<SystemApiCreationDeploymentResult> CreateAsync(PropertyBag bagToCreate) => CreateItemAsync(bagToCreate);

        /// <summary>The host's deployment of a changed item.</summary>
        public Task<DeploymentResult> SaveAsync(SystemApiResource resourceToSave, PropertyBag bagToSave) => SaveItemAsync(resourceToSave, bagToSave);

        /// <summary>The host's deployment of a removed item.</summary>
        public Task<DeploymentResult> RemoveAsync(SystemApiResource resourceToRemove, DeleteMode mode) => RemoveItemAsync(resourceToRemove, mode);

        /// <summary>Searches the system again and updates the cache.</summary>
        public Task RefreshAsync()
        {
            var refresh = RefreshCoreAsync();
            lock (Lock)
            {
                _outstandingWork.RemoveAll(t => t.IsCompleted);
                _outstandingWork.Add(refresh);
            }
            return refresh;
        }

        private async Task RefreshCoreAsync()
        {
            var found = (await SearchForResourcesAsync().ConfigureAwait(false)).ToList();
            lock (Lock)
            {
                var added = found.Where(f => _resources.All(r => r.ResourceId != f.ResourceId)).ToArray();
                var changed = found.Except(added).ToArray();
                var removed = _resources.Where(r => found.All(f => f.ResourceId != r.ResourceId)).ToArray();
                UpdateResources(added, changed, removed, Array.Empty<SystemApiResource>());
            }
        }

        /// <summary>Applies added, changed, removed and unchanged resources to the cache.</summary>
        protected void UpdateResources(
            IEnumerable<SystemApiResource> added,
            IEnumerable<SystemApiResource> changed,
            IEnumerable<SystemApiResource> removed,
            IEnumerable<SystemApiResource> unchanged)
        {
            lock (Lock)
            {
                foreach (var resource in removed)
                {
                    _resources.RemoveAll(r => r.ResourceId == resource.ResourceId);
                }
                foreach (var resource in changed)
                {
                    var index = _resources.FindIndex(r => r.ResourceId == resource.ResourceId);
                    _resources.Insert(index < 0 ? _resources.Count : index, resource);
                    _resources.RemoveAll(r => r.ResourceId == resource.ResourceId && r != resource);
                }
                _resources.AddRange(added);
            }
        }

        /// <summary>Waits for refreshes still running.</summary>
        protected Task WaitForOutstandingWorkAsync()
        {
            lock (Lock)
            {
                return Task.WhenAll(_outstandingWork.ToList());
            }
        }

        /// <summary>Makes a deployment result from a status code, with the error text when no message is given.</summary>
        protected DeploymentResult ConvertToDeploymentResult(int statusCode, string message = null)
        {
            return new DeploymentResult(statusCode, message ?? GetSysApiResultMessage(statusCode, null));
        }

        /// <summary>Gets the message of a result: the detailed result, else the error text of a failure.</summary>
        protected string GetSysApiResultMessage(int statusCode, string detailedResult)
        {
            return !string.IsNullOrEmpty(detailedResult) ? detailedResult : statusCode < 0 ? ResolveErrorCodeToString(statusCode) : null;
        }

        /// <summary>Turns an error code into text.</summary>
        protected virtual string ResolveErrorCodeToString(int errorCode) => "Error " + errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
