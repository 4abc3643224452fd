// Stand-in for the host's SystemApiDiscoveryBackEndBase: the resource cache and deployment entry points of a discovery back end.
using System.Collections.Generic;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.SystemApi.SystemManagement
{
    public abstract class SystemApiDiscoveryBackEndBase : Disposable, IRemoteDiscoveryBackEnd, ISystemApiBackEnd
    {
        /// <summary>Gets the lock that guards the resource cache.</summary>
        protected object Lock { get; } = new object();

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
        public virtual T? ResolveResourceToData<T>(IDiscoveryResource resource)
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

        /// <summary>Turns an error code into text.</summary>
        protected virtual string ResolveErrorCodeToString(int errorCode) => errorCode.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
