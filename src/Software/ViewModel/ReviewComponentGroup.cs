/*
 * Makes the empty, headed groups of review rows. Each of the five factories differs only in the
 * localized header string it passes, and callers fill Children afterwards.
 */
using System.Collections.ObjectModel;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// A headed group of rows on the review page.
    /// </summary>
    internal sealed class ReviewComponentGroup
    {
        /// <summary>
        /// The constructor is private, so groups come only from the factories below, and the header
        /// is fixed once set.
        /// </summary>
        private ReviewComponentGroup(string header)
        {
            Header = header;
        }

        public string Header { get; }

        /// <summary>
        /// Children starts empty and is never replaced. Rows added or removed later raise
        /// collection-changed notifications.
        /// </summary>
        public ObservableCollection<ReviewComponentViewModel> Children { get; } = new ObservableCollection<ReviewComponentViewModel>();

        public static ReviewComponentGroup CreateForUserRemove() => new ReviewComponentGroup(LocalizedStrings.InstallDialog_GroupHeader_UserRemove);

        public static ReviewComponentGroup CreateForAutoRemove() => new ReviewComponentGroup(LocalizedStrings.InstallDialog_GroupHeader_AutoRemove);

        public static ReviewComponentGroup CreateForUserInstall() => new ReviewComponentGroup(LocalizedStrings.InstallDialog_GroupHeader_UserInstall);

        public static ReviewComponentGroup CreateForAutoInstall() => new ReviewComponentGroup(LocalizedStrings.InstallDialog_GroupHeader_AutoInstall);

        public static ReviewComponentGroup CreateForBrokenDependency() => new ReviewComponentGroup(LocalizedStrings.InstallDialog_GroupHeader_Dependencies);
    }
}
