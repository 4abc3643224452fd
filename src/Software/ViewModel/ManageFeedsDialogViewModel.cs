using System.Collections.ObjectModel;
using System.Globalization;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.Model;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Drives the Manage Feeds dialog: lists the target's feeds and adds, modifies and removes
    /// them through the session's feed manager. Failures reach the dialog as
    /// SystemConfigurationException, whose error code tells it how to react.
    /// </summary>
    internal sealed class ManageFeedsDialogViewModel : DisposableNotifyPropertyChangedBase, IRemoteSystemDialogStateProvider
    {
        private readonly IRemoteSystemAccessInformation _accessInformation;
        private readonly IApplicationIntegration _applicationIntegration;
        private readonly ISystemConfigurationSessionFactory _sessionFactory;
        private readonly ISessionCreationInteractionStrategy _sessionStrategy;
        private bool _feedsChanged;

        public ManageFeedsDialogViewModel(
            IRemoteSystemAccessInformation accessInformation,
            IApplicationIntegration applicationIntegration,
            ISystemConfigurationSessionFactory sessionFactory,
            ISessionCreationInteractionStrategy sessionStrategy)
        {
            _accessInformation = accessInformation;
            _applicationIntegration = applicationIntegration;
            _sessionFactory = sessionFactory;
            _sessionStrategy = sessionStrategy;
        }

        /// <summary>
        /// The dialog title, naming the target.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// The target's feeds, as last queried and changed.
        /// </summary>
        public ObservableCollection<FeedViewModel> Feeds { get; } = new ObservableCollection<FeedViewModel>();

        public SessionManagementModel SessionManagementModel { get; private set; }

        /// <summary>
        /// Succeeded once a feed was changed, so the caller knows to refresh what depends on the
        /// feeds; NotStarted otherwise.
        /// </summary>
        public MultistageDialogOperation Operation =>
            new MultistageDialogOperation(_feedsChanged ? MultistageDialogState.Succeeded : MultistageDialogState.NotStarted);

        public RemoteSystemDialogTypes DialogType => RemoteSystemDialogTypes.ManageFeeds;

        public RemoteSystemAccessIdentifier SystemIdentifier => _accessInformation.Identifier;

        public string SystemName => SessionManagementModel?.Hostname ?? string.Empty;

        private SoftwareFeedManager FeedManager => SessionManagementModel.Session.SoftwareFeedManager;

        /// <summary>
        /// Opens the session; the feeds are queried once the dialog shows.
        /// </summary>
        public async Task InitializeAsync()
        {
            var session = await _sessionStrategy.CreateWithProgressAsync(_accessInformation, _sessionFactory);
            SessionManagementModel = new SessionManagementModel(session, _applicationIntegration, _accessInformation);
            Title = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ManageFeedsDialog_TitleWithHostnameAndIPAddress, session.Hostname, session.IpAddress);
        }

        /// <summary>
        /// Lists the target's feeds again.
        /// </summary>
        public async Task QueryFeedsAsync()
        {
            var feeds = await FeedManager.GetSoftwareFeedsAsync();
            Feeds.Clear();
            foreach (var feed in feeds)
            {
                Feeds.Add(new FeedViewModel(feed));
            }
        }

        public async Task AddFeedAsync(SoftwareFeed feed)
        {
            await FeedManager.AddFeedAsync(feed);
            _feedsChanged = true;
            Feeds.Add(new FeedViewModel(feed));
        }

        /// <param name="feedViewModel">The row of the feed.</param>
        /// <param name="oldName">The feed's name on the target before this change.</param>
        /// <param name="feed">The feed as it is to be.</param>
        public async Task ModifyFeedAsync(FeedViewModel feedViewModel, string oldName, SoftwareFeed feed)
        {
            await FeedManager.ModifyFeedAsync(oldName, feed);
            _feedsChanged = true;
            feedViewModel.Feed = feed;
        }

        public async Task RemoveFeedAsync(FeedViewModel feedViewModel)
        {
            await FeedManager.RemoveFeedAsync(feedViewModel.Name);
            _feedsChanged = true;
            Feeds.Remove(feedViewModel);
        }

        protected override void DisposeManagedResources()
        {
            SessionManagementModel?.Dispose();
            base.DisposeManagedResources();
        }
    }
}
