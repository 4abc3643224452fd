using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

using NationalInstruments.SystemManagement;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
namespace NationalInstruments.Remote.SystemManagement.Software.Model
{
    internal class SessionManagementModel : Disposable
    {
		#region Constants

		public const NetworkInterfaceSettings DefaultNetworkInterfaceSettings = NetworkInterfaceSettings.DHCP;

		#endregion

		#region Fields

		private SoftwareComponent _installedSystemImage;

        #endregion

        #region Construction

        internal SessionManagementModel(
			ISystemConfigurationSession session,
			IApplicationIntegration applicationIntegration)
			: this(session, applicationIntegration, new SimpleRemoteSystemAccessInformation(session.IpAddress))
		{
		}
		public int HResult { get; set; } = 1;
        public IEnumerable<SoftwareComponent> CachedAvailableSystemImages { get; private set; } = Enumerable.Empty<SoftwareComponent>();
        public IEnumerable<SoftwareComponent> CachedAvailableLegacyStartupComponents { get; private set; } = Enumerable.Empty<SoftwareComponent>();
        public IEnumerable<SoftwareComponent> CachedAvailableLegacySoftwareSets { get; private set; } = Enumerable.Empty<SoftwareComponent>();

		public SessionManagementModel(
			ISystemConfigurationSession session,
			IApplicationIntegration applicationIntegration,
			IRemoteSystemAccessInformation accessInformation)
		{
			Session = session;
			ApplicationIntegration = applicationIntegration;
			AccessInformation = accessInformation;
		}

		#endregion

		#region Properties

		public ISystemConfigurationSession Session { get; private set; }

		public IRemoteSystemAccessInformation AccessInformation { get; private set; }

		protected IApplicationIntegration ApplicationIntegration { get; }
		
		public string CurrentApplicationName
		{
			get
			{
				return ApplicationIntegration?.CurrentApplicationName ?? "<unknown>";
			}
		}

		public string CurrentApplicationVersion
		{
			get
			{
				// Keeps only the major and minor version components, for example 23.5.
				return ApplicationIntegration?.CurrentApplicationVersion.ToString(2) ?? string.Empty;
			}
		}

		public string Hostname
		{
			get
			{
				return Session?.Hostname ?? string.Empty;
			}
		}

		public string IpAddress
		{
			get
			{
				return Session?.IpAddress ?? string.Empty;
			}
		}

		/// <summary>
		/// The currently installed system image.
		/// </summary>
		public SoftwareComponent InstalledSystemImage
		{
			get
			{
				return _installedSystemImage;
			}
			private set
			{
				_installedSystemImage = value;
				OnSignificantSystemSoftwareChanges();
			}
		}

		protected virtual void OnSignificantSystemSoftwareChanges()
		{
		}

		/// <summary>
		/// The currently installed legacy software.
		/// </summary>
		/// <remarks>
		/// This is mutually exclusive with the <see cref="InstalledSystemImage"/>, only one can have a value.
		/// </remarks>
		public SoftwareComponent InstalledLegacySoftware { get; private set; }

		/// <summary>
		/// Indicates if the system has some other software installed that doesn't map to a System Image Software or Legacy Software.
		/// </summary>
		/// <remarks>
		/// This is mutually exclusive with the InstalledSystemImage and InstalledLegacySoftware properties.
		/// HasCustomInstall and only one of those properties can be true.
		/// </remarks>
		public bool HasCustomInstall { get; private set; }

		public bool IsSystemRegistered
		{
			get
			{
				if (ApplicationIntegration == null)
				{
					return false;
				}

				var persistentSystemId = ApplicationIntegration.GetPersistentSystemId(Session.ProductName, Session.SerialNumber, Session.SaltMinionId);
				return ApplicationIntegration.IsSystemRegisteredAndConnected(persistentSystemId);
			}
		}

		/// <summary>
		/// Logging uses this so that a session which cannot report its product name does not turn a
		/// log call into a second exception.
		/// </summary>
		private string SafeProductName
		{
			get
			{
				try
				{
					return Session.ProductName;
				}
				catch (SystemConfigurationException)
				{
					return string.Empty;
				}
			}
		}

		#endregion

		#region Methods

