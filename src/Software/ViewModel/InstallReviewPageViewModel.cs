/*
 * Shows the review page of the software dialog: it previews what installing and removing the
 * user's selections would change and lets the user continue only when the preview says the changes
 * can be made. All selections are read through the wrapped package selection page view model.
 * InitializeAsync runs the preview while ChangesToReview is empty, sorts the result into review
 * groups and sets Back and Next. Back returns to the selection page; Next starts the progress page
 * with add and remove lists that also hold the extra removals found by the preview.
 */
using System;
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
    internal sealed class InstallReviewPageViewModel : BasePageViewModel
    {
        public InstallReviewPageViewModel(IPageNavigator pageNavigator, PackageSelectionPageViewModel packageSelectionViewModel)
            : base(pageNavigator, SoftwareDialogPage.InstallReview, MultistageDialogState.RunningOperation)
        {
            SelectionPageViewModel = packageSelectionViewModel;

            // Both commands start off and are set only after the preview, so the user cannot
            // continue before the changes are known.
            NavigateBackCommand.SetCanExecute(false);
            NavigateNextCommand.SetCanExecute(false);
            NavigateNextCommand.Text = LocalizedStrings.InstallDialog_ContinueButton;

            CloseCommand.CanExecute = true;

            CannotCloseApplicationWarningMessage = string.Format(
                CultureInfo.CurrentCulture,
                LocalizedStrings.ReviewPageWarningMessageFormat,
                SoftwareManagementModel.CurrentApplicationName);
        }

        public override string OperationDescription
        {
            get { return HasChangesToReview ? string.Empty : LocalizedStrings.InstallDialog_CalculatingChanges; }
        }

        public string CannotCloseApplicationWarningMessage { get; }

        public PackageSelectionPageViewModel SelectionPageViewModel { get; }

        public SoftwareManagementModel SoftwareManagementModel => SelectionPageViewModel.SoftwareManagementModel;

        public SelectableComponentGroup AddableSoftware => SelectionPageViewModel.AddableSoftware;

        public SelectableComponentGroup UpdatableSoftware => SelectionPageViewModel.UpdatableSoftware;

        public SelectableComponentGroup RemovableSoftware => SelectionPageViewModel.RemovableSoftware;

        public bool IncludeRecommendedPackages => SelectionPageViewModel.IncludeRecommendedPackages;

        private IEnumerable<SoftwareComponent> _additionalDependenciesToRemove = Enumerable.Empty<SoftwareComponent>();

        private IReadOnlyCollection<ReviewComponentGroup> _changesToReview = Array.Empty<ReviewComponentGroup>();

        public IReadOnlyCollection<ReviewComponentGroup> ChangesToReview
        {
            get { return _changesToReview; }

            private set
            {
                // HasChangesToReview is derived from this list, so its change notice is raised
                // here, only when SetPropertyValue reports the list changed.
                if (SetPropertyValue(ref _changesToReview, value))
                {
                    NotifyPropertyChanged(nameof(HasChangesToReview));
                }
            }
        }

        public bool HasChangesToReview => ChangesToReview.Any();

        public override async Task InitializeAsync(bool showProgress)
        {
            try
            {
                // A filled list is kept on later calls; a preview that produced no groups at all
                // is run again.
                if (HasChangesToReview == false)
                {
                    PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_CalculatingChanges, LocalizedStrings.InstallDialog_CalculatingChanges, false);
                    SoftwareOperationResult result = await QueryCanInstallWithDependenciesAsync();
                    // The result's CanInstallUninstall alone decides whether Next is enabled; Back
                    // is enabled in either case.
                    bool canInstallWithDependencies = SetChangesToReviewFromPreviewResults(result);

                    NavigateBackCommand.CanExecute = true;
                    NavigateNextCommand.CanExecute = canInstallWithDependencies;
                }

                DialogStateIfHidden = MultistageDialogState.Ready;
                PageNavigator.SetActiveViewModel(this);
            }
            catch (SystemConfigurationException ex)
            {
                // A failed preview goes straight to the failure page, and this page is never made
                // active.
                InstallFailedPageViewModel viewModel = new InstallFailedPageViewModel(PageNavigator, ex.FormatUserVisibleMessage(), SoftwareManagementModel.Hostname);
                await viewModel.InitializeAsync();
            }
        }

        private async Task<SoftwareOperationResult> QueryCanInstallWithDependenciesAsync()
        {
            // We have to actually include the user specified software in the preview because
            // they could have selected different versions of things than the model currently has
            // as active.
            List<SoftwareComponent> softwareToRemove = GetSelectedVersionComponents(RemovableSoftware).ToList();
            SoftwareOperationResult result = await SoftwareManagementModel.QueryCanInstallWithDependenciesAsync(
                GetSoftwareToAdd(),
                softwareToRemove,
                IncludeRecommendedPackages);

            // Taken once from the result and the selections of this preview. It records the
            // removals the resolver added beyond the user's own choices, and GetSoftwareToRemove
            // later includes them in the uninstall.
            _additionalDependenciesToRemove = result.ComponentsToUninstall.Where(x => !softwareToRemove.Contains(x)).ToList();

            return result;
        }

        /// <summary>
        /// Sorts the preview into five groups: user and automatic removals, user and automatic
        /// installs, and broken dependencies. Empty groups are dropped, so a preview with nothing
        /// to show leaves ChangesToReview empty. Returns whether the preview allows the operation.
        /// </summary>
        private bool SetChangesToReviewFromPreviewResults(SoftwareOperationResult result)
        {
            ReviewComponentGroup userRemove = ReviewComponentGroup.CreateForUserRemove();
            ReviewComponentGroup autoRemove = ReviewComponentGroup.CreateForAutoRemove();
            ReviewComponentGroup userInstall = ReviewComponentGroup.CreateForUserInstall();
            ReviewComponentGroup autoInstall = ReviewComponentGroup.CreateForAutoInstall();
            ReviewComponentGroup brokenDependency = ReviewComponentGroup.CreateForBrokenDependency();

            // Updates and additions are merged so an install found in either list can be matched
            // to the user's row.
            SelectableComponentGroup installableSoftware = new SelectableComponentGroup(UpdatableSoftware.Concat(AddableSoftware));

            FillSoftwareGroups(RemovableSoftware, result.ComponentsToUninstall, userRemove, autoRemove);
            FillSoftwareGroups(installableSoftware, result.ComponentsToInstall, userInstall, autoInstall);
            FillBrokenDependenciesGroup(result, brokenDependency);

            ReviewComponentGroup[] groups = new[]
            {
                userRemove,
                autoRemove,
                userInstall,
                autoInstall,
                brokenDependency
            };

            // Example: a result that only uninstalls one selected package leaves just the
            // user-removal group in the list.
            ChangesToReview = groups.Where(c => c.Children.Any()).ToList();

            return result.CanInstallUninstall;
        }

        protected override void OnBack()
        {
            PageNavigator.SetActiveViewModel(SelectionPageViewModel);
        }

        protected override async Task OnNextAsync()
        {
            // Both lists are built again from the current selections; the remove list also carries
            // the extra removals recorded by the last preview.
            InstallProgressPageViewModel viewModel = new InstallProgressPageViewModel(
                PageNavigator,
                SoftwareManagementModel,
                GetSoftwareToAdd(),
                GetSoftwareToRemove(),
                IncludeRecommendedPackages);
            await viewModel.InitializeAsync();
        }

        private IReadOnlyList<SoftwareComponent> GetSoftwareToAdd()
        {
            return GetSelectedVersionComponents(AddableSoftware).Concat(GetSelectedVersionComponents(UpdatableSoftware)).ToList();
        }

        private string[] GetSoftwareToRemove()
        {
            // Removals go out as component Ids; an extra removal is never one the user had
            // selected at preview time, because the preview excluded those.
            return GetSelectedVersionComponents(RemovableSoftware).Concat(_additionalDependenciesToRemove).Select(x => x.Id).ToArray();
        }

        private IEnumerable<SoftwareComponent> GetSelectedVersionComponents(IEnumerable<SelectableComponentViewModel> software)
        {
            // Only selected rows count, each taken at the version the user chose rather than the
            // model's active one.
            return software.Where(x => x.IsSelected).Select(x => x.SelectedVersionComponent.SoftwareComponent);
        }

        private void FillBrokenDependenciesGroup(SoftwareOperationResult result, ReviewComponentGroup brokenDependency)
        {
            foreach (Dependency dependency in result.BrokenDependencies)
            {
                string dependencyText = dependency.FormatUserVisibleDescription();
                // Each broken dependency is listed under its depender with the readable
                // description, and with the flag set to true, where FillSoftwareGroups passes
                // false.
                ReviewComponentViewModel viewModel = new ReviewComponentViewModel(dependency.Depender, dependencyText, true);
                brokenDependency.Children.Add(viewModel);
            }
        }

        private void FillSoftwareGroups(
            SelectableComponentGroup softwareComponentGroup,
            IEnumerable<SoftwareComponent> softwareComponents,
            ReviewComponentGroup userGroup,
            ReviewComponentGroup autoGroup)
        {
            // Matches rows to result components by PackageName against Id; a component with no
            // matching row is not listed. Example: rows A selected and B not, with result A, B and
            // C, puts A in the user group, B in the automatic group, and C nowhere.
            var itemsInGroup = softwareComponentGroup.Join(
                softwareComponents,
                s => s.PackageName,
                i => i.Id,
                (s, i) => new { isSelected = s.IsSelected, component = i });

            foreach (var item in itemsInGroup)
            {
                ReviewComponentGroup group = item.isSelected ? userGroup : autoGroup;
                ReviewComponentViewModel viewModel = new ReviewComponentViewModel(item.component, null, false);
                group.Children.Add(viewModel);
            }
        }
    }
}
