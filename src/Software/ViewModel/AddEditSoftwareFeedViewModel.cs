/*
 * Backs the dialog that adds or edits a software feed. The constructor copies the current feed, or
 * an empty default, into editable properties, while the original feed, or the same default, is
 * kept for FieldsHaveChanged to compare against. FieldsAreValid needs a non-blank name and URI,
 * and ToSoftwareFeed builds the result with both trimmed.
 */
using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    internal class AddEditSoftwareFeedViewModel : NotifyPropertyChangedBase
    {
        private readonly SoftwareFeed _original;
        /// <summary>
        /// Empty name and URI, enabled, not trusted; used in place of either constructor argument
        /// when it is null.
        /// </summary>
        private static readonly SoftwareFeed DefaultSoftwareFeed = new SoftwareFeed(string.Empty, string.Empty, true, false);
        /// <summary>
        /// Assigned through the Name and Uri setters in the constructor.
        /// </summary>
        private string _name = null!;
        private string _uri = null!;
        private bool _enabled;
        private bool _trusted;

        /// <summary>
        /// Creates a new instance of the <see cref="AddEditSoftwareFeedViewModel"/> class by associating the given
        /// feed to it, and enabling the user to edit it.
        /// </summary>
        /// <param name="currentFeed">An existing Software Feed from an installed application</param>
        /// <param name="originalFeed">An original Software Feed from a saved application</param>
        public AddEditSoftwareFeedViewModel(SoftwareFeed? currentFeed, SoftwareFeed? originalFeed)
        {
            _original = originalFeed ?? DefaultSoftwareFeed;
            SoftwareFeed editedSoftwareFeed = currentFeed ?? DefaultSoftwareFeed;

            // Add mode depends only on originalFeed: a current feed with a null original still
            // opens in add mode with its values filled in, and change detection then compares
            // against the default feed.
            IsAdd = originalFeed == null;
            Name = editedSoftwareFeed.Name;
            Uri = editedSoftwareFeed.Uri;
            Enabled = editedSoftwareFeed.IsEnabled;
            Trusted = editedSoftwareFeed.IsTrusted;
        }

        public bool IsAdd { get; }

        public string Title
        {
            get
            {
                if (IsAdd)
                {
                    return LocalizedStrings.AddEditSoftwareFeed_Title_Add;
                }

                return LocalizedStrings.AddEditSoftwareFeed_Title_Edit;
            }
        }

        public string ApplyButtonText
        {
            get
            {
                if (IsAdd)
                {
                    return LocalizedStrings.AddEditSoftwareFeed_AddButton;
                }

                return LocalizedStrings.AddEditSoftwareFeed_UpdateButton;
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }

            set
            {
                // FieldsAreValid depends on this value, so it is announced only when
                // SetPropertyValue reports a change.
                if (SetPropertyValue(ref _name, value))
                {
                    NotifyPropertyChanged(nameof(FieldsAreValid));
                }
            }
        }

        public string Uri
        {
            get
            {
                return _uri;
            }

            set
            {
                if (SetPropertyValue(ref _uri, value))
                {
                    NotifyPropertyChanged(nameof(FieldsAreValid));
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }

            set
            {
                SetPropertyValue(ref _enabled, value);
            }
        }

        public bool Trusted
        {
            get
            {
                return _trusted;
            }

            set
            {
                SetPropertyValue(ref _trusted, value);
            }
        }

        public bool FieldsAreValid => !string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(Uri);

        public bool FieldsHaveChanged
        {
            get
            {
                // Compares untrimmed text, so editing the name "Feed" to "Feed " counts as a
                // change even though ToSoftwareFeed would produce the same name.
                return Name != _original.Name ||
                       Uri != _original.Uri ||
                       Enabled != _original.IsEnabled ||
                       Trusted != _original.IsTrusted;
            }
        }

        public SoftwareFeed ToSoftwareFeed()
        {
            // Whitespace-only values would trim to empty; FieldsAreValid reports false for them.
            return new SoftwareFeed(Name.Trim(), Uri.Trim(), Enabled, Trusted);
        }
    }
}