		public virtual async Task InitializeAsync()
		{
            // get installed system image.
            var installedSystem = await Session.GetInstalledSystemImageAsync();
            // The installed image is either legacy or a system image, never both. The
            // custom-install flag is set only on the path where no image is found.
            if (installedSystem != null)
            {
                if (installedSystem.ComponentType == ComponentType.Legacy)
				{
                    InstalledLegacySoftware = installedSystem;
                }
                else
				{
                    InstalledSystemImage = installedSystem;
                }
			}
            else
            {
                var installedSoftware = await Session.GetInstalledSoftwareComponentsAsync();

                InstalledSystemImage = null;
                InstalledLegacySoftware = installedSoftware.FirstOrDefault(
                    c => c.ComponentType == ComponentType.LegacySoftware);
                // This is true when components are installed but none of them is legacy software.
                // An empty target gives false.
                HasCustomInstall = InstalledLegacySoftware == null && installedSoftware.Any();
            }
        }

		protected bool HasCachedRepositorySoftware { get; set; }

		public async Task InitializeRepositorySoftwareAsync()
		{
			if (HasCachedRepositorySoftware)
			{
				// We've already cached this info so don't refresh it.
				return;
			}

			// Update this flag first so that if we re-enter this method due to a progress report inside one of these calls we won't repeat it prematurely .
			HasCachedRepositorySoftware = true;

			// Cache all information about available software.
			CachedAvailableSystemImages = await QueryRepositoryAsync(() => Session.GetRepositorySystemImagesAsync());

			if (Session.SupportsLegacyInstallation)
			{
				CachedAvailableLegacyStartupComponents = await QueryRepositoryAsync(() => Session.GetRepositoryLegacyStartupComponentsAsync());
				CachedAvailableLegacySoftwareSets = await QueryRepositoryAsync(() => Session.GetRepositoryLegacySoftwareSetsAsync());
			}
		}

		/// <summary>
		/// A SystemConfigurationException becomes an empty list, so one repository failing does not
		/// stop the other queries from being cached.
		/// </summary>
		private async Task<IEnumerable<SoftwareComponent>> QueryRepositoryAsync(Func<Task<IEnumerable<SoftwareComponent>>> queryMethod)
		{
			try
			{
                return await queryMethod();
			}
			catch (SystemConfigurationException)
			{
				return Enumerable.Empty<SoftwareComponent>();
			}
		}

		public async Task CreateAuthenticatedSessionAsync(ISystemConfigurationSessionFactory sessionFactory, string password)
		{
			var newSession = await sessionFactory.CreateSessionAndUpdateAccessPasswordAsync(AccessInformation, password);
			// The new session is created before the old one is disposed, so a failed
			// authentication leaves the current session usable.
			Session?.Dispose();
			Session = newSession;
		}

		public virtual async Task ChangeAdministratorPasswordAsync(string newPassword)
		{
			if (Session != null)
			{
				// The stored password is updated only after the target accepts the change. If the
				// call throws, AccessInformation keeps the old password.
				await Session.ChangeAdministratorPasswordAsync(newPassword);
				AccessInformation.Password = newPassword;
				await RefreshSystemAsync();
			}
		}

		private Task RefreshSystemAsync()
		{
			var persistentSystemId = ApplicationIntegration?.GetPersistentSystemId(Session.ProductName, Session.SerialNumber, Session.SaltMinionId);
			return RefreshSystemAsync(persistentSystemId);
		}

		private Task RefreshSystemAsync(string persistentSystemId)
		{
			if (ApplicationIntegration != null)
			{
				return ApplicationIntegration.RefreshDiscoveredSystemAsync(persistentSystemId);
			}

			return Task.CompletedTask;
		}

