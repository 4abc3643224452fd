/*
 * Builds the add, update and remove tabs of the package selection page from what the target has
 * installed and what its feeds offer. The install review page is reached only once some row is
 * selected. InitializeAsync must run before any rows exist; until then all three groups are one
 * shared empty group. Every row reports its selection changes to OnSelectionUpdated, which enables
 * Next while any row on any tab is selected. The recommended package names read during
 * initialization also drive ResetSelection. The other two commands open the system image and
 * programming environment pages on the same model.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Wizard page where the user picks the packages to add, update and remove, one tab each.
    /// Recommended packages start selected on the add tab.
    /// </summary>
    internal sealed class PackageSelectionPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// This one empty group stands in for all three tabs until InitializeAsync replaces them,
        /// so AllRows and UpdateTabHeader work before any query.
        /// </summary>
        private readonly SelectableComponentGroup _noComponents = new SelectableComponentGroup(Enumerable.Empty<SelectableComponentViewModel>());
        /// <summary>
        /// This stays empty until InitializeAsync, so ResetSelection selects nothing if it runs
        /// before then.
        /// </summary>
        private IReadOnlyCollection<string> _recommendedPackages = new string[0];
        private SelectableComponentGroup _addableSoftware;
        private SelectableComponentGroup _updatableSoftware;
        private SelectableComponentGroup _removableSoftware;
        private PackageSelectionTab _selectedTab;
        private bool _includeRecommendedPackages = true;

        public PackageSelectionPageViewModel(IPageNavigator pageNavigator, SoftwareManagementModel softwareManagementModel)
            : base(pageNavigator, SoftwareDialogPage.PackageSelection, MultistageDialogState.Ready)
        {
            SoftwareManagementModel = softwareManagementModel;
            // All three groups start as the same empty instance.
            _addableSoftware = _updatableSoftware = _removableSoftware = _noComponents;

            OperationDescription = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.PackageSelectionPage_DescriptionFormat, softwareManagementModel.Hostname);

            // Next stays disabled until a row is selected.
            NavigateNextCommand.SetCanExecute(false);
            NavigateNextCommand.Text = LocalizedStrings.InstallDialog_ReviewChangesButton;
            CloseCommand.CanExecute = true;

            ResetSelectionCommand = new SoftwareDialogCommand(ResetSelection, LocalizedStrings.InstallDialog_ResetPackageSelectionToDefault);
            ChangeSystemImageCommand = new SoftwareDialogAsyncCommand(OnChangeSystemImageAsync, LocalizedStrings.InstallDialog_ChangeSystemImage, System.Windows.Visibility.Visible);
            ChangeProgrammingEnvironmentCommand = new SoftwareDialogAsyncCommand(OnChangeProgrammingEnvironmentAsync, LocalizedStrings.InstallDialog_ChangeProgrammingEnvironment, System.Windows.Visibility.Visible);
        }

        public override string LearnMoreTopic => "installpkg";

        public override bool ShowSystemImageHeader => true;

        public SoftwareManagementModel SoftwareManagementModel { get; }

        public SelectableComponentGroup AddableSoftware
        {
            get => _addableSoftware;
            private set => SetPropertyValue(ref _addableSoftware, value);
        }

        public SelectableComponentGroup UpdatableSoftware
        {
            get => _updatableSoftware;
            private set
            {
                // UpdateTabHeader is derived from this group, so it is announced only when the
                // group actually changes.
                if (SetPropertyValue(ref _updatableSoftware, value))
                {
                    NotifyPropertyChanged(nameof(UpdateTabHeader));
                }
            }
        }

        public SelectableComponentGroup RemovableSoftware
        {
            get => _removableSoftware;
            private set => SetPropertyValue(ref _removableSoftware, value);
        }

        /// <summary>
        /// The update tab counts its rows, so available updates are seen from the other tabs.
        /// </summary>
        public string UpdateTabHeader => UpdatableSoftware.IsEmpty
            ? LocalizedStrings.TabHeader_Update
            : string.Format(CultureInfo.CurrentCulture, LocalizedStrings.TabHeader_UpdateWithCount, UpdatableSoftware.Count());

        public PackageSelectionTab SelectedTab
        {
            get => _selectedTab;
            set => SetPropertyValue(ref _selectedTab, value);
        }

        /// <summary>
        /// Whether the install also brings in the packages that the selected ones recommend.
        /// </summary>
        public bool IncludeRecommendedPackages
        {
            get => _includeRecommendedPackages;
            set => SetPropertyValue(ref _includeRecommendedPackages, value);
        }

        public string InstalledSystemImageTitle => SoftwareManagementModel.InstalledSystemImage?.Title ?? string.Empty;

        public string ProgrammingEnvironmentVersion => SoftwareManagementModel.CurrentProgrammingEnvironment?.Version ?? string.Empty;

        public SoftwareDialogCommand ResetSelectionCommand { get; }

        public SoftwareDialogAsyncCommand ChangeSystemImageCommand { get; }

        public SoftwareDialogAsyncCommand ChangeProgrammingEnvironmentCommand { get; }

        /// <summary>
        /// An installed package can appear both as an update row and as a remove row, so the same
        /// package may count twice here.
        /// </summary>
        private IEnumerable<SelectableComponentViewModel> AllRows => AddableSoftware.Concat(UpdatableSoftware).Concat(RemovableSoftware);

        /// <summary>
        /// Reads the installed and available software and the recommended packages, builds the
        /// rows of the three tabs, then shows this page.
        /// </summary>
        public override async Task InitializeAsync(bool showProgress)
        {
            // When showProgress is false, the caller's own progress display stays as it is.
            if (showProgress)
            {
                PageNavigator.ShowProgress(string.Format(CultureInfo.CurrentCulture, LocalizedStrings.InstallDialog_DetailedLoadingMessageFormat, SoftwareManagementModel.Hostname));
            }

            var session = SoftwareManagementModel.Session;
            // The installed system image is left out, so it is never offered for update or
            // removal.
            var installed = (await session.GetInstalledSoftwareComponentsAsync())
                .Where(c => !c.Equals(SoftwareManagementModel.InstalledSystemImage))
                .ToList();
            // The lookup groups every available version under its Id. For example, two feed
            // versions of package "a" become one group holding two entries.
            var available = (await session.GetRepositorySoftwareComponentsAsync()).ToLookup(c => c.Id);
            // The recommendations are read before the add rows are built because CreateForAdd
            // takes them.
            _recommendedPackages = await GetRecommendedPackagesAsync();

            // Add rows are the available Ids with no installed component of that Id, one row per
            // Id carrying all of its versions.
            AddableSoftware = CreateGroup(available
                .Where(versions => installed.All(c => c.Id != versions.Key))
                .Select(versions => SelectableComponentViewModel.CreateForAdd(versions, _recommendedPackages)));
            // Update rows are the installed components that have some available version. A null
            // result from CreateForUpdate means no row for that component.
            UpdatableSoftware = CreateGroup(installed
                .Where(c => available.Contains(c.Id))
                .Select(c => SelectableComponentViewModel.CreateForUpdate(c, available[c.Id]))
                .Where(row => row != null));
            // Every installed component except the system image gets a remove row.
            RemovableSoftware = CreateGroup(installed.Select(SelectableComponentViewModel.CreateForRemove));

            // The Next state is computed once after the rows are built, because rows may already
            // start selected.
            OnSelectionUpdated();
            // The base step runs only after all three groups are set.
            await base.InitializeAsync(showProgress);
        }

        protected override Task OnNextAsync()
        {
            // The review page is given this page itself, so it works from the selection as it
            // stands when Next is pressed.
            var reviewPage = new InstallReviewPageViewModel(PageNavigator, this);
            return reviewPage.InitializeAsync();
        }

        private async Task<IReadOnlyCollection<string>> GetRecommendedPackagesAsync()
        {
            try
            {
                // Only SystemConfigurationException falls back to an empty list; any other
                // exception propagates to the caller of InitializeAsync.
                return (await SoftwareManagementModel.GetInitialRecommendedPackagesAsync()).ToList();
            }
            catch (SystemConfigurationException)
            {
                // The recommendations only preselect rows; without them nothing starts selected.
                return new string[0];
            }
        }

        private SelectableComponentGroup CreateGroup(IEnumerable<SelectableComponentViewModel> rows)
        {
            // Rows are sorted by title using the current culture and ignoring case. For example,
            // "beta" comes before "Gamma".
            var group = new SelectableComponentGroup(rows.OrderBy(row => row.Title, System.StringComparer.CurrentCultureIgnoreCase));
            foreach (var row in group)
            {
                // Any row changing on any tab re-evaluates Next across all tabs.
                row.SelectionUpdated += (sender, e) => OnSelectionUpdated();
            }

            return group;
        }

        private void OnSelectionUpdated()
        {
            // For example, with one update row selected and nothing else, Next is enabled;
            // clearing that row disables it again.
            NavigateNextCommand.CanExecute = AllRows.Any(row => row.IsSelected);
        }

        /// <summary>
        /// Selects the recommended packages again and nothing else.
        /// </summary>
        private void ResetSelection()
        {
            foreach (var row in AllRows)
            {
                // Only add rows, which have no installed component, can be selected by this step,
                // and only if their package is recommended. With recommendations {"x"}, the add
                // row for "x" is selected, while update and remove rows for "x" are cleared.
                row.IsSelected = row.InstalledComponent == null && _recommendedPackages.Contains(row.PackageName);
            }
        }

        private Task OnChangeSystemImageAsync()
        {
            // The system image page works on the same model and session as this page.
            var systemImagePage = new SystemImageSelectionPageViewModel(PageNavigator, SoftwareManagementModel, SoftwareDialogPage.OfflineFeedPrompt);
            return systemImagePage.InitializeAsync();
        }

        private Task OnChangeProgrammingEnvironmentAsync()
        {
            // The environment page reuses this page's description text and is given
            // PackageSelection as its page value.
            var environmentPage = new EnvironmentSelectionPageViewModel(PageNavigator, SoftwareManagementModel, OperationDescription, SoftwareDialogPage.PackageSelection);
            return environmentPage.InitializeAsync();
        }
    }
}
