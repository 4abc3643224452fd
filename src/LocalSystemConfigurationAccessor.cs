/*
 * Provides a single shared session for the local system and uses it to read installed software, to
 * add or remove cached remote systems, and to turn error codes into messages. The session is
 * requested on first use under a lock, and that one task is then reused by every caller. Software
 * queries run as a named background activity inside the package manager's critical section and
 * convert each component into a Package, dropping components that cannot be converted. Disposal
 * disposes the session only when its creation task has completed successfully.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.PackageManagement;
using NationalInstruments.Remote.SystemManagement.Software;
using NationalInstruments.Restricted;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement
{
    /// <summary>
    /// Provides a means to access and modify the local software configuration.
    /// </summary>
    [Export(typeof(IErrorCodeResolver))]
    [Export(typeof(ILocalSoftwarePackageAccessor))]
    [Export(typeof(IRemoteSystemCacheManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class LocalSystemConfigurationAccessor : Disposable, IErrorCodeResolver, ILocalSoftwarePackageAccessor, IRemoteSystemCacheManager
    {
        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly IScheduledActivityManager _activityManager;
        private readonly IPackageManagerExclusiveAccess _packageManagerAccessor;

        /// <summary>
        /// Null until the first call to GetInitializedLocalSessionAsync; from then on it holds the
        /// same task, even a faulted one, so a failed creation is not retried.
        /// </summary>
        private Task<ISystemConfigurationSession> _localSessionInitializationTask;
        private readonly object _lock = new object();

        [ImportingConstructor]
        internal LocalSystemConfigurationAccessor(
            ISystemConfigurationSessionFactory sessionFactory,
            IScheduledActivityManager activityManager,
            IPackageManagerExclusiveAccess packageManagerAccessor)
        {
            _sessionFactory = sessionFactory;
            _activityManager = activityManager;
            _packageManagerAccessor = packageManagerAccessor;
        }

        public async Task AddOrUpdateCachedSystemAsync(ISystemConfigurationSession remoteSession)
        {
            // The cache methods exist only on the concrete SystemConfigurationSession, so both the
            // local session and the argument must be of that type or an ArgumentException is
            // thrown.
            if (!(await GetInitializedLocalSessionAsync() is SystemConfigurationSession localSession) || 
                !(remoteSession is SystemConfigurationSession remoteSessionImpl))
            {
                throw new ArgumentException($"Session passed should be of type {nameof(SystemConfigurationSession)}");
            }

            localSession.AddOrUpdateCachedSystem(remoteSessionImpl);
        }

        public async Task RemoveCachedSystemAsync(string targetName)
        {
            if (!(await GetInitializedLocalSessionAsync() is SystemConfigurationSession localSession))
            {
                throw new ArgumentException($"Session passed should be of type {nameof(SystemConfigurationSession)}");
            }
            localSession.RemoveCachedSystem(targetName);
        }

        /// <summary>
        /// Queries for the installed software packages using the session for the local system.
        /// </summary>
        public async Task<(InstalledSoftwareQueryStatus, IEnumerable<Package>)> GetInstalledSoftwarePackagesAsync()
        {
            try
            {
                var result = await _activityManager.RunBackgroundActivityAsync(
                    "Querying locally installed software packages",
                 async () =>
                 {
                     // The critical section is held while the session is created on the first call
                     // and while the components are read, and is released when the lambda ends.
                     using var _ = await _packageManagerAccessor.EnterPackageManagerCriticalSectionAsync();
                     // ConvertComponent returns null for components it cannot build, and
                     // WhereNotNull removes them, so the list holds only converted packages.
                     var components = (await (await GetInitializedLocalSessionAsync()).GetInstalledSoftwareComponentsAsync(ComponentTypeFilter.NonDriver)).Select(ConvertComponent)
                        .WhereNotNull()
                        .ToList();
                     return (InstalledSoftwareQueryStatus.Succeeded, components);
                 });

                return (result.Item1, result.Item2);
            }
            catch (SystemConfigurationException)
            {
                // Only a SystemConfigurationException that reaches here becomes a Failed status
                // with an empty list; any other exception propagates to the caller.
                return (InstalledSoftwareQueryStatus.Failed, Enumerable.Empty<Package>());
            }
        }

        private Task<ISystemConfigurationSession> GetInitializedLocalSessionAsync()
        {
            // The lock guards only the creation of the task; callers await outside it, so
            // concurrent first callers share a single session creation.
            lock (_lock)
            {
                if (_localSessionInitializationTask == null)
                {
                    _localSessionInitializationTask = InitializeLocalSessionAsync();
                }
            }
            return _localSessionInitializationTask;
        }

        private Task<ISystemConfigurationSession> InitializeLocalSessionAsync()
        {
            return _sessionFactory.CreateSystemSessionAsync(SimpleRemoteSystemAccessInformation.LocalSystem,
                CancellationToken.None);
        }

        public string ResolveErrorCodeToString(int errorCode)
        {
            // The int is cast to ErrorCode without a range check and wrapped in an exception only
            // so that its message can be read.
            return new SystemConfigurationException(null, (ErrorCode)errorCode).Message;
        }

        private Package? ConvertComponent(SoftwareComponent component)
        {
            Package? result = null;
            try
            {
                result = Package.CreateBuilder(
                        component.Id)
                    .WithPackageVersion(
                        component.Version)
                    .WithShortDescription(component.Title)
                    .WithLongDescription(component.Description)
                    .Build();
            }
            catch (ArgumentException exception)
            {
                // An ArgumentException from the builder, for example over an invalid id or
                // version, is logged and the method returns null instead of failing the whole
                // query.
                Log.ReportErrorInternal(errorCode: 0,
                    exception,
                    description: $"Could not create a package for component name:{component.Id}, version:{component.Version}");
            }
            return result;
        }

        protected override void DisposeManagedResources()
        {
            // A pending or faulted task is left alone, so disposal never waits on session creation
            // or rethrows its failure.
            if (_localSessionInitializationTask?.Status == TaskStatus.RanToCompletion)
            {
                _localSessionInitializationTask.GetImmediateResult()?.Dispose();
            }
            base.DisposeManagedResources();
        }
    }
}
