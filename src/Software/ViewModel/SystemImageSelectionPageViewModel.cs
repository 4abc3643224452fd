/*
 * Backs a dialog page where the user picks a system image to install on a remote target.
 * InitializeAsync loads repository software through the model and decides whether filtering starts
 * on. UpdateChoices then builds the choice entries. There is a base-image header, the base images
 * or a zero-found placeholder, and, when the session supports legacy installation, a legacy group
 * of startup applications, software sets and a custom-install entry. Choices exposes that list
 * filtered or unfiltered, and SelectedChoice drives the Next command and the link and warning
 * visibility properties. OnNextAsync then picks a non-formatting page, a format warning page or a
 * direct format page.
 */
using NationalInstruments.Core;
using NationalInstruments.PackageManagement;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal sealed class SystemImageSelectionPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Each info code becomes the last path segment of the URL built in OpenInfoCode.
        /// </summary>
        private const string OfflineFeedInfoCode = "linuxrtofflineinstall";
        private const string DownloadImageInfoCode = "linuxrtsystemimage";

        /// <summary>
        /// Holds only the base image entries, without the header or placeholder; UpdateChoices
        /// clears and refills it on every call.
        /// </summary>
        private readonly List<SystemImageChoice> _allBaseSystemImageChoices = new List<SystemImageChoice>();
        private readonly SoftwareDialogPage _nextPageIfNothingChanged;
        /// <summary>
        /// A single instance reused on every enumeration, so it can be selected and later
        /// recognized by IsZeroFoundSelected's type check.
        /// </summary>
        private readonly ZeroFoundChoice _zeroFoundChoice = new ZeroFoundChoice();
        /// <summary>
        /// The third argument is the same supported flag PopulateLegacyCategory passes; this header
        /// is yielded by GetBaseSystemImageChoices whatever the filter is.
        /// </summary>
        private readonly CategoryChoice _systemImageCategory = new CategoryChoice(
            LocalizedStrings.FormatDialog_BaseSystemImagesTitle,
            LocalizedStrings.FormatDialog_BaseSystemImagesDetails,
            true);

        public ICommand OpenOfflineFeedDownloadLinkCommand { get; } = new SoftwareDialogCommand(OnOpenOfflineFeedLink, true);
        public ICommand OpenDownloadImageLinkCommand { get; } = new SoftwareDialogCommand(OnOpenDownloadImageLink, true);

        private SystemImageChoice _selectedChoice;
        private bool _shouldFilterChoices;
        private bool _showSshDisabledWarning;
        /// <summary>
        /// Starts empty and is replaced only when the session supports legacy installation, so
        /// without that support only base images appear.
        /// </summary>
        private IReadOnlyList<SystemImageChoice> _allLegacyChoices = new List<SystemImageChoice>();

        internal SystemImageSelectionPageViewModel(
            IPageNavigator pageNavigator,
            Model.SoftwareManagementModel softwareManagementModel,
            SoftwareDialogPage nextPageIfNothingChanged)
            : base(pageNavigator, SoftwareDialogPage.SystemImageSelection, NationalInstruments.SystemDiagram.Design.MultistageDialogState.Normal)
        {
            SoftwareManagementModel = softwareManagementModel;
            _nextPageIfNothingChanged = nextPageIfNothingChanged;

            // Next starts disabled and is enabled only by the SelectedChoice setter once a usable
            // choice is selected.
            NavigateBackCommand.SetCanExecute(false, Visibility.Collapsed);

            NavigateNextCommand.SetCanExecute(false, Visibility.Visible);
            NavigateNextCommand.Text = LocalizedStrings.Dialog_OkButton;

            CloseCommand.CanExecute = true;

            EnableSshCommand = new SoftwareDialogAsyncCommand(
                EnableSshAsync,
                LocalizedStrings.FormatDialog_EnableSSHButtonText,
                Visibility.Visible,
                false);

            FilterCheckBoxText = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.InstallDialog_FilterCheckBoxText,
                SoftwareManagementModel.CurrentApplicationName,
                SoftwareManagementModel.CurrentApplicationVersion);
        }

        public Model.SoftwareManagementModel SoftwareManagementModel { get; }

        public override string LearnMoreTopic => "formatrt";

        public string FilterCheckBoxText { get; }

        private IEnumerable<SystemImageChoice> AllChoices => 
            GetBaseSystemImageChoices(c => true)
                .Concat(_allLegacyChoices);

        /// <summary>
        /// Legacy headers are filtered too, which is why PopulateLegacyCategory and
        /// CreateCustomInstallationChoice set each header's IsSupportedByCurrentApplication.
        /// </summary>
        private IEnumerable<SystemImageChoice> FilteredChoices =>
            GetBaseSystemImageChoices(IsChoiceSupported)
                .Concat(_allLegacyChoices.Where(IsChoiceSupported));

        /// <summary>
        /// A lazy iterator re-run on every enumeration. If the filter rejects all three of three
        /// base images, it yields the header and then the zero-found placeholder.
        /// </summary>
        private IEnumerable<SystemImageChoice> GetBaseSystemImageChoices(Func<SystemImageChoice, bool> filter)
        {
            yield return _systemImageCategory;

            var anyVisibleImages = false;
            foreach (var c in _allBaseSystemImageChoices.Where(filter))
            {
                anyVisibleImages = true;
                yield return c;
            }

            // If no images will be shown in the dialog due to filtering, then display text indicating so
            if (!anyVisibleImages)
            {
                yield return _zeroFoundChoice;
            }
        }

        /// <summary>
        /// Recomputed on every access, so Contains and FirstOrDefault callers always see the list
        /// for the current filter state.
        /// </summary>
        public IEnumerable<SystemImageChoice> Choices => ShouldFilterChoices ? FilteredChoices : AllChoices;

        private bool IsChoiceSupported(SystemImageChoice choice) => choice.IsSupportedByCurrentApplication;

        public bool IsZeroFoundSelected => SelectedChoice is ZeroFoundChoice;

        public bool ShowOfflineSoftwareInstall => SelectedChoice.IsBaseSystemImage && OSInformation.OSType == OSType.Windows;

        public bool ShowSystemImageDownloadLink => IsZeroFoundSelected && OSInformation.OSType == OSType.Windows;

        public bool ShowSystemImageInstallText => IsZeroFoundSelected && OSInformation.OSType == OSType.LinuxRT;

        private static void OnOpenOfflineFeedLink() => OpenInfoCode(OfflineFeedInfoCode);

        private static void OnOpenDownloadImageLink() => OpenInfoCode(DownloadImageInfoCode);

        private static void OpenInfoCode(string infoCode) =>
            LaunchWebBrowserHelpers.LaunchWebBrowser(new Uri($"http://www.vendor.example/r/{infoCode}"));

        public SystemImageChoice SelectedChoice
        {
            get => _selectedChoice;
            set
            {
                if (SetPropertyValue(ref _selectedChoice, value))
                {
                    NotifyPropertyChanged(nameof(CurrentSelectionWarningMessage));
                    NotifyPropertyChanged(nameof(IsZeroFoundSelected));
                    NotifyPropertyChanged(nameof(ShowOfflineSoftwareInstall));

                    // Next is disabled for an unsupported non-base choice, for the zero-found
                    // placeholder, or for a choice with no SystemImage. A null selection gives
                    // false on the first test but true on the last.
                    var result = SelectedChoice?.IsBaseSystemImage == false && !SelectedChoice.IsSupportedByCurrentApplication;
                    result |= IsZeroFoundSelected;
                    result |= SelectedChoice?.SystemImage == null;

                    NavigateNextCommand.CanExecute = !result;
                }
            }
        }

        public string CurrentSelectionWarningMessage =>
            SelectedChoice?.FormatWarningMessage(
                    SoftwareManagementModel.CurrentApplicationName,
                    SoftwareManagementModel.CurrentApplicationVersion)
                ?? string.Empty;

        public bool ShowSshDisabledWarning
        {
            get { return _showSshDisabledWarning; }
            set { SetPropertyValue(ref _showSshDisabledWarning, value); }
        }

        public bool ShouldFilterChoices
        {
            // Reads as false whenever no filter exists, whatever the backing field holds.
            get => CanFilterChoices && _shouldFilterChoices;
            set
            {
                // Writes are ignored when no filter exists, so the backing field and any
                // notification stay unchanged.
                if (!CanFilterChoices)
                {
                    return;
                }

                if (SetPropertyValue(ref _shouldFilterChoices, value))
                {
                    // If we swap the current list and the selected entry is no longer in that list, then update it to
                    // some default value.
                    if (SelectedChoice != null && !Choices.Contains(SelectedChoice))
                    {
                        UpdateSelectedChoice();
                    }

                    NotifyPropertyChanged(nameof(Choices));
                }
            }
        }

        public bool CanFilterChoices => SoftwareManagementModel.RemoteSystemImageFilter != null;

        public SoftwareDialogAsyncCommand EnableSshCommand { get; private set; }

        /// <summary>
        /// Turns the warning off and copies that false into EnableSshCommand.CanExecute, so both
        /// are off after initialization.
        /// </summary>
        private void CheckSshSupport()
        {
            ShowSshDisabledWarning = false;
            EnableSshCommand.CanExecute = ShowSshDisabledWarning;
        }

        /// <summary>
        /// A SystemConfigurationException from enabling SSH is shown in a message box and the flow
        /// continues. The offline feed model is then initialized before the offline feed prompt
        /// page is initialized.
        /// </summary>
        private async Task EnableSshAsync()
        {
            PageNavigator.ShowProgress(LocalizedStrings.FormatDialog_EnableSSHProgressText, true);

            try
            {
                await SoftwareManagementModel.Session.EnableSshAsync().ConfigureAwait(true);
            }
            catch (SystemConfigurationException ex)
            {
                await PageNavigator.ShowMessageBoxAsync(ex.Message).ConfigureAwait(true);
            }

            await SoftwareManagementModel.InitializeOfflineFeedModelAsync().ConfigureAwait(true);

            var offlineFeedPromptPageViewModel = new OfflineFeedPromptPageViewModel(PageNavigator, SoftwareManagementModel);
            await offlineFeedPromptPageViewModel.InitializeAsync().ConfigureAwait(true);
        }

        public override async Task InitializeAsync(bool showProgress)
        {
            if (showProgress)
            {
                PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_Format_CheckingLocal, false);
            }

            // Must finish before UpdateChoices, which reads the cached image lists and installed
            // components from the model.
            await SoftwareManagementModel.InitializeRepositorySoftwareAsync().ConfigureAwait(true);

            // Sets the backing field directly, skipping the setter's reselection and notification;
            // UpdateChoices right after picks the selection from the filtered or unfiltered list.
            // Filtering starts on only if a filter exists and IsSystemImageInstalledAndDisallowed
            // is false.
            _shouldFilterChoices = CanFilterChoices && !SoftwareManagementModel.IsSystemImageInstalledAndDisallowed;
            UpdateChoices();

            CheckSshSupport();

            // Activates the page only after the choices and selection are in place.
            PageNavigator.SetActiveViewModel(this);
        }

        public void UpdateChoices()
        {
            // The set drops a duplicate when the installed image already appears in the cached
            // list, as judged by SoftwareComponent equality.
            var availableSystemImageSoftware = new HashSet<SoftwareComponent>(SoftwareManagementModel.CachedAvailableSystemImages);
            if (SoftwareManagementModel.InstalledSystemImage != null)
            {
                availableSystemImageSoftware.Add(SoftwareManagementModel.InstalledSystemImage);
            }

            var baseSystemImageChoices = GenerateSystemImageChoices(availableSystemImageSoftware);

            _allBaseSystemImageChoices.Clear();
            _allBaseSystemImageChoices.AddRange(baseSystemImageChoices);

            if (SoftwareManagementModel.Session.SupportsLegacyInstallation)
            {
                var legacyChoices = new List<SystemImageChoice>();

                var legacyCategoryChoice = new CategoryChoice(
                    LocalizedStrings.FormatDialog_LegacyInstallationTitle,
                    LocalizedStrings.FormatDialog_LegacyInstallationDetails,
                    false);
                legacyChoices.Add(legacyCategoryChoice);

                // Keeps the newest startup application per Id, with the installed application
                // replacing or joining them.
                var startupApps = FilterApplicationVersions(
                    SoftwareManagementModel.CachedAvailableLegacyStartupComponents,
                    SoftwareManagementModel.InstalledLegacySoftware);

                PopulateLegacyCategory(
                    legacyChoices,
                    GenerateSystemImageChoices(startupApps),
                    LocalizedStrings.FormatDialog_StartupApplicationSectionTitle,
                    legacyCategoryChoice);

                // ComponentType.Application components (the old Linux RT 3 installer startup components), in repositories,
                // should no longer show up in the installer, so filter them out.
                // But retain support for one that is installed, so that we can show it in the list in case the user wants to keep it.
                var legacySoftware = new HashSet<SoftwareComponent>(SoftwareManagementModel.CachedAvailableLegacySoftwareSets);
                // Only an installed software set is added here; an installed Application-type
                // component is handled by FilterApplicationVersions in the startup section.
                var installedLegacySoftware = SoftwareManagementModel.InstalledLegacySoftware?.ComponentType == ComponentType.SoftwareSet
                    ? SoftwareManagementModel.InstalledLegacySoftware
                    : null;

                if (installedLegacySoftware != null)
                {
                    legacySoftware.Add(installedLegacySoftware);
                }

                PopulateLegacyCategory(
                    legacyChoices,
                    GenerateSystemImageChoices(legacySoftware),
                    LocalizedStrings.FormatDialog_SoftwareSetSectionTitle,
                    legacyCategoryChoice);

                // The custom-install entry is always appended last in the legacy group, even when
                // both subsections are empty.
                legacyChoices.Add(CreateCustomInstallationChoice(legacyCategoryChoice));

                _allLegacyChoices = legacyChoices;
            }

            // Runs after both lists are rebuilt, so the selection is chosen from the fresh
            // entries.
            UpdateSelectedChoice();
        }

        /// <summary>
        /// Adds nothing for an empty section. Otherwise a subheader is added that is supported if
        /// any entry is, and the root legacy header becomes supported if any section is. For
        /// example, with two unsupported startup apps and one supported software set, the startup
        /// header is unsupported, the sets header is supported and the root becomes supported.
        /// </summary>
        private void PopulateLegacyCategory(
            IList<SystemImageChoice> allChoices,
            IEnumerable<SystemImageChoice> categoryChoices,
            string categoryTitle,
            SystemImageChoice rootLegacyCategory)
        {
            if (categoryChoices.Any())
            {
                var categorySupported = categoryChoices.Any(IsChoiceSupported);
                allChoices.Add(new CategoryChoice(categoryTitle, string.Empty, categorySupported));
                // Uses |= so a later section cannot clear support set by an earlier one.
                rootLegacyCategory.IsSupportedByCurrentApplication |= categorySupported;
                allChoices.AddRange(categoryChoices);
            }
        }

        private SystemImageChoice CreateCustomInstallationChoice(SystemImageChoice rootLegacyCategory)
        {
            // With no filter configured, custom install counts as supported.
            var isCustomInstallSupported = SoftwareManagementModel.RemoteSystemImageFilter?.IsSystemImageTypeAllowed(RemoteSystemImageType.CustomInstall) ?? true;

            var customInstallChoice = new CustomInstallationChoice();
            customInstallChoice.IsCurrentlyInstalled = SoftwareManagementModel.HasCustomInstall;
            customInstallChoice.IsSupportedByCurrentApplication = isCustomInstallSupported;

            rootLegacyCategory.IsSupportedByCurrentApplication |= isCustomInstallSupported;

            return customInstallChoice;
        }

        /// <summary>
        /// Chooses the first currently installed entry in the visible Choices, then the first base
        /// system image, then the zero-found placeholder, so the result is never null.
        /// </summary>
        private void UpdateSelectedChoice()
        {
            var firstInstalled = Choices.FirstOrDefault(c => c.IsCurrentlyInstalled);
            if (firstInstalled == null)
            {
                var firstBaseSystemImage = Choices.FirstOrDefault(c => c.IsBaseSystemImage);
                firstInstalled = firstBaseSystemImage ?? _zeroFoundChoice;
            }

            SelectedChoice = firstInstalled;
        }

        /// <summary>
        /// Groups by Id and keeps the highest PackageVersion in each group. For versions 1.0 and
        /// 2.0 of one Id, 2.0 is kept. An installed Application-type component of that Id, say 1.0,
        /// then takes 2.0's position; an installed Id not in the list is appended.
        /// </summary>
        private IReadOnlyList<SoftwareComponent> FilterApplicationVersions(
            IEnumerable<SoftwareComponent> applications,
            SoftwareComponent installedLegacySoftware)
        {
            var filteredList = applications
                .ToLookup(c => c.Id)
                .Select(g => g.OrderByDescending(c => new PackageVersion(c.Version)).First())
                .ToList();

            if (installedLegacySoftware?.ComponentType == ComponentType.Application)
            {
                var index = filteredList.FindIndex(c => c.Id == installedLegacySoftware.Id);
                if (index == -1)
                {
                    filteredList.Add(installedLegacySoftware);
                }
                else
                {
                    filteredList[index] = installedLegacySoftware;
                }
            }

            return filteredList;
        }

        /// <summary>
        /// Ordered by Version descending with NaturalSortComparer, ties broken by Title, and
        /// materialized so later enumerations do not re-sort.
        /// </summary>
        private IReadOnlyList<SystemImageChoice> GenerateSystemImageChoices(IEnumerable<SoftwareComponent> components) =>
            components
                .OrderByDescending(x => x.Version, new NaturalSortComparer())
                .ThenBy(x => x.Title)
                .Select(x => CreateSystemImageChoice(x))
                .ToList();

        /// <summary>
        /// A component is marked installed if it equals either the installed system image or the
        /// installed legacy software.
        /// </summary>
        private SystemImageChoice CreateSystemImageChoice(SoftwareComponent softwareComponent) => new(softwareComponent, null)
        {
            IsCurrentlyInstalled = IsInstalledComponent(softwareComponent),
            IsSupportedByCurrentApplication = SoftwareManagementModel.IsSystemImageAllowed(softwareComponent)
        };

        private bool IsInstalledComponent(SoftwareComponent component) =>
            component.Equals(SoftwareManagementModel.InstalledSystemImage) ||
            component.Equals(SoftwareManagementModel.InstalledLegacySoftware);

        protected override Task OnNextAsync()
        {
            // With no selection, nothing happens and the page stays.
            if (SelectedChoice == null)
            {
                return Task.CompletedTask;
            }

            BasePageViewModel nextPage;

            var selectedSoftwareComponent = SelectedChoice.SystemImage;

            // Reselecting the already installed image skips formatting and goes to the page given
            // at construction.
            if (selectedSoftwareComponent.Equals(SoftwareManagementModel.InstalledSystemImage))
            {
                nextPage = PickNextPageWhenNotFormatting();
            }
            else if (ShouldWarnOnNextPage(selectedSoftwareComponent))
            {
                nextPage = new FormatWarningPageViewModel(
                    SoftwareManagementModel,
                    this,
                    selectedSoftwareComponent);
            }
            else
            {
                nextPage = new FormatPageViewModel(
                    PageNavigator,
                    SoftwareManagementModel,
                    selectedSoftwareComponent);
            }

            // Note: While this code path initiates an asynchronous operation, it doesn't actually wait for it to
            // complete. Rather, it asks the model to _start_ that operation in the background and then navigates away
            // from this page into the page where background operation results are handled. This is why we don't
            // show progress on this app. :/
            return nextPage.InitializeAsync();
        }

        /// <summary>
        /// Only three page values are handled; any other value passed as nextPageIfNothingChanged
        /// throws when this path is taken.
        /// </summary>
        private BasePageViewModel PickNextPageWhenNotFormatting()
        {
            switch (_nextPageIfNothingChanged)
            {
                case SoftwareDialogPage.OfflineFeedPrompt:
                    return new OfflineFeedPromptPageViewModel(PageNavigator, SoftwareManagementModel);
                case SoftwareDialogPage.SetAdministratorPassword:
                    return new SetPasswordPageViewModel(PageNavigator, SoftwareManagementModel, GetFormatSuccessMessage());
                case SoftwareDialogPage.EnvironmentSelection:
                    return new EnvironmentSelectionPageViewModel(
                        PageNavigator,
                        SoftwareManagementModel,
                        GetFormatSuccessMessage(),
                        SoftwareDialogPage.SystemImageSelection);
                default:
                    throw new InvalidOperationException("Unexpected next page");
            }
        }

        private string GetFormatSuccessMessage() =>
            string.Format(CultureInfo.CurrentCulture, LocalizedStrings.FormatDialog_SuccessDescription,
                SoftwareManagementModel.Hostname);

        /// <summary>
        /// The checks short-circuit, so FormatRequiresBootFlowMigration is consulted only when no
        /// image, legacy software or custom install is present.
        /// </summary>
        private bool ShouldWarnOnNextPage(SoftwareComponent selectedImage) =>
            SoftwareManagementModel.InstalledSystemImage != null ||
            SoftwareManagementModel.InstalledLegacySoftware != null ||
            SoftwareManagementModel.HasCustomInstall ||
            SoftwareManagementModel.FormatRequiresBootFlowMigration(selectedImage);
    }
}