		public async Task FormatAsync(NetworkInterfaceSettings settings, IProgress<ISystemOperationUpdate> progress)
		{
			try
			{
				// The id is read before the format, while the session still reports the old
				// system, so the refresh afterwards targets the system that was formatted.
				var persistentSystemId = ApplicationIntegration?.GetPersistentSystemId(Session.ProductName, Session.SerialNumber, Session.SaltMinionId);
				using (new OperationProgressAdapter(Session, progress))
				{
					await SuppressRestartDisconnectDuringOperationAsync(
					async () => await Session.FormatAsync(settings));
				}

				// Clearing happens only after the format succeeds. On failure the cached install
				// state is kept and the exception is rethrown after logging.
				ClearInstalledSoftware();
				LogFormatStatus(null, settings, StatusCodes.S_OK, null);
				await RefreshSystemAsync(persistentSystemId);
			}
			catch (SystemConfigurationException ex)
			{
				LogFormatStatus(null, settings, ex.ErrorCode, ex.FormatUserVisibleMessage());
				throw;
			}
        }
        public virtual async Task FormatAsync(SoftwareComponent systemImage, IProgress<ISystemOperationUpdate> progress)
		{
			try
			{
				    using (new OperationProgressAdapter(Session, progress))
				    {
						await SuppressRestartDisconnectDuringOperationAsync(
						async () => await FormatCoreAsync(systemImage, progress));
					}
					ClearInstalledSoftware();
					// This is set after ClearInstalledSoftware, so the image that was just
					// installed is what remains and the change hook runs twice.
					InstalledSystemImage = systemImage;
					
					LogFormatStatus(systemImage, DefaultNetworkInterfaceSettings, StatusCodes.S_OK, null);
					await RefreshSystemAsync();
			}
			catch (SystemConfigurationException ex)
			{
				LogFormatStatus(systemImage, DefaultNetworkInterfaceSettings, ex.ErrorCode, ex.FormatUserVisibleMessage());
				throw;

			}
		}

		private async Task FormatCoreAsync(SoftwareComponent systemImage, IProgress<ISystemOperationUpdate> progress)
		{
			await Session.FormatAsync(DefaultNetworkInterfaceSettings, systemImage.Id, systemImage.Version);
			var accessIdentifier = RemoteSystemAccessIdentifier.NoSystem;
			if (ApplicationIntegration != null)
			{
				// This is sometimes triggered by the a DHCP timeout during the format, which makes the annoying UI pop up, instead of trying to register immediately here.
				progress.Report(BeginningRegistrationOperationUpdate.Instance);

				// Try to (re)enable monitoring of the system on its new state after the systemconfiguration restart process ended.
				var descriptor = await ApplicationIntegration.RegisterSystemAsync(Session.IpAddress, "admin", string.Empty);
				accessIdentifier = new RegisteredSystemAccessIdentifier(descriptor.PersistentSystemId);
			}

			// The addresses are kept; the credentials become the default administrator with the
			// empty password the format leaves. The access identifier is NoSystem when there is no
			// application integration.
			AccessInformation = new SimpleRemoteSystemAccessInformation(AccessInformation.Addresses, "admin", string.Empty, accessIdentifier);
		}

		/// <summary>
		/// When SystemLink for LabVIEW is present in the workstation, the SystemConfiguration Service will try to emit state change messages to the SystemLink System Listed Service which will react misinterpreting the restart and format
		/// operations of a target in maintenance mode as a target restart. This will cause the software installer to think that the target restarted after the initial restart request was made which will cause a deadlock waiting for a restart
		/// that will never arrive from the System Configuration Side of things.		
		/// </summary>
		protected async Task SuppressRestartDisconnectDuringOperationAsync(Func<Task> operationAsync)
		{
			// When there is no integration, or the id is null or empty, the operation runs without
			// suppression.
			var persistentSystemId = ApplicationIntegration?.GetPersistentSystemId(Session.ProductName, Session.SerialNumber, Session.SaltMinionId);
			if (string.IsNullOrEmpty(persistentSystemId))
			{
				await operationAsync();
			}
			else
			{
				using (ApplicationIntegration.SuppressStateChangesForSystem(persistentSystemId))
				{
					await operationAsync();
				}
			}
		}

		private void LogFormatStatus(SoftwareComponent systemImage, NetworkInterfaceSettings settings, ErrorCode statusCode, string errorMessage)
		{
			// HResult keeps the last logged status, which is 0 for S_OK. Its initial value of 1
			// means nothing has been logged yet.
			HResult = (int)statusCode;
			CeipLogging.LogFormatOperation(systemImage?.Id, systemImage?.Version, SafeProductName, settings, HResult, errorMessage);
		}

		#endregion
		public bool FormatRequiresBootFlowMigration(SoftwareComponent systemImage)
		{
			return false;
		}

		internal void ClearInstalledSoftware()
		{
			InstalledSystemImage = null;
			InstalledLegacySoftware = null;
			HasCustomInstall = false;
		}

		private async Task<IReadOnlyCollection<SoftwareComponent>> GetRemovableSoftwareAsync()
		{
			return
			(await Session.GetInstalledSoftwareComponentsAsync())
			.Where(x => !x.IsRequired())
			.ToList();
		}

		private string[] GetSoftwareComponentIds(IEnumerable<SoftwareComponent> softwareComponents)
		{
			return softwareComponents
			.Select(x => x.Id)
			.ToArray();
		}

