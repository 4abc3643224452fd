/*
 * Runs one dialog page where the user picks a programming environment type and, for
 * CurrentGeneration, a version. InitializeAsync must run before anything else reads the page: it
 * stops any offline feed hosting, refreshes the model's supported environments, derives the newest
 * NextGeneration entry and a newest-first CurrentGeneration list, and preselects a choice. If
 * neither kind exists, it hands over to the offline feed prompt page instead. OnNextAsync maps the
 * selection to an environment and, when that differs from the model's current instance, removes
 * the installed runtime and switches the feed before moving on. A SystemConfigurationException
 * brings the dialog back to this page with an error description and a message box.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Software.Model;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// The previous page sets the workflow: FormatProgress or SetAdministratorPassword mean the
    /// format workflow, which changes the Next text, back navigation and preselection.
    /// </summary>
    internal sealed class EnvironmentSelectionPageViewModel : BasePageViewModel
    {
        private readonly SoftwareManagementModel _softwareManagementModel;
        private readonly SoftwareDialogPage _previousPage;
        /// <summary>
        /// Newest NextGeneration environment, or null when none is supported; null makes CanUseNxg
        /// false and NxgRadioButtonText show no version.
        /// </summary>
        private ProgrammingEnvironment _latestNxgEnvironment;
        /// <summary>
        /// CurrentGeneration environments ordered newest version first by the natural sort
        /// comparer; assigned only by InitializeAsync, so it is null before that.
        /// </summary>
        private IReadOnlyList<ProgrammingEnvironment> _currentGenVersionChoices;

        /// <summary>
        /// Snapshot of the model's current environment taken during initialization and compared
        /// against the selection for the warning.
        /// </summary>
        private ProgrammingEnvironment _currentProgrammingEnvironment;
        private ProgrammingEnvironmentType _selectedProgrammingEnvironmentType;
        private string _selectedCurrentGenVersion;
        /// <summary>
        /// Whether a runtime was found installed during initialization; the change warning can only
        /// show when this is true.
        /// </summary>
        private bool _isRuntimeInstalled;
        
        public EnvironmentSelectionPageViewModel(IPageNavigator pageNavigator, SoftwareManagementModel softwareManagementModel, string operationDescription,
            SoftwareDialogPage previousPage) : base(pageNavigator, SoftwareDialogPage.EnvironmentSelection, MultistageDialogState.DynamicStart)
        {
            _softwareManagementModel = softwareManagementModel;
            OperationDescription = operationDescription;
            _previousPage = previousPage;

            // It doesn't feel right to call this method here, but there's only the option to update the version
            // when transitioning to this page.
            NavigateNextCommand.Text = IsFormatWorkflow ? LocalizedStrings.Dialog_NextButton : LocalizedStrings.Dialog_OkButton;
            // Next is always enabled and visible; its text is Next in the format workflow and OK
            // otherwise.
            NavigateNextCommand.SetCanExecute(canExecute: true, visibility: Visibility.Visible);
            // Back is offered in the format workflow and after the system image selection page,
            // the cases with a page to return to.
            var canNavigateBack = IsFormatWorkflow || _previousPage == SoftwareDialogPage.SystemImageSelection;
            // Without a page to return to, Back is collapsed rather than only disabled.
            NavigateBackCommand.SetCanExecute(canExecute: canNavigateBack, visibility: canNavigateBack ? Visibility.Visible : Visibility.Collapsed);
        }

        public override string LearnMoreTopic => "programenv";

        public bool CanUseNxg => (_latestNxgEnvironment != null);

        /// <summary>
        /// With no NextGeneration environment the version argument is null, which String.Format
        /// inserts as empty text.
        /// </summary>
        public string NxgRadioButtonText => String.Format(CultureInfo.CurrentCulture, LocalizedStrings.InstallDialog_EnvironmentSelectionPage_LabViewNxgOption, _latestNxgEnvironment?.Version);
        /// <summary>
        /// Valid only after InitializeAsync has filled the choice list.
        /// </summary>
        public IEnumerable<string> SupportedCurrentGenVersions => _currentGenVersionChoices.Select(x => x.Version);
        
        public ProgrammingEnvironmentType SelectedProgrammingEnvironmentType
        {
            get => _selectedProgrammingEnvironmentType;
            set
            {
                // The warning is re-notified only when SetPropertyValue reports a change, so
                // bindings refresh just on real selection changes.
                if (SetPropertyValue(ref _selectedProgrammingEnvironmentType, value))
                {
                    NotifyPropertyChanged(nameof(ShowChangeEnvironmentWarning));
                }
            }
        }

        public string SelectedCurrentGenVersion
        {
            get => _selectedCurrentGenVersion;
            set
            {
                if (SetPropertyValue(ref _selectedCurrentGenVersion, value))
                {
                    NotifyPropertyChanged(nameof(ShowChangeEnvironmentWarning));
                }
            }
        }

        /// <summary>
        /// True only when a runtime is installed and the selection is not the current environment.
        /// </summary>
        public bool ShowChangeEnvironmentWarning => _isRuntimeInstalled && !IsCurrentEnvironmentSelected();
        
        private bool IsCurrentEnvironmentSelected()
        {
            // Type must match first; the version is compared only for CurrentGeneration, so any
            // NextGeneration selection matches a current NextGeneration environment regardless of
            // version.
            return (SelectedProgrammingEnvironmentType == _currentProgrammingEnvironment.ProgrammingEnvironmentType &&
                    (SelectedProgrammingEnvironmentType != ProgrammingEnvironmentType.CurrentGeneration || SelectedCurrentGenVersion == _currentProgrammingEnvironment.Version));
        }
        
        /// <summary>
        /// Reaching this page from format progress or the password page marks the format workflow.
        /// </summary>
        private bool IsFormatWorkflow => _previousPage == SoftwareDialogPage.FormatProgress || _previousPage == SoftwareDialogPage.SetAdministratorPassword;

        public override async Task InitializeAsync(bool showProgress)
        {
            // Stop hosting feeds (without clearing the feeds) so user can change the feeds locally if they change the relevant settings.
            // Intentionally make this call before checking the network connection.
            // We do this because if we navigate away from the workflow (because the button is disabled) then the user won't be
            // prompted to change the feeds back to their original value if they've made any changes when interacting with this dialog.
            if (_softwareManagementModel.OfflineFeedModel.IsHostingFeeds)
            {
                // The progress text is optional, but feed hosting is stopped either way.
                if (showProgress)
                {
                    PageNavigator.ShowProgress(LocalizedStrings.PackageSelectionPage_ClosingMessage);
                }
                await _softwareManagementModel.OfflineFeedModel.StopHostingFeedsAsync().ConfigureAwait(true);
            }

            if (showProgress)
            {
                PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_LoadingAvailableProgrammingEnvironments);
            }

            // The supported list is refreshed before the queries below read it.
            await _softwareManagementModel.UpdateProgrammingEnvironmentAsync().ConfigureAwait(true);

            var naturalSortComparer = new NaturalSortComparer();
            // The newest NextGeneration entry is chosen by its feed name, not by its Version.
            _latestNxgEnvironment = _softwareManagementModel.SupportedProgrammingEnvironments
                .Where(x => x.ProgrammingEnvironmentType == ProgrammingEnvironmentType.NextGeneration)
                .OrderByDescending(x => x.SoftwareFeed.Name, naturalSortComparer)
                .FirstOrDefault();

            _currentGenVersionChoices = _softwareManagementModel.SupportedProgrammingEnvironments
                .Where(x => x.ProgrammingEnvironmentType == ProgrammingEnvironmentType.CurrentGeneration)
                .OrderByDescending(x => x.Version, naturalSortComparer)
                .ToList();

            // With nothing to choose, base initialization for this page is not run; the offline
            // feed prompt page is initialized instead.
            if (!SupportedCurrentGenVersions.Any() && !CanUseNxg)
            {
                try
                {
                    var offlineFeedViewModel = new OfflineFeedPromptPageViewModel(PageNavigator, _softwareManagementModel);
                    await offlineFeedViewModel.InitializeAsync().ConfigureAwait(true);
                }
                catch (SystemConfigurationException e)
                {
                    await HandleExceptionAsync(e, LocalizedStrings.InstallDialog_ModifyFeedsFailed);
                }
            }
            else
            {
                // The snapshot must exist before preselection, because
                // GetProgrammingEnvironmentToSelect and GetCurrentGenVersionToSelect both read it.
                _currentProgrammingEnvironment = _softwareManagementModel.CurrentProgrammingEnvironment;
                var environmentToSelect = GetProgrammingEnvironmentToSelect();
                // Set before the selection properties so their change notifications evaluate the
                // warning with the final installed state.
                _isRuntimeInstalled = await _softwareManagementModel.IsRuntimeInstalledAsync().ConfigureAwait(true);
                // A version is chosen even when the preselected type is not CurrentGeneration, so
                // the version list already has a selection if the user switches to it.
                SelectedCurrentGenVersion = GetCurrentGenVersionToSelect(environmentToSelect);
                SelectedProgrammingEnvironmentType = environmentToSelect.ProgrammingEnvironmentType;

                // Base initialization runs only once a selection exists.
                await base.InitializeAsync(showProgress).ConfigureAwait(true);
            }
        }

        protected override async Task OnNextAsync()
        {
            ProgrammingEnvironment programmingEnvironment;
            switch (SelectedProgrammingEnvironmentType)
            {
                case ProgrammingEnvironmentType.CurrentGeneration:
                    // First throws if SelectedCurrentGenVersion matches none of the listed
                    // versions, so the selected version must come from that list.
                    programmingEnvironment = _currentGenVersionChoices.First(x => x.Version == SelectedCurrentGenVersion);
                    break;
                case ProgrammingEnvironmentType.NextGeneration:
                    programmingEnvironment = _latestNxgEnvironment;
                    break;
                default:
                    // Any other type maps to the shared OtherProgrammingEnvironment instance.
                    programmingEnvironment = ProgrammingEnvironment.OtherProgrammingEnvironment;
                    break;
            }

            // The error text starts as the update failure and switches once the environment step
            // succeeds, so a later failure reports a feed modification problem instead.
            var errorMessage = LocalizedStrings.InstallDialog_EnvironmentSelectionPage_FailedToUpdateDescription;
            try
            {
                // Reference comparison: only the exact instance the model reports as current skips
                // runtime removal and the feed change.
                if (!ReferenceEquals(programmingEnvironment, _softwareManagementModel.CurrentProgrammingEnvironment))
                {
                    var message = FormatDescriptionWithHostname(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_DetailedRemovingSoftwareDescriptionFormat);
                    PageNavigator.ShowProgress(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_RemovingSoftware, message);
                    // The installed runtime is removed before the feed is changed.
                    await _softwareManagementModel.RemoveInstalledRuntimeAsync().ConfigureAwait(true);
                    
                    var progressMessage = FormatDescriptionWithHostname(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_UpdatingProgrammingEnvironmentFormat);
                    PageNavigator.ShowProgress(progressMessage);
                    await _softwareManagementModel.ChangeProgrammingEnvironmentFeedAsync(programmingEnvironment).ConfigureAwait(true);
                }
                errorMessage = LocalizedStrings.InstallDialog_ModifyFeedsFailed;

                // The offline feed prompt follows whether or not the environment changed.
                var nextPage = new OfflineFeedPromptPageViewModel(PageNavigator, _softwareManagementModel);
                await nextPage.InitializeAsync().ConfigureAwait(true);
            }
            catch (SystemConfigurationException e)
            {
                await HandleExceptionAsync(e, errorMessage);
            }
        }

        protected override void OnBack()
        {
            // Back builds a new instance of the previous page; the password page receives an empty
            // string.
            if (_previousPage == SoftwareDialogPage.SetAdministratorPassword)
            {
                var setPasswordPageViewModel = new SetPasswordPageViewModel(PageNavigator, _softwareManagementModel, string.Empty);
                PageNavigator.SetActiveViewModel(setPasswordPageViewModel);
            }
            else if (_previousPage == SoftwareDialogPage.FormatProgress || _previousPage == SoftwareDialogPage.SystemImageSelection)
            {
                // FormatProgress also leads back to system image selection, whose choices are
                // updated before it becomes active; other previous pages make Back do nothing.
                var systemImageSelectionPage = new SystemImageSelectionPageViewModel(PageNavigator, _softwareManagementModel, SoftwareDialogPage.EnvironmentSelection);
                systemImageSelectionPage.UpdateChoices();
                PageNavigator.SetActiveViewModel(systemImageSelectionPage);
            }
        }

        private ProgrammingEnvironment GetProgrammingEnvironmentToSelect()
        {
            // Outside the format workflow the model's current environment is preselected as is.
            if (!IsFormatWorkflow)
            {
                return _softwareManagementModel.CurrentProgrammingEnvironment;
            }

            // LREDUX-1489 If multiple NXG and G versions on a feed, users have to select a version to install explicitly.
            // So, the code picks the version to Select from among the verions that are explicitly allowed by Remote Systems Coordinator.
            // We need to consider 3 types of RSC selections:
            // (i) RSC says this SystemImage supports only NXG - code will pick highest version that is also explicitly allowed.
            // (ii) RSC says this SystemImage supports only G - code will pick highest version that is also explicitly allowed.
            // (iii) RSC says this SystemImage supports both NXG and G - code will pick highest version of nxg if it is explicitly allowed,
            //       and will pick highest version of G if some NXG version is not explicitly allowed.
            var prioritizedEnvironments = _currentProgrammingEnvironment.ToEnumerable()
                .Append(_latestNxgEnvironment)
                .Concat(_currentGenVersionChoices)
                .Append(ProgrammingEnvironment.OtherProgrammingEnvironment);
            // Candidates are tried in order: current environment, newest NextGeneration,
            // CurrentGeneration versions newest first, then Other. For example, if the filter
            // rejects the first two but allows two CurrentGeneration versions, the newer one is
            // picked.
            var explicitlyAllowedEnvironmentToSelect = prioritizedEnvironments.FirstOrDefault(ShouldSelectProgrammingEnvironment);
            // If no candidate is allowed, including when there is no filter, the model's current
            // environment is used.
            return explicitlyAllowedEnvironmentToSelect ?? _softwareManagementModel.CurrentProgrammingEnvironment;
        }

        private bool ShouldSelectProgrammingEnvironment(ProgrammingEnvironment environment)
        {
            // Null entries, such as a missing NextGeneration environment, are never selected.
            if (environment == null) return false;
            var environmentToSelectMetadata = new ProgrammingEnvironmentMetadata
            {
                Type = environment.ProgrammingEnvironmentType,
                Version = environment.Version
            };
            // A missing filter yields false, so no candidate counts as explicitly allowed.
            return (_softwareManagementModel.RemoteSystemImageFilter?.IsProgrammingEnvironmentAllowed(environmentToSelectMetadata)) ?? false;
        }

        private string GetCurrentGenVersionToSelect(ProgrammingEnvironment environmentToSelect)
        {
            // A CurrentGeneration preselection supplies its own version.
            if (environmentToSelect.ProgrammingEnvironmentType == ProgrammingEnvironmentType.CurrentGeneration)
            {
                return environmentToSelect.Version;
            }
            // Otherwise use the current CurrentGeneration version if there is one, else the newest
            // listed version, or null when the list is empty.
            return _currentProgrammingEnvironment.ProgrammingEnvironmentType == ProgrammingEnvironmentType.CurrentGeneration
                ? _currentProgrammingEnvironment.Version
                : _currentGenVersionChoices?.FirstOrDefault()?.Version;
        }

        private string FormatDescriptionWithHostname(string template)
        {
            // The template's placeholder receives the model's hostname.
            return String.Format(CultureInfo.CurrentCulture, template, _softwareManagementModel.Hostname);
        }

        private Task HandleExceptionAsync(SystemConfigurationException e, string errorMessage)
        {
            // Makes this page active again in DynamicStart state, with the error as its
            // description, before showing the exception message.
            DialogStateIfHidden = MultistageDialogState.DynamicStart;
            OperationDescription = errorMessage;
            PageNavigator.SetActiveViewModel(this);
            return PageNavigator.ShowMessageBoxAsync(e.Message);
        }
    }
}
