/*
 * Keeps a cached view of one registered remote system, built from its minion, and forwards
 * management operations on that system to an SMS execution module. InitializeAsync must run first.
 * It gets the minion manager, subscribes to its update event and records the system id that every
 * later execution-module call passes. SearchForResourcesAsync fetches the minion and, under the
 * base class Lock, replaces both the cached property bags and the installed-software snapshot.
 * AllCachedResources, ResolveResourceToData, SaveItemAsync and ExecutePopulateRefreshAsync read
 * that cache. Create, save, remove, reset, self-test, self-calibration, restart and populate calls
 * map execution-module status codes, SystemsManagementException and FormatException into
 * DeploymentResult values or null. Minion update events start a full or a software-only refresh
 * until PreUnregisterAsync sets the unregistered flag.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Foundation;
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemApi;
using NationalInstruments.PackageManagement;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemManagement;
using NationalInstruments.SystemManagement.Common;
using NationalInstruments.SystemsManagement;
using NationalInstruments.SystemsManagement.Sms;

namespace NationalInstruments.Remote.SystemManagement.Skyline
{
    /// <summary>
    /// Skyline System API back-end for discovery.
    /// </summary>
    [Export(typeof(IRemoteDiscoveryBackEnd))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Preserve(AllMembers = true)]
    [PartMetadata("ExcludedIfFeatureToggle", "RemoteManagement.FeatureToggle.UseSystemConfiguration")]
    internal class RemoteSystemApiDiscoveryBackEnd : SystemApiDiscoveryBackEndBase
    {
        // Only used for default deployment failures as the failure result is only exposed via public API methods.
#pragma warning disable CA1805 // False positive: The compiler interprets not being reference equal to null as initializing to a non-default value
        private static readonly DeploymentResult _failedDeploymentResult = new(-1, LocalizedStrings.SystemApiDiscoveryBackEnd_UnknownOperationError);
#pragma warning restore CA1805

        /// <summary>
        /// Used only by restart, to suppress state changes for the system while it reboots and to
        /// wait for it to reconnect.
        /// </summary>
        private readonly ISuppressRemoteSystemStateChange _stateChangeSuppressor;
        private readonly IMinionManagerProvider _minionManagerProvider;
        private readonly ISmsExecutionModule _executionModule;

        /// <summary>
        /// Set by InitializeAsync and cleared on dispose; the null-forgiving uses elsewhere rely on
        /// initialization having completed.
        /// </summary>
        private IMinionManager? _minionManager = null;
        /// <summary>
        /// Minion id of the remote system, passed to every execution-module call and compared with
        /// MinionUpdatedEventArgs.MinionId to filter update events.
        /// </summary>
        private string? _systemId = null;
        /// <summary>
        /// Once PreUnregisterAsync sets this, update events no longer start refreshes and
        /// ExecutePopulateRefreshAsync returns null; nothing resets it.
        /// </summary>
        private bool _isUnregistered = false;

        /// <summary>
        /// Cached bags from the last discovery, read and replaced only under Lock;
        /// SearchForResourcesAsync swaps in a whole new sequence instead of editing the old one.
        /// </summary>
        private IEnumerable<PropertyBagWithResourceUri> _bagsWithResourceUris = new List<PropertyBagWithResourceUri>();
        /// <summary>
        /// Snapshot returned for IRemoteSystemSoftware requests; starts empty and is replaced on
        /// each full or software-only refresh.
        /// </summary>
        private IRemoteSystemSoftware _installedSoftwareResult = RemoteSystemSoftware.Empty;


        #region Constructors

        /// <summary>
        /// The part is NonShared, so each import gets its own instance and therefore its own cache
        /// and minion subscription.
        /// </summary>
        [ImportingConstructor]
        public RemoteSystemApiDiscoveryBackEnd(ISuppressRemoteSystemStateChange stateChangeSuppressor, IMinionManagerProvider minionManagerProvider, ISmsExecutionModule executionModule)
        {
            _minionManagerProvider = minionManagerProvider;
            _executionModule = executionModule;
            _stateChangeSuppressor = stateChangeSuppressor;
        }

        #endregion

        /// <inheritdoc/>
        public override string PersistentSystemId => _systemId;

        /// <inheritdoc/>
        public override async Task InitializeAsync(IRemoteSystem remoteSystem)
        {
            // The registration check runs before any subscription, so a refused call leaves no
            // event handler to detach.
            if (remoteSystem.RegistrationState != RegistrationState.Registered)
            {
                // This state should not occur. If it does the remote system manager should be able to recover cleanly.
                throw new RemoteInitializationException("The remote system was not registered to the current system.");
            }

            // Only ObjectDisposedException is wrapped; any other failure from these calls
            // propagates unchanged.
            try
            {
                _minionManager = await _minionManagerProvider.InitializeLocalServerInstanceAsync(false);
                // The handler is attached before _systemId is set, so an event arriving in between
                // is compared against null and skipped for any non-null minion id.
                _minionManager.MinionUpdated += MinionManager_MinionUpdated;

                _systemId = remoteSystem.PersistentSystemId;
                await _executionModule.InitializeIfNeededAsync();
            }
            catch (ObjectDisposedException e)
            {
                throw new RemoteInitializationException("The remote system back end was disposed during initialization.", e);
            }
        }

        /// <inheritdoc/>
        public override Task PreUnregisterAsync()
        {
            // The flag is set before waiting, so update events raised while outstanding work
            // drains no longer start new refreshes.
            _isUnregistered = true;
            return WaitForOutstandingWorkAsync();
        }

        /// <inheritdoc/>
        protected override void DisposeManagedResources()
        {
            if (_minionManager != null)
            {
                // Detaching the handler removes this instance from the minion manager's event, so
                // later updates no longer reach a disposed back end.
                _minionManager.MinionUpdated -= MinionManager_MinionUpdated;
                _minionManager = null;
            }

            base.DisposeManagedResources();
        }

        #region Discovery

        /// <inheritdoc/>
        protected override async Task<IEnumerable<SystemApiResource>> SearchForResourcesAsync()
        {
            try
            {
                var minion = await _minionManager!.GetMinionAsync(_systemId!);

                // A missing minion returns an empty result but leaves the previous cache as it
                // was, as does the SystemsManagementException path below.
                if (minion == null)
                {
                    // Minion not found.
                    return Enumerable.Empty<SystemApiResource>();
                }

                // Bags and software are replaced together and the result is built inside the same
                // lock, so readers never see bags and software from different refreshes.
                lock (Lock)
                {
                    _bagsWithResourceUris = GetBagsWithResourceUrisFromMinion(minion);
                    _installedSoftwareResult = UpdateInstalledPackagesFromMinion(minion);
                    return AllCachedResources;
                }
            }
            catch (SystemsManagementException)
            {
                // Cannot get minion.
                return Enumerable.Empty<SystemApiResource>();
            }
        }

        /// <inheritdoc/>
        public override T? ResolveResourceToData<T>(IDiscoveryResource resource) where T : class
        {
            // Software data comes from the cached snapshot whatever resource is passed; every
            // other data type is resolved by the base class.
            if (typeof(T) == typeof(IRemoteSystemSoftware))
            {
                return _installedSoftwareResult as T;
            }

            return base.ResolveResourceToData<T>(resource);
        }

        private async Task RefreshOnlyInstalledPackagesAsync()
        {
            // Starting from Empty means a failed minion lookup clears the software snapshot
            // instead of keeping stale packages.
            var installedSoftwareResult = RemoteSystemSoftware.Empty;
            try
            {
                // Isolate effects of installing/uninstalling software to software only,
                // since Minion.BagsWithResourceUris may fail to refresh in degenerate cases (i.e. Skyline Manager service restarts)
                installedSoftwareResult = UpdateInstalledPackagesFromMinion(await _minionManager!.GetMinionAsync(_systemId!));
            }
            catch (SystemsManagementException e)
            {
                // Cannot get minion.
                Log.ReportErrorInternal(2549872133, e);
            }

            lock (Lock)
            {
                _installedSoftwareResult = installedSoftwareResult;
            }

            // Only the system resource is passed, as the single entry of the second array, and
            // only when the base exposes it as a SystemApiResource; the other three arrays stay
            // empty.
            if (SystemResource is SystemApiResource systemResource)
            {
                UpdateResources(Array.Empty<SystemApiResource>(), new[] { systemResource }, Array.Empty<SystemApiResource>(), Array.Empty<SystemApiResource>());
            }
        }

        private RemoteSystemSoftware UpdateInstalledPackagesFromMinion(Minion? minion)
        {
            // A null minion, or a minion without package data, gives the shared Empty snapshot.
            if (minion?.Packages == null)
            {
                return RemoteSystemSoftware.Empty;
            }

            // Each package's attributes are first copied into a case-insensitive dictionary, so
            // attribute keys match whatever their casing; non-string values become null through
            // the as cast. Hidden packages are then dropped and the rest become Package objects
            // keyed by package name.
            var remoteSoftware =
                minion
                .Packages
                .ToDictionary(p => p.Key, p => p.Value.ToDictionary(info => info.Key, info => info.Value as string, StringComparer.InvariantCultureIgnoreCase))
                .Where(PackageIsUserVisible)
                .ToDictionary(p => p.Key, BuildPackageFromAttributes);

            return new RemoteSystemSoftware(remoteSoftware);
        }

        private bool PackageIsUserVisible(KeyValuePair<string, Dictionary<string, string?>> package)
        {
            // A package is visible only when the attribute exists and GetDebianBooleanStringValue
            // accepts its value; a package without the attribute is hidden.
            return package.Value.TryGetValue(SoftwarePackageInfoKeys.UserVisible, out string? userVisible) &&
                NationalInstruments.PackageManagement.Package.GetDebianBooleanStringValue(userVisible);
        }
        private Package BuildPackageFromAttributes(KeyValuePair<string, Dictionary<string, string?>> package)
        {
            var attributes = package.Value;
            // The leading run of non-digit characters is stripped, so a version such as v2.1.0
            // becomes 2.1.0, while 2.1.0 stays unchanged.
            string packageVersion = Regex.Replace(GetPackageAttributeValue(attributes, SoftwarePackageInfoKeys.PackageVersion), @"^\D*", string.Empty);
            return Package.CreateBuilder(package.Key)
                          .WithDisplayName(GetPackageAttributeValue(attributes, SoftwarePackageInfoKeys.DisplayName))
                          .WithPackageVersion(packageVersion)
                          .WithDisplayVersion(GetPackageAttributeValue(attributes, SoftwarePackageInfoKeys.DisplayVersion))
                          .Build();
        }
        /// <summary>
        /// A missing attribute returns null, so the builder receives null for that field.
        /// </summary>
        private string GetPackageAttributeValue(Dictionary<string, string?> attributes, string attributeName)
        {
            // No such package or package doesn't have a value for requested attribute
            if (!attributes.TryGetValue(attributeName, out string? attributeValue))
            {
                return null!;
            }
            return attributeValue!;
        }

        /// <summary>
        /// Copies selected grain values onto the system bag in place, so the cached system resource
        /// carries host name, DNS name, comment, image title and version, and admin-password state.
        /// </summary>
        private IEnumerable<PropertyBagWithResourceUri> GetBagsWithResourceUrisFromMinion(Minion? minion)
        {
            var bagsWithResourceUri = minion.BagsWithResourceUris ?? Enumerable.Empty<PropertyBagWithResourceUri>();
            // Only the entry whose URI equals the system bag URI gets grain values; without such
            // an entry the bags are returned unchanged.
            var systemResourceBag = bagsWithResourceUri.FirstOrDefault(r => r.ResourceUri == MinionManagerConstants.SystemBagResourceUri)?.Bag;

            if (systemResourceBag == null)
            {
                return bagsWithResourceUri;
            }

            // Grain values are cast directly, so each of these grains must hold a string, and the
            // admin-password grain a bool; an absent grain leaves the existing bag property
            // untouched.
            if (minion.Grains.TryGetValue(MinionManagerConstants.HostnameGrainsDataKey, out object? hostName))
            {
                systemResourceBag.SetProperty(AttributeTag.DriverUserAlias0, (string)hostName);
            }

            if (minion.Grains.TryGetValue(MinionManagerConstants.FullDnsNameGrainsDataKey, out object? hostNameFqdn))
            {
                systemResourceBag.SetProperty(SystemAttribute.TcpFullDnsName, (string)hostNameFqdn);
            }

            if (minion.Grains.TryGetValue(MinionManagerConstants.SystemCommentGrainsDataKey, out object? computerDescription))
            {
                systemResourceBag.SetProperty(AttributeTag.SystemUserComment, (string)computerDescription);
            }

            if (minion.Grains.TryGetValue(MinionManagerConstants.SystemImageNameGrainsDataKey, out object? osImageTitle))
            {
                systemResourceBag.SetProperty(SystemAttribute.ImageTitle, (string)osImageTitle);
            }

            if (minion.Grains.TryGetValue(MinionManagerConstants.SystemImageVersionGrainsDataKey, out object? osImageVersion))
            {
                systemResourceBag.SetProperty(SystemAttribute.ImageVersion, (string)osImageVersion);
            }

            if (minion.Grains.TryGetValue(MinionManagerConstants.HasAdminPasswordGrainsDataKey, out object? isSuperUserPasswordSet))
            {
                systemResourceBag.SetProperty(SkylineResourceChangeService.HasAdminPasswordTag, (bool)isSuperUserPasswordSet);
            }

            return bagsWithResourceUri;
        }

        /// <inheritdoc/>
        protected override IEnumerable<SystemApiResource> AllCachedResources
        {
            get
            {
                lock (Lock)
                {
                    // A disposed back end or a null cache yields an empty sequence instead of
                    // stale resources.
                    if (IsDisposed || _bagsWithResourceUris == null)
                    {
                        return Enumerable.Empty<SystemApiResource>();
                    }

                    // ToList builds the wrapper list inside the lock, so callers enumerate a list
                    // that later cache swaps do not change.
                    return _bagsWithResourceUris
                            .Select(b => new SystemApiResource(b.ResourceUri, b.Bag))
                            .ToList();
                }
            }
        }

        /// <inheritdoc/>
        public override Task RefreshResourceAsync(IDiscoveryResource resource)
        {
            // A refresh of any single resource runs the full system refresh.
            return RefreshAsync();
        }
        #endregion Discovery

        #region Skyline Operations

        /// <inheritdoc/>
        protected override async Task<SystemApiCreationDeploymentResult> CreateItemAsync(PropertyBag bagToCreate)
        {
            try
            {
                // A driver prog name becomes a source instance id of the form //localhost/name.
                // For example, DriverA gives //localhost/DriverA, and a missing or empty name
                // gives an empty id.
                var driverProgname = (string)bagToCreate.GetPropertyOrDefault(AttributeTag.DriverProgName0, string.Empty);
                var sourceInstanceId = string.IsNullOrEmpty(driverProgname) ? string.Empty : $"//localhost/{driverProgname}";


                var result = await _executionModule.CreateResourceAsync(PersistentSystemId!, bagToCreate, sourceInstanceId, false, SystemManagementJobOptions.StandardTimeoutOption);
                int statusCode = (int)result.StatusCode;
                string resultMessage = GetSysApiResultMessage(statusCode, result.DetailedResult);
                // The first returned resource, if any, is wrapped as the created item; an empty
                // result list gives a result with no resource.
                var bagWithUri = result.Resources.FirstOrDefault();

                return new SystemApiCreationDeploymentResult(statusCode, resultMessage, bagWithUri != null ? new SystemApiResource(bagWithUri.ResourceUri, bagWithUri.Bag) : null);
            }
            catch (SystemsManagementException e)
            {
                var result = ConvertToDeploymentResult(e.ErrorCode);
                return new SystemApiCreationDeploymentResult(result.StatusCode, result.Message);
            }
            catch (FormatException e)
            {
                var result = ConvertToDeploymentResult(e);
                return new SystemApiCreationDeploymentResult(result.StatusCode, result.Message);
            }
        }

        /// <inheritdoc/>
        protected override async Task<DeploymentResult> SaveItemAsync(SystemApiResource resourceToSave, PropertyBag bagToSave)
        {
            List<PropertyBagWithResourceUri> bagsWithResourceUrisToSave;
            lock (Lock)
            {
                // A resource without an id fails at once with the shared result of status -1,
                // without contacting the system.
                if (string.IsNullOrEmpty(resourceToSave?.ResourceId))
                {
                    return _failedDeploymentResult;
                }

                // Make a copy of the source list so we can freely manipulate it.
                bagsWithResourceUrisToSave = _bagsWithResourceUris.ToList();
            }

            try
            {
                // The saved resource's old entry is removed by URI and the new bag is appended,
                // then the whole bag list for the system is sent in one call; an id not in the
                // cache is simply added.
                bagsWithResourceUrisToSave.RemoveWhere(bagWithUri => bagWithUri.ResourceUri == resourceToSave.ResourceId);
                var newBagWithUri = new PropertyBagWithResourceUri(bagToSave, resourceToSave.ResourceId);
                bagsWithResourceUrisToSave.Add(newBagWithUri);

                var result = await _executionModule.SaveSystemApiResourcesAsync(PersistentSystemId!, bagsWithResourceUrisToSave, SystemManagementJobOptions.StandardTimeoutOption);

                return ConvertToDeploymentResult(result.StatusCode, result.Message);
            }
            catch (SystemsManagementException e)
            {
                return ConvertToDeploymentResult(e.ErrorCode);
            }
            catch (FormatException e)
            {
                return ConvertToDeploymentResult(e);
            }
        }

        /// <inheritdoc/>
        protected override async Task<DeploymentResult> RemoveItemAsync(SystemApiResource resourceToRemove, DeleteMode mode)
        {
            try
            {
                // The caller's delete mode is passed through with the resource id, and the call's
                // detailed result becomes the message.
                var result = await _executionModule.DeleteResourceAsync(PersistentSystemId!, resourceToRemove.ResourceId, mode, SystemManagementJobOptions.StandardTimeoutOption);
                return ConvertToDeploymentResult(result.StatusCode, result.DetailedResult);
            }
            catch (SystemsManagementException e)
            {
                return ConvertToDeploymentResult(e.ErrorCode);
            }
            catch (FormatException e)
            {
                return ConvertToDeploymentResult(e);
            }
        }

        #endregion

        #region Deployment Support

        /// <inheritdoc/>
        public override Task<DeploymentResult> ExecuteDeviceResetAsync(IDiscoveryResource resource, ResetMode mode)
        {
            // Reset, self-test and self-calibration share PerformDeploymentOperationAsync for the
            // type check and exception mapping; each lambda only maps the status code and detailed
            // result.
            return PerformDeploymentOperationAsync(resource, async (sysApiResource) =>
            {
                var result = await _executionModule.ResetResourceAsync(PersistentSystemId!, sysApiResource.ResourceId, mode, SystemManagementJobOptions.StandardTimeoutOption);
                return ConvertToDeploymentResult(result.StatusCode, result.DetailedResult);
            });
        }

        /// <inheritdoc/>
        public override Task<DeploymentResult> ExecuteSelfTestAsync(IDiscoveryResource resource, SelfTestMode mode)
        {
            return PerformDeploymentOperationAsync(resource, async (sysApiResource) =>
            {
                var result = await _executionModule.SelfTestResourceAsync(PersistentSystemId!, sysApiResource.ResourceId, mode, SystemManagementJobOptions.StandardTimeoutOption);
                return ConvertToDeploymentResult(result.StatusCode, result.DetailedResult);
            });
        }

        /// <inheritdoc/>
        public override Task<DeploymentResult> ExecuteSelfCalibrationAsync(IDiscoveryResource resource)
        {
            return PerformDeploymentOperationAsync(resource, async (sysApiResource) =>
            {
                var result = await _executionModule.SelfCalibrateResourceAsync(PersistentSystemId!, sysApiResource.ResourceId, SystemManagementJobOptions.StandardTimeoutOption);
                return ConvertToDeploymentResult(result.StatusCode, result.DetailedResult);
            });
        }

        /// <summary>
        /// Inputs that are not a SystemApiResource get the shared failure result with status -1.
        /// SystemsManagementException and FormatException become results, and any other exception
        /// propagates.
        /// </summary>
        private async Task<DeploymentResult> PerformDeploymentOperationAsync(IDiscoveryResource resource, Func<SystemApiResource, Task<DeploymentResult>> operation)
        {
            if (!(resource is SystemApiResource sysApiResource))
            {
                return _failedDeploymentResult;
            }

            try
            {
                return await operation(sysApiResource);
            }
            catch (SystemsManagementException e)
            {
                return ConvertToDeploymentResult(e.ErrorCode);
            }
            catch (FormatException e)
            {
                return ConvertToDeploymentResult(e);
            }
        }

        private async Task<DeploymentResult> ExecuteRestartInternalAsync(SystemApiResource sysApiResource)
        {
            // The start time is taken before the restart call so that the call's duration can be
            // subtracted from the restart timeout.
            var restartStartTime = DateTime.Now;
            var restartTimeoutOption = SystemManagementJobOptions.RestartTimeoutOption;
            var functionResult = await _executionModule.RestartSystemAsync(PersistentSystemId!, restartTimeoutOption);

            // Using error code to indicate whether to wait for reconnect
            var statusCode = (int)functionResult.StatusCode;

            // No point waiting for reconnect if sms.restart.system returned any error
            if (statusCode >= 0)
            {
                // The rest of the timeout (reboot time) is used for reconnect time
                double timeAlreadyElapsed = (DateTime.Now - restartStartTime).TotalSeconds;
                // The remaining time is the restart timeout minus the time RestartSystemAsync
                // already took. For example, a 180 second timeout with 40 seconds spent leaves 140
                // seconds to reconnect. If the restart call alone used more than the whole
                // timeout, the span is negative and the CancellationTokenSource constructor throws
                // ArgumentOutOfRangeException, which is not caught here.
                TimeSpan remainingTime = TimeSpan.FromSeconds(restartTimeoutOption.Timeout - timeAlreadyElapsed);

                // The token is cancelled once the remaining time elapses; disposing the source
                // after the wait releases it.
                using (var cancellationSource = new CancellationTokenSource(remainingTime))
                {
                    await _stateChangeSuppressor.WaitUntilSystemConnectedAsync(PersistentSystemId!, cancellationSource.Token);
                }
            }

            // The result comes from the restart call's status code, not from the outcome of the
            // reconnect wait.
            return ConvertToDeploymentResult(statusCode);
        }

        /// <inheritdoc/>
        public override async Task<IReadOnlyPropertyBag?> ExecutePopulateRefreshAsync(IDiscoveryResource resource, IEnumerable<AttributeTag> tagsToPopulate)
        {
            var sysApiResource = resource as SystemApiResource;

            // Inputs that are not a SystemApiResource, and systems already unregistered, return
            // null without contacting the system.
            if (sysApiResource == null || _isUnregistered)
            {
                return null;
            }

            try
            {
                var resourceTags = new ResourceTags(sysApiResource.ResourceId, tagsToPopulate);
                var functionResult = await _executionModule.PopulateOrRefreshAsync(PersistentSystemId!, resourceTags, SystemManagementJobOptions.StandardTimeoutOption);
                var bagWithResourceUri = functionResult.Resources.FirstOrDefault();

                // An empty result returns null. If the request targeted the system resource
                // itself, grains are refreshed first, with default JobOptions instead of the
                // standard timeout.
                if (bagWithResourceUri == null)
                {
                    // If the resource passed in was the system resource, refresh the grains as well
                    if (resource == SystemResource)
                    {
                        await _executionModule.RefreshGrainsAsync(_systemId!, new JobOptions());
                    }

                    return null;
                }

                var bag = bagWithResourceUri.Bag;

                lock (Lock)
                {
                    // Tags missing from the returned bag are filled from the cached bag with the
                    // same URI. For example, if tags A and B are requested, the minion returns
                    // only A, and the cache holds B, then the output carries A from the minion and
                    // B from the cache.
                    var existingResource = _bagsWithResourceUris.FirstOrDefault(r => r.ResourceUri == sysApiResource.ResourceId);
                    if (existingResource != null)
                    {
                        // Look for properties in the force-populated bag that the Minion couldn't populate,
                        // but the cache already had them. Update the output bag with this missing data.
                        foreach (var tag in tagsToPopulate.Where(t => !bag.ContainsProperty(t) && existingResource.Bag.ContainsProperty(t)))
                        {
                            bag.SetProperty(tag, existingResource.Bag[tag]);
                        }
                    }
                }

                return bag;
            }
            catch (SystemsManagementException)
            {
                // SystemsManagementException returns null without logging, while FormatException
                // is logged before returning null.
                return null;
            }
            catch (FormatException e)
            {
                Log.ReportErrorInternal(3838731484, e);
                return null;
            }
        }

        /// <inheritdoc/>
        public override async Task<DeploymentResult> ExecuteRestartAsync(IDiscoveryResource resource)
        {
            // Suppression covers the whole operation, including the reconnect wait in
            // ExecuteRestartInternalAsync, and ends only when the awaited task completes.
            using (_stateChangeSuppressor.SuppressStateChangesForSystem(PersistentSystemId!))
            {
                return await PerformDeploymentOperationAsync(resource, ExecuteRestartInternalAsync);
            }
        }
        #endregion

        #region Error Handling
        /// <inheritdoc/>
        protected override string ResolveErrorCodeToString(int errorCode)
        {
            // Two SMS error codes get specific messages; every other code falls back to the base
            // class text.
            switch ((ErrorCode)errorCode)
            {
                case ErrorCode.SmsInvalidParameter:
                    return LocalizedStrings.SystemApiDiscoveryBackEnd_ItemDoesNotExist;

                case ErrorCode.SmsMinionIdNotFound:
                    return LocalizedStrings.SystemApiDiscoveryBackEnd_SystemNotFound;
            }

            return base.ResolveErrorCodeToString(errorCode);
        }

        private DeploymentResult ConvertToDeploymentResult(ErrorCode errorCode, string? detailedResults = null)
        {
            // Converts the enum to its numeric code for the integer overload, keeping any detailed
            // message.
            return ConvertToDeploymentResult((int)errorCode, detailedResults);
        }

        /// <summary>
        /// CallerMemberName records the calling method for the log, while the user sees only the
        /// generic internal-error text with SmsExecutionUnknownError. For reset, self-test,
        /// calibration and restart, the caller logged is PerformDeploymentOperationAsync.
        /// </summary>
        private DeploymentResult ConvertToDeploymentResult(FormatException e, [CallerMemberName] string methodName = "")
        {
            var uiMessage = LocalizedStrings.ExecutionModule_EncounteredInternalError;
            Log.ReportErrorInternal(939155376, e, uiMessage + "\n" + "Operation: " + methodName);
            return new DeploymentResult((int)ErrorCode.SmsExecutionUnknownError, uiMessage);
        }
        #endregion

        /// <summary>
        /// Component or bag-URI changes start a full refresh, and a change to packages alone starts
        /// the software-only refresh. Events for other minions, or after unregistration, are
        /// ignored.
        /// </summary>
        private void MinionManager_MinionUpdated(object? sender, MinionUpdatedEventArgs e)
        {
            var propertiesUpdated = e.PropertiesUpdated;
            bool anyComponentsUpdated = propertiesUpdated.Any(x => x == UpdatableMinionProperty.Components || x == UpdatableMinionProperty.BagsWithResourceUris);
            bool softwareUpdated = propertiesUpdated.Contains(UpdatableMinionProperty.Packages);

            if (e.MinionId == _systemId && !_isUnregistered)
            {
                // An event listing both Components and Packages runs only RefreshAsync, because
                // the else branch is skipped.
                if (anyComponentsUpdated)
                {
                    // The refresh will report any errors, so we're fine to just ignore await.
                    Core.AsyncHelpers.IgnoreAwait(RefreshAsync());
                }
                else if (softwareUpdated)
                {
                    // The refresh will report any errors, so we're fine to just ignore await.
                    Core.AsyncHelpers.IgnoreAwait(RefreshOnlyInstalledPackagesAsync());
                }
            }
        }

        /// <summary>
        /// Read-only holder of installed packages keyed by name; the single Empty instance is
        /// shared wherever no package data exists.
        /// </summary>
        private class RemoteSystemSoftware : IRemoteSystemSoftware
        {
            public static readonly RemoteSystemSoftware Empty = new RemoteSystemSoftware(
                 new Dictionary<string, Package>());

            public RemoteSystemSoftware(IReadOnlyDictionary<string, Package> installedPackages)
            {
                InstalledPackages = installedPackages;
            }

            public IReadOnlyDictionary<string, Package> InstalledPackages { get; }
        }
    }
}
