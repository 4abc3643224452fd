using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// One row of the Manage Feeds dialog: a feed configured on the target.
    /// </summary>
    internal class FeedViewModel : NotifyPropertyChangedBase
    {
        private SoftwareFeed _feed;

        public FeedViewModel(SoftwareFeed feed)
        {
            _feed = feed;
        }

        /// <summary>
        /// The feed as the target has it; replaced when the feed is modified.
        /// </summary>
        public SoftwareFeed Feed
        {
            get => _feed;
            set
            {
                if (SetPropertyValue(ref _feed, value))
                {
                    NotifyPropertyChanged(nameof(Name));
                    NotifyPropertyChanged(nameof(Uri));
                    NotifyPropertyChanged(nameof(IsEnabled));
                    NotifyPropertyChanged(nameof(IsTrusted));
                }
            }
        }

        public string Name => Feed.Name;

        public string Uri => Feed.Uri;

        public bool IsEnabled => Feed.IsEnabled;

        public bool IsTrusted => Feed.IsTrusted;
    }
}
