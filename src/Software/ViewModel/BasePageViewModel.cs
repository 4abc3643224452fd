using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal abstract class BasePageViewModel : NotifyPropertyChangedBase, IPageViewModel
    {
        private SoftwareDialogPage _page;
        private MultistageDialogState _dialogStateIfHidden;

        /// <summary>
        /// Provides text stating the activities for which software may be installed or uninstalled. Returns
        /// empty string if no installation or uninstallation operations may be performed.
        /// </summary>
        public virtual string OperationDescription { get; protected set; } = string.Empty;

        public BasePageViewModel(IPageNavigator pageNavigator, SoftwareDialogPage page, MultistageDialogState state)
        {
            PageNavigator = pageNavigator;
            _page = page;

            // Back and Next start collapsed; derived pages decide when to show them.
            NavigateBackCommand = new SoftwareDialogCommand(OnBack, LocalizedStrings.InstallDialog_BackButton, Visibility.Collapsed);
            NavigateNextCommand = new SoftwareDialogAsyncCommand(OnNextAsync, LocalizedStrings.Dialog_OkButton, Visibility.Collapsed);
            CloseCommand = new SoftwareDialogCommand(OnClose, LocalizedStrings.Dialog_CancelButton, isCancelButton: true);
            OpenLearnMoreCommand = new SoftwareDialogCommand(() => PageNavigator.DisplayHelpTopic(LearnMoreTopic));

            // Set through the property rather than the field, so CloseCommand's text is chosen
            // from the initial state.
            DialogStateIfHidden = state;
        }

        public IPageNavigator PageNavigator { get; }

        public SoftwareDialogPage Page
        {
            get => _page;
            protected set => SetPropertyValue(ref _page, value);
        }

        public MultistageDialogState DialogStateIfHidden
        {
            get => _dialogStateIfHidden;

            // States not listed leave CloseCommand's text unchanged from its previous value.
            set
            {
                _dialogStateIfHidden = value;
                switch (_dialogStateIfHidden)
                {
                    case MultistageDialogState.Installing:
                    case MultistageDialogState.Uninstalling:
                        CloseCommand.Text = LocalizedStrings.Dialog_CancelButton;
                        break;
                    case MultistageDialogState.ChildViewVisible:
                        CloseCommand.Text = LocalizedStrings.Dialog_HideButton;
                        break;
                    case MultistageDialogState.CompletedWithErrors:
                    case MultistageDialogState.CompletedWithoutErrors:
                        CloseCommand.Text = LocalizedStrings.Dialog_CloseButton;
                        break;
                }
            }
        }

        public virtual bool ShowSystemImageHeader => false;

        public SoftwareDialogCommand NavigateBackCommand { get; }

        public SoftwareDialogAsyncCommand NavigateNextCommand { get; }

        public SoftwareDialogCommand CloseCommand { get; }

        public ICommand OpenLearnMoreCommand { get; }

        public virtual string LearnMoreTopic => "addremovesw";

        /// <summary>
        /// Performs long-running operations required to initialize this view. This instance becomes the
        /// active page.
        /// </summary>
        public Task InitializeAsync()
        {
            return InitializeAsync(true);
        }

        /// <summary>
        /// Performs long-running operations required to initialize this view, optionally displaying a
        /// progress spinner. This instance becomes the active page.
        /// </summary>
        /// <param name="showProgress">False only if initialization may be performed without displaying a
        /// progress control; otherwise, true.</param>
        public virtual Task InitializeAsync(bool showProgress)
        {
            // Becoming the active page happens here, so overrides must call the base to be shown.
            PageNavigator.SetActiveViewModel(this);
            return Task.CompletedTask;
        }

        protected virtual void OnBack()
        {
        }

        protected virtual Task OnNextAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Back and Next are disabled before the close request, so neither can run while the dialog
        /// closes.
        /// </summary>
        protected virtual void OnClose()
        {
            NavigateBackCommand.CanExecute = false;
            NavigateNextCommand.CanExecute = false;
            PageNavigator.RequestClose(succeeded: false);
        }
    }
}
