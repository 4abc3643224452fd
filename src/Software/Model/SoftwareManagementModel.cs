/*
 * Extends the session-based system management model with software feed handling, programming
 * environment selection, an SSH query for recommended packages and checks against an optional
 * image filter. ForSystem builds one SSH session and hands that same instance to the feed
 * connectivity checker, the feed accessor and the model, and the model later reinitializes it
 * after a format, a password change or a runtime removal. The current programming environment
 * lives in a field whose setter pushes the installed image version and feed name into the
 * OfflineFeedModel. SupportedProgrammingEnvironments and CurrentProgrammingEnvironment stay null
 * until InitializeAsync or UpdateProgrammingEnvironmentAsync runs, and feeds the offline model
 * hosts are stopped after each install or uninstall.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal sealed class SoftwareManagementModel : SessionManagementModel
    {
        /// <summary>
        /// Shared by the SSH login and the opkg query, so each waits at most this many seconds.
        /// </summary>
        private const int SshOperationTimeoutSeconds = 30;

        /// <summary>
        /// Passes null for the application integration and builds access information from the
        /// session's IP address alone.
        /// </summary>
        internal SoftwareManagementModel(
            ISystemConfigurationSession session,
            IFeedAccessor feedAccessor,
            IFeedHost feedHost,
            ISshSession sshSession,
            IFirmwareUpdateModel firmwareModel = null)
            : this(session,
                feedAccessor,
                feedHost,
                sshSession,
                null,
                new SimpleRemoteSystemAccessInformation(session.IpAddress),
                firmwareModel)
        {
        }

        public SoftwareManagementModel(
            ISystemConfigurationSession session,
            IFeedAccessor feedAccessor,
            IFeedHost feedHost,
            ISshSession sshSession,
            IApplicationIntegration applicationIntegration,
            IRemoteSystemAccessInformation accessInformation,
            IFirmwareUpdateModel firmwareModel)
            : base(
                session,
                applicationIntegration,
                accessInformation)
        {
            // The offline feed model gets the same feed host that is kept in _feedHost, and this
            // class disposes both.
            OfflineFeedModel = new OfflineFeedModel(feedAccessor, feedHost);
            SshSession = sshSession;
            _feedHost = feedHost;
            FirmwareModel = firmwareModel;
        }

        /// <summary>
        /// Wires the concrete collaborators for a live system: one SSH session, opened with the
        /// access information's credentials, is shared by the connectivity checker, the feed
        /// accessor and the model, and one SystemUtilities instance serves both the feed host and
        /// the feed accessor.
        /// </summary>
        public static SoftwareManagementModel ForSystem(IRemoteSystemAccessInformation accessInformation, ISystemConfigurationSession session, IRegistry registry, IApplicationIntegration applicationIntegration, IFirmwareUpdateModel firmwareModel)
        {
            var sshSession = new SshSession(session.IpAddress, accessInformation.UserName, accessInformation.Password);
            var feedConnectivityChecker = new FeedConnectivityChecker(session.IpAddress, sshSession);
            var systemUtilities = new SystemUtilities(registry);
            var feedHost = new FeedHost(systemUtilities);
            var feedAccessor = new FeedAccessor(session.SoftwareFeedManager, feedConnectivityChecker, session, sshSession, systemUtilities);

            return new SoftwareManagementModel(session, feedAccessor, feedHost, sshSession, applicationIntegration, accessInformation, firmwareModel);
        }

        public OfflineFeedModel OfflineFeedModel { get; }

        public IRemoteSystemImageFilter RemoteSystemImageFilter => ApplicationIntegration?.RemoteSystemImageFilter;

        /// <summary>
        /// Called from the CurrentProgrammingEnvironment setter; the null-conditional chain and
        /// empty-string fallbacks mean a missing image, a null environment or an environment
        /// without a feed still produce a call, with empty strings in place of the missing values.
        /// </summary>
        protected override void OnSignificantSystemSoftwareChanges()
        {
            OfflineFeedModel.UpdateInstalledFeedConfiguration(InstalledSystemImage?.Version ?? string.Empty, _currentProgrammingEnvironment?.SoftwareFeed?.Name ?? string.Empty);
        }

        /// <summary>
        /// After UpdateProgrammingEnvironmentAsync this is a materialized list, which may be empty.
        /// </summary>
        public IEnumerable<ProgrammingEnvironment> SupportedProgrammingEnvironments { get; private set; }

        public ProgrammingEnvironment CurrentProgrammingEnvironment
        {
            get { return _currentProgrammingEnvironment; }
            private set
            {
                _currentProgrammingEnvironment = value;
                OnSignificantSystemSoftwareChanges();
            }
        }

        public ISshSession SshSession { get; }

        /// <summary>
        /// True while the offline model hosts feeds; CleanupAsync stops them.
        /// </summary>
        public bool NeedsCleanup => OfflineFeedModel.IsHostingFeeds;

        public IFirmwareUpdateModel FirmwareModel { get; }

        public override async Task InitializeAsync()
        {
            await base.InitializeAsync();

            // Environments are resolved only after the base model is initialized, so both
            // environment properties are set once this method completes.
            await UpdateProgrammingEnvironmentAsync();
        }

        public Task InitializeOfflineFeedModelAsync()
        {
            // Clears the inherited flag first, so it reads false while the offline model
            // reinitializes.
            HasCachedRepositorySoftware = false;
            return OfflineFeedModel.InitializeAsync();
        }

        public override async Task FormatAsync(SoftwareComponent systemImage, IProgress<ISystemOperationUpdate> progress)
        {
            await base.FormatAsync(systemImage, progress);

            // The SSH session is reset to factory-default settings after the base format and
            // before any feed restart below.
            SshSession.ReinitializeWithFactoryDefaults();
            // Hosted feeds are stopped and the offline model reinitialized only when something is
            // hosted; otherwise the offline model is left as it was.
            if (OfflineFeedModel.IsHostingFeeds)
            {
                await OfflineFeedModel.StopHostingFeedsAsync();

                await OfflineFeedModel.InitializeAsync();
            }
        }

        protected override void DisposeManagedResources()
        {
            // Owned collaborators are released before the base, in this order: offline model, SSH
            // session, feed host.
            OfflineFeedModel.Dispose();
            SshSession.Dispose();
            _feedHost.Dispose();
            base.DisposeManagedResources();
        }

        public override async Task ChangeAdministratorPasswordAsync(string newPassword)
        {
            await base.ChangeAdministratorPasswordAsync(newPassword);

            // Credentials are read from AccessInformation after the base call returns, so the SSH
            // session is rebuilt with whatever values it holds at that point.
            SshSession.Reinitialize(AccessInformation.UserName, AccessInformation.Password);
        }

        public async Task<bool> IsRuntimeInstalledAsync()
        {
            var installedSoftware = await Session.GetInstalledSoftwareComponentsAsync();
            // True when any installed component has one of the two runtime ids checked by
            // IsRuntimePackage.
            return installedSoftware.Any(IsRuntimePackage);
        }

        public async Task RemoveInstalledRuntimeAsync()
        {
            var installedSoftware = await Session.GetInstalledSoftwareComponentsAsync();

            var runtimePackage = installedSoftware.FirstOrDefault(IsRuntimePackage);
            // Without a runtime package nothing is uninstalled and the SSH session is left
            // untouched.
            if (runtimePackage is null)
            {
                return;
            }

            // The runtime check only gates this step; the uninstall itself is UninstallAllAsync,
            // run with restart disconnects suppressed, and the SSH session is rebuilt afterwards
            // with the current credentials.
            await SuppressRestartDisconnectDuringOperationAsync(() => Session.UninstallAllAsync());

            SshSession.Reinitialize(AccessInformation.UserName, AccessInformation.Password);
        }

        private bool IsRuntimePackage(SoftwareComponent softwareComponent)
        {
            // Compares the component id exactly and case-sensitively against the two runtime ids.
            return softwareComponent.Id == "ni-labview-realtime" || softwareComponent.Id == "ni-labview-nxg-realtime";
        }

        public override async Task InstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall,
            string[] componentIdsToUninstall, bool autoSelectRecommends, IProgress<ISystemOperationUpdate> progress)
        {
            try
            {
                await base.InstallUninstallComponentsAsync(componentsToInstall, componentIdsToUninstall,
                    autoSelectRecommends, progress);
            }
            finally
            {
                // Runs even when the base install or uninstall throws, so hosted feeds are stopped
                // either way.
                await OfflineFeedModel.StopHostingFeedsAsync();
            }
        }

        public Task CleanupAsync()
        {
            return OfflineFeedModel.StopHostingFeedsAsync();
        }

        public async Task<IEnumerable<string>> GetInitialRecommendedPackagesAsync()
        {
            // Logs in first, bounded by the shared timeout, before running the opkg query over
            // SSH.
            await SshSession.LoginAsync(SshOperationTimeoutSeconds);

            var output = await GetOpkgInfoForRecommendedSoftwareAsync();
            var packages = new List<string>();

            using (var reader = new StringReader(output))
            {
                var fieldsToRead = new[] { "Depends", "Recommends" };
                var line = reader.ReadLine();
                while (line != null)
                {
                    // Splitting on the first colon only keeps values that contain colons intact:
                    // "Depends: foo (>= 1.0), bar" gives "Depends" and " foo (>= 1.0), bar", which
                    // ParsePackageValues turns into foo and bar. A line without a colon yields one
                    // part, which never matches a field name, so parts[1] is not read.
                    var parts = line.Split(new[] { ':' }, 2);
                    if (fieldsToRead.Contains(parts[0]))
                    {
                        // Names from every matched line are appended in order, so a package listed
                        // under both fields, or by several matching package groups, appears more
                        // than once.
                        packages.AddRange(ParsePackageValues(parts[1]));
                    }

                    line = reader.ReadLine();
                }
            }

            return packages;
        }

        /// <summary>
        /// Lazily splits on commas, cuts each entry at its first '(' and trims, so " bar (= 2)"
        /// becomes "bar"; an empty value yields a single empty string.
        /// </summary>
        private IEnumerable<string> ParsePackageValues(string packages)
        {
            // Package names are listed as <packageName> (<version>), the paren suffix should be ignored
            return packages
                .Split(',')
                .Select(x => x.Split('(').First())
                .Select(x => x.Trim());
        }

        private async Task<string> GetOpkgInfoForRecommendedSoftwareAsync()
        {
            // The trailing wildcard makes opkg report every package whose name starts with
            // packagegroup-ni-recommended, so the output can hold several Depends and Recommends
            // lines.
            var cmd = $@"opkg info --fields Depends,Recommends packagegroup-ni-recommended*";

            var result = await SshSession
                .RunSshCommandAsync(cmd, SshOperationTimeoutSeconds, true, false);

            // A nonzero exit code becomes a SystemConfigurationException carrying that code, and
            // no output is parsed.
            if (result.ExitCode != 0)
            {
                throw new SystemConfigurationException($"Could not query opkg info for packagegroup-ni-recommended (exit code {result.ExitCode})");
            }

            return result.StandardOut;
        }

        public async Task UpdateProgrammingEnvironmentAsync()
        {
            IEnumerable<SoftwareFeed> feeds;
            try
            {
                feeds = await Session.SoftwareFeedManager.GetSoftwareFeedsAsync();
            }
            catch (SystemConfigurationException)
            {
                // When the feeds cannot be queried, no programming environments will be found.
                feeds = Enumerable.Empty<SoftwareFeed>();
            }
            

            // Only feeds recognized as programming environment feeds are kept, and the result is
            // materialized once so later enumeration does not repeat the conversion.
            SupportedProgrammingEnvironments = feeds
                .Where(ProgrammingEnvironment.IsProgrammingEnvironmentFeed)
                .Select(ProgrammingEnvironment.FromFeed)
                .ToList();

            // Picks the first environment whose feed is enabled; if none is enabled but some
            // exist, Other is chosen, and if none exist, null. For example, feeds A disabled and B
            // enabled give B, while A and B both disabled give Other. Assigning through the setter
            // also updates the offline feed configuration.
            CurrentProgrammingEnvironment = SupportedProgrammingEnvironments.FirstOrDefault(x => x.SoftwareFeed.IsEnabled) ??
                                            (SupportedProgrammingEnvironments.Any()
                                                ? ProgrammingEnvironment.OtherProgrammingEnvironment
                                                : null);
        }

        public async Task ChangeProgrammingEnvironmentFeedAsync(ProgrammingEnvironment environment)
        {
            // Other, like a missing current environment, has no feed of its own, so there is
            // nothing to disable or enable for it. Passing a null environment here would fail.
            if (CurrentProgrammingEnvironment != null && CurrentProgrammingEnvironment != ProgrammingEnvironment.OtherProgrammingEnvironment)
            {
                await Session.SoftwareFeedManager.SetFeedEnabledAsync(CurrentProgrammingEnvironment.SoftwareFeed.Name, false);
            }

            // Choosing Other only disables the previous feed, since Other has no feed to enable.
            if (environment != ProgrammingEnvironment.OtherProgrammingEnvironment)
            {
                await Session.SoftwareFeedManager.SetFeedEnabledAsync(environment.SoftwareFeed.Name, true);
            }

            // Assigned after the feed changes, so if a SetFeedEnabledAsync call throws, this
            // property keeps its previous value.
            CurrentProgrammingEnvironment = environment;

            // The offline model is reinitialized after the setter has already pushed the new feed
            // name into it.
            await OfflineFeedModel.InitializeAsync();
        }

        public bool IsSystemImageInstalledAndDisallowed
        {
            get
            {
                // A current system image takes precedence over legacy software; only one of them
                // is judged.
                var installedSystemImage = InstalledSystemImage ?? InstalledLegacySoftware;
                if (installedSystemImage != null)
                {
                    return !IsSystemImageAllowed(installedSystemImage);
                }

                // With no image installed, only a custom install can be disallowed, and only when
                // a filter exists that rejects the Firmware image type.
                return HasCustomInstall && RemoteSystemImageFilter != null &&
                    !RemoteSystemImageFilter.IsSystemImageTypeAllowed(RemoteSystemImageType.Firmware);
            }
        }

        public bool IsSystemImageAllowed(SoftwareComponent softwareComponent)
        {
            // Without a filter every component is allowed, including a null one.
            if (RemoteSystemImageFilter == null)
            {
                return true;
            }

            RemoteSystemImageType imageType;
            // Only three component types map to an image type; any other type, or a null
            // component, is disallowed once a filter is present.
            switch (softwareComponent?.ComponentType)
            {
                case ComponentType.Image:
                    imageType = RemoteSystemImageType.Os;
                    break;
                case ComponentType.Services:
                    imageType = RemoteSystemImageType.Services;
                    break;
                case ComponentType.Container:
                    imageType = RemoteSystemImageType.Container;
                    break;
                default:
                    return false;
            }

            var metadata = new RemoteSystemImageMetadata
            {
                Identifier = softwareComponent.Id,
                ImageType = imageType,
                Title = softwareComponent.Title,
                Version = softwareComponent.Version,
                Description = softwareComponent.Description
            };

            return RemoteSystemImageFilter.IsSystemImageAllowed(metadata);
        }

        public bool IsProgrammingEnvironmentSetAndDisallowed
        {
            get
            {
                // Nothing can be disallowed without a filter or a current environment; Other is
                // still passed to the filter like any other environment.
                if (RemoteSystemImageFilter == null || CurrentProgrammingEnvironment == null)
                {
                    return false;
                }

                var metadata = new ProgrammingEnvironmentMetadata
                {
                    Type = CurrentProgrammingEnvironment.ProgrammingEnvironmentType,
                    Version = CurrentProgrammingEnvironment.Version
                };
                
                return !RemoteSystemImageFilter.IsProgrammingEnvironmentAllowed(metadata);
            }
        }

        /// <summary>
        /// Backing field for CurrentProgrammingEnvironment; its setter is the only place it is
        /// assigned.
        /// </summary>
        private ProgrammingEnvironment _currentProgrammingEnvironment;
        /// <summary>
        /// Used in this class only so DisposeManagedResources can release the feed host that the
        /// offline feed model also uses.
        /// </summary>
        private readonly IFeedHost _feedHost;
    }
}
