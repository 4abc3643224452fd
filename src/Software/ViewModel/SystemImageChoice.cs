using System;
using System.ComponentModel;
using System.Globalization;
using System.Resources;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Wrapper view model for a system image that tracks whether this system image
    /// is the currently installed, from any application context.
    /// </summary>
    internal class SystemImageChoice
    {
        private readonly string _customTitle;

        /// <summary>
        /// Construct a new system image choice instance that wraps the given system image.
        /// </summary>
        /// <param name="systemImage">The system image to wrap.</param>
        /// <param name="customTitle">A custom title that should be used instead of SystemImage.Title.</param>
        public SystemImageChoice(SoftwareComponent systemImage, string customTitle = null)
        {
            SystemImage = systemImage;
            _customTitle = customTitle;
        }

        /// <summary>
        /// Get the system image this wrapper is describing.
        /// </summary>
        public SoftwareComponent SystemImage { get; }

        /// <summary>
        /// Get the user-facing display title.
        /// The logic includes "(currently installed)" in the name if this
        /// corresponds to the currently installed system image.
        /// </summary>
        public virtual string Title
        {
            get
            {
                // A custom title always takes precedence, even over a null image; with neither,
                // the title is null.
                var displayTitle = _customTitle ?? SystemImage?.Title;
                // The installed marker is appended after the chosen title, so custom titles also
                // get it.
                return IsCurrentlyInstalled ? $"{displayTitle} {LocalizedStrings.SystemImage_CurrentlyInstalled}" : displayTitle;
            }
        }

        /// <summary>
        /// The system image used for the images details dialog.
        /// Explanation: The image's actual name has extra detail including the version number etc.
        ///              For example: "Custom Systemlink System Image 21.2.0.49235".
        ///              A nice detail card is better if this name can be more generic per detail type.
        /// </summary>
        public virtual string DetailsSubTitle => Title;

        /// <summary>
        /// True if this system image is the currently installed one for all applications.
        /// </summary>
        public bool IsCurrentlyInstalled { get; set; }

        /// <summary>
        /// Get a descriptive text for this system image.
        /// </summary>
        public virtual string Description => SystemImage?.Description;

        /// <summary>
        /// Get the version this system image was built with.
        /// </summary>
        public virtual string Version => SystemImage?.Version;

        /// <summary>
        /// True if a version number should be shown for this system image.
        /// </summary>
        public bool ShouldShowVersion => !string.IsNullOrEmpty(SystemImage?.Version);

        /// <summary>
        /// True if this system image representation represents a base system image (like 17.0.0.39)
        /// or a legacy system image (like 16.0).
        /// </summary>
        public bool IsBaseSystemImage => SystemImage?.ComponentType == ComponentType.BaseSystemImage;

        /// <summary>
        /// True if the app is able to work with this system image,
        /// or false if it isn't able to determine if this system image is supported.
        /// </summary>
        public bool IsSupportedByCurrentApplication { get; set; }

        /// <summary>
        /// True if a warning message should be shown saying why this system image cannot be
        /// installed by this application when we know installing would fail or it will put
        /// the target in a bad state.
        /// </summary>
        public virtual bool ShouldShowWarning => !IsSupportedByCurrentApplication;

        /// <summary>
        /// Get a warning message that should be shown for this system image if it cannot be used.
        /// </summary>
        /// <param name="currentApplicationName">Name of the current application.</param>
        /// <param name="currentApplicationVersion">Version of the current application.</param>
        public virtual string FormatWarningMessage(string currentApplicationName, string currentApplicationVersion)
        {
            // Supported images yield an empty string rather than null.
            if (!ShouldShowWarning)
            {
                return string.Empty;
            }

            string format;
            // Non-base images use one warning regardless of install state; base images pick a
            // wording based on whether they are already installed.
            if (!IsBaseSystemImage)
            {
                format = LocalizedStrings.FormatDialog_DetailsLegacySoftwareWarning;
            }
            else
            {
                format = IsCurrentlyInstalled ? LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_Installed
                                              : LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_NotInstalled;
            }

            // Every format receives the application name as argument 0 and its version as argument
            // 1.
            return string.Format(CultureInfo.CurrentCulture, format, currentApplicationName, currentApplicationVersion);
        }
    }
}