		public async Task<SoftwareOperationResult> QueryCanInstallWithDependenciesAsync(IEnumerable<SoftwareComponent> softwareToAdd, IReadOnlyCollection<SoftwareComponent> softwareToRemove, bool autoSelectRecommends)
		{
			try
			{
				var removableSoftware = await GetRemovableSoftwareAsync();

				SoftwareOperationResult result = null;
				bool continueTestingConfiguration = true;
				var additionalSoftwareToRemove = new HashSet<SoftwareComponent>();

				// Repeats until the target accepts the configuration or a pass adds no new
				// removals. Each pass only grows additionalSoftwareToRemove, and that set is
				// bounded by removableSoftware, so the loop ends. Example: removing A breaks B and
				// B breaks C, so passes test {A}, then {A,B}, then {A,B,C}.
				while (result?.CanInstallUninstall != true && continueTestingConfiguration)
				{
					var removeIds = GetSoftwareComponentIds(softwareToRemove.Concat(additionalSoftwareToRemove));
					result = await Session.CanInstallUninstallComponentsAsync(softwareToAdd, removeIds, autoSelectRecommends);

					//Getting here means this test configuration was rejected because of broken dependencies.
					//Switch this to true in case this last test removed additional software.
					continueTestingConfiguration = false;
					// Only removable components whose id matches a broken dependency's Depender
					// are added. A depender that is required stays in place, and the last result
					// is returned with CanInstallUninstall still false.
					foreach (var software in removableSoftware.Join(
					result.BrokenDependencies,
					r => r.Id,
					d => d.Depender.Id,
							(r, d) => r
							))
					{
						additionalSoftwareToRemove.Add(software);
						//Since we are adding more software to the remove test configuration, we should test again.
						continueTestingConfiguration = true;
					}
				}
				return result;
			}
			catch (SystemConfigurationException ex)
			{
				LogInstallUninstallStatus(ex.ErrorCode, ex.FormatUserVisibleMessage());
				throw;
			}
		}

		public virtual async Task InstallUninstallComponentsAsync(IEnumerable<SoftwareComponent> componentsToInstall, string[] componentIdsToUninstall, bool autoSelectRecommends, IProgress<ISystemOperationUpdate> progress)
		{
			try
			{
				using (new OperationProgressAdapter(Session, progress))
				{
					await SuppressRestartDisconnectDuringOperationAsync(
					async () => await Session.InstallUninstallComponentsAsync(componentsToInstall, componentIdsToUninstall, autoSelectRecommends));
				}
				LogInstallUninstallStatus(StatusCodes.S_OK, null);
				await RefreshSystemAsync();
			}
			catch (SystemConfigurationException ex)
			{
				LogInstallUninstallStatus(ex.ErrorCode, ex.FormatUserVisibleMessage());
				throw;
			}
		}

		private void LogInstallUninstallStatus(ErrorCode statusCode, string errorMessage)
		{
			HResult = (int)statusCode;
			// Only failures with a message are sent to CEIP, but HResult is updated on success
			// too.
			if (!string.IsNullOrEmpty(errorMessage))
			{
				CeipLogging.LogFailedInstallOperation(InstalledSystemImage?.Title, InstalledSystemImage?.Version, SafeProductName, HResult, errorMessage);
			}
		}
		#region IDisposable methods

		protected override void DisposeManagedResources()
        {
            Session?.Dispose();
			base.DisposeManagedResources();
		}

		private class OperationProgressAdapter : Disposable
		{
			private ISystemConfigurationSession _session;
			private readonly IProgress<ISystemOperationUpdate> _progress;

			public OperationProgressAdapter(ISystemConfigurationSession session, IProgress<ISystemOperationUpdate> progress)
			{
				_session = session;
				_progress = progress;
				// Subscribing here and unsubscribing on dispose limits forwarding to the using
				// block. Updates arriving after the block are not reported.
				_session.OperationUpdateReceived += HandleSessionOperationUpdateReceived;
			}

			private void HandleSessionOperationUpdateReceived(object sender, TargetEventArgs e)
			{
				_progress.Report(new TargetEventOperationUpdate(e));
			}

			protected override void DisposeManagedResources()
			{
				_session.OperationUpdateReceived -= HandleSessionOperationUpdateReceived;
				_session = null;
				base.DisposeManagedResources();
			}
		}
		#endregion
	}
}
