using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.DataValues;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemManagement.Software.ViewModel
{
    /// <summary>
    /// Base view model for a modal view that chooses a file path to perform an operation related to the system files.
    /// </summary>
    internal abstract class SystemFileOperationViewModelBase : DisposableNotifyPropertyChangedBase
    {
        private const string LastConfigurationFilePathPersistenceKey = "LastConfigurationFilePath";

        private BrowseOption _browseOption;
        private NIPath _filePath;

        #region Public Properties

        /// <summary>
        /// The title of the dialog
        /// </summary>
        public abstract string DialogTitle { get; }

        /// <summary>
        /// The caption of the file selector control
        /// </summary>
        public abstract string FileSelectorCaption { get; }

        /// <summary>
        /// Text to retrieve when the user can interact with the dialog normally
        /// </summary>
        public abstract string WaitingForUserInputMessage { get; }

        /// <summary>
        /// Text to retrieve when the operation is in progress
        /// </summary>
        public abstract string OperationProgressMessage { get; }

        /// <summary>
        ///  Text to retrieve when the operation fails
        /// </summary>
        public abstract string OperationFailedMessage { get; }

        /// <summary>
        /// Text to show on the button that will perform the operation (Import, Export, etc.)
        /// </summary>
        public abstract string BeginOperationButtonText { get; }

        /// <summary>
        /// Gets the file dialog filter.
        /// </summary>
        /// <value>
        /// The file dialog filter.
        /// </value>
        public abstract FileDialogFilter FileDialogFilter { get; }

        /// <summary>
        /// Gets the footer text for the SystemFileOperationDialog.
        /// </summary>
        /// <value>
        /// The footer text.
        /// </value>
        public virtual string DialogFooterText { get; } = string.Empty;
        #endregion

        /// <summary>
        /// Constructor for creating a <see cref="SystemFileOperationViewModelBase"/>.
        /// </summary>
        /// <param name="initialPath">The initial path.</param>
        /// <param name="requireExistingFile">If true this dialog will be configured to show only existing files; otherwise will show all folders.</param>
        public SystemFileOperationViewModelBase(NIPath initialPath, bool requireExistingFile)
        {
            // The backing field is set directly so no change notification fires before the dialog
            // state is set.
            _filePath = initialPath;
            // Opening requires an existing file, while saving browses with a save dialog, which
            // also enables the overwrite prompt in ValidateFilePath.
            BrowseOption = requireExistingFile ? BrowseOption.File : BrowseOption.SavedFile;
            DialogState = MultistageDialogState.WaitingForUserInput;
        }

        /// <summary>
        /// Generates a default file path.
        /// </summary>
        /// <param name="defaultFileName">Name of the default file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <param name="environmentStrategy">Passed in to test this behavior easily.</param>
        /// <returns>The default file path.</returns>
        public static NIPath GenerateDefaultFilePath(string defaultFileName, string defaultExtension, SystemFileOperationEnvironmentStrategy environmentStrategy)
        {
            var currentCulture = CultureInfo.CurrentCulture;
            string pattern = currentCulture.DateTimeFormat.SortableDateTimePattern;
            // The sortable pattern gives "yyyy'-'MM'-'ddTHH':'mm':'ss", so 14:05:09 on 2 March
            // 2024 becomes "2024-03-02T14-05-09"; colons are swapped for dashes because they
            // cannot appear in a Windows file name.
            string dateTimeString = DateTime.Now.ToString(pattern, currentCulture).Replace(':', '-');

            // The extension is appended as given, so it must include its leading dot; for example
            // "Config" and ".cfg" give "Config-2024-03-02T14-05-09.cfg".
            string file = defaultFileName + "-" + dateTimeString + defaultExtension;
            if (OSInformation.OSType == OSType.Windows)
            {
                var defaultFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                return NIPath.FromWindowsPath(LongPath.Combine(defaultFolder, file));
            }

            // Off Windows the home directory and the final path both come from the strategy, which
            // lets tests supply their own; on Windows the strategy is not consulted at all.
            var homeDirectory = environmentStrategy.CurrentUserHomeDirectory;
            var fileName = LongPath.Combine(homeDirectory, file);
            return NIPath.FromLinuxPath(environmentStrategy.GetLinuxFilePath(fileName));
        }

        /// <summary>
        /// Generate a default file path.
        /// </summary>
        /// <param name="defaultFileName">Name of the default file.</param>
        /// <param name="defaultExtension">The default extension.</param>
        /// <returns>The default file path.</returns>
        public static NIPath GenerateDefaultFilePath(string defaultFileName, string defaultExtension)
        {
            return GenerateDefaultFilePath(defaultFileName, defaultExtension, new SystemFileOperationEnvironmentStrategy());
        }

        private static NIPath GenerateDefaultFolder()
        {
            if (OSInformation.OSType == OSType.Windows)
            {
                return NIPath.FromWindowsPath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            }

            var environmentStrategy = new SystemFileOperationEnvironmentStrategy();
            var homeDirectory = environmentStrategy.CurrentUserHomeDirectory;
            return NIPath.FromLinuxPath(environmentStrategy.GetLinuxFilePath(homeDirectory));
        }

        /// <summary>
        /// Validate the <paramref name="filePath"/> and display any error messages.
        /// </summary>
        /// <param name="filePath">The path that should be validated.</param>
        /// <returns>Indicates if the file is valid.</returns>
        public bool ValidateFilePath(NIPath filePath)
        {
            // Validation runs before the overwrite prompt so the user is never asked to overwrite
            // a path that would be rejected anyway.
            SystemFileOperationPathStatus result = ValidateFilePathStatus(filePath);
            string error = GetFilePathErrorMessage(result);
            if (!string.IsNullOrEmpty(error))
            {
                NIMessageBox.Show(error, LocalizedStrings.TechnicalReportErrorDialog_Title, NIMessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            // Show file overwrite warning
            if (BrowseOption == BrowseOption.SavedFile && LongPathFile.Exists(filePath.ToCurrentPlatformPath()))
            {
                var overwriteResult = ShowFileOverwriteDialog(filePath);
                // None is treated like No, so closing the prompt without choosing keeps the
                // existing file.
                if (overwriteResult == NIMessageBoxResult.No || overwriteResult == NIMessageBoxResult.None)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validates the specified <param name="filePath"/>.
        /// </summary>
        /// <param name="filePath">The path that should be validated.</param>
        /// <returns>The status of the file path.</returns>
        public SystemFileOperationPathStatus ValidateFilePathStatus(NIPath filePath)
        {
            // This runs before the null check below, so a null path fails here rather than
            // returning InvalidFileName.
            string path = filePath.ToCurrentPlatformPath();

            // File name cannot be the empty string or null, or have a path type other than absolute.
            if (filePath?.PathType != NIPathType.Absolute || filePath.IsDefaultValue())
            {
                return SystemFileOperationPathStatus.InvalidFileName;
            }

            // Too-long is caught before the general ArgumentException so that an over-long path is
            // reported as PathTooLong rather than as invalid characters.
            try
            {
                LongPathFile.ThrowIfInvalidPath(path);
            }
            catch (PathTooLongException)
            {
                return SystemFileOperationPathStatus.PathTooLong;
            }
            catch (ArgumentException)
            {
                return SystemFileOperationPathStatus.InvalidCharacters;
            }

            // A path without an extension is treated as naming a folder rather than a file, so it
            // gets the same status as an empty name.
            if (!LongPath.HasExtension(path))
            {
                return SystemFileOperationPathStatus.InvalidFileName;
            }

            // The parent folder must exist in both modes; saving does not create missing folders.
            if (!LongPathDirectory.Exists(LongPath.GetDirectoryName(path)))
            {
                return SystemFileOperationPathStatus.DirectoryMissing;
            }

            // Only the open-existing mode requires the file itself to be present; in save mode an
            // existing file is handled later by the overwrite prompt.
            if (BrowseOption == BrowseOption.File && !LongPathFile.Exists(path))
            {
                return SystemFileOperationPathStatus.FileMissing;
            }

            return SystemFileOperationPathStatus.Valid;
        }

        #region Public Properties

        /// <summary>
        /// Specifies which file browsing dialog should be displayed.
        /// </summary>
        public BrowseOption BrowseOption
        {
            get => _browseOption;
            private set => SetPropertyValue(ref _browseOption, value, nameof(BrowseOption));
        }

        /// <summary>
        /// Command that links to a website.
        /// </summary>
        public ICommandEx LinkCommand { get; protected set; }

        /// <summary>
        /// True if the user can proceed with the operation.
        /// </summary>
        public bool CanBeginOperation => FilePath.Components.Any() && DialogState == MultistageDialogState.WaitingForUserInput;

        /// <summary>
        /// Indicates whether the user check box option should be visible.
        /// </summary>
        public virtual Visibility UserCheckBoxOptionVisibility => Visibility.Collapsed;

        /// <summary>
        /// Gets the caption for the user check box option.
        /// </summary>
        public virtual string UserCheckBoxOptionCaption => string.Empty;

        private bool _userCheckBoxOption = true;

        /// <summary>
        /// Indicates whether the user check box option was checked.
        /// </summary>
        public bool UserCheckBoxOption
        {
            get => _userCheckBoxOption;
            set => SetPropertyValue(ref _userCheckBoxOption, value, nameof(UserCheckBoxOption));
        }

        /// <summary>
        /// The file path to the configuration file to export or import
        /// </summary>
        public NIPath FilePath
        {
            get => _filePath;
            set
            {
                // Dependent properties are only re-announced when the value actually changed.
                if (SetPropertyValue(ref _filePath, value, nameof(FilePath)))
                {
                    NotifyPropertyChanged(nameof(CanBeginOperation));
                }
            }
        }

        /// <summary>
        /// Get a flag indicating which operation is currently taking place
        /// </summary>
        public MultistageDialogOperation Operation => new MultistageDialogOperation(DialogState);

        private MultistageDialogState _dialogState;

        /// <summary>
        /// Get the current state of the dialog box
        /// </summary>
        public MultistageDialogState DialogState
        {
            get => _dialogState;
            internal set
            {
                // Every property derived from the state is re-announced here; a new derived
                // property must be added to this list or bound controls will not refresh.
                if (SetPropertyValue(ref _dialogState, value, nameof(DialogState)))
                {
                    NotifyPropertyChanged(nameof(Operation));
                    NotifyPropertyChanged(nameof(CanBeginOperation));
                    NotifyPropertyChanged(nameof(CanClose));
                    NotifyPropertyChanged(nameof(ProgressSpinnerState));
                    NotifyPropertyChanged(nameof(WaitingForUserInputSpinnerState));
                }
            }
        }

        /// <summary>
        /// Get the state that the progress spin wheel should display
        /// </summary>
        public SpinningImageState ProgressSpinnerState => DialogState == MultistageDialogState.ShowingOperationProgress ? SpinningImageState.On : SpinningImageState.Off;

        /// <summary>
        /// Get the state that the waiting for user input spin wheel should display
        /// </summary>
        public SpinningImageState WaitingForUserInputSpinnerState => DialogState == MultistageDialogState.ValidatingUserInput ? SpinningImageState.On : SpinningImageState.Off;

        /// <summary>
        /// Indicates whether the file system dialog is closable.
        /// </summary>
        public bool CanClose => DialogState == MultistageDialogState.WaitingForUserInput || DialogState == MultistageDialogState.Failed || DialogState == MultistageDialogState.Succeeded;

        #endregion

        /// <summary>
        /// Called when the dialog is closed.
        /// </summary>
        public virtual void OnDialogClosed()
        {            
        }

        /// <summary>
        /// Performs the actual work of importing or exporting a configuration.
        /// </summary>
        public abstract Task PerformSystemOperationAsync();

        /// <summary>
        /// Gets or sets the last configuration file path.
        /// </summary>
        /// <value>
        /// The last configuration file path.
        /// </value>
        protected static string LastConfigurationFilePath
        {
            get
            {
                // With no stored preference the default folder is Documents on Windows or the home
                // directory elsewhere; the key is shared by every derived dialog because it is
                // stored under the base type.
                return PreferencesHelper.GetPreference(typeof(SystemFileOperationViewModelBase), LastConfigurationFilePathPersistenceKey, GenerateDefaultFolder().ToCurrentPlatformPath());
            }
            set
            {
                PreferencesHelper.SetPreference(typeof(SystemFileOperationViewModelBase), LastConfigurationFilePathPersistenceKey, value);
            }
        }

        /// <summary>
        /// Show dialog to establish whether to overwrite the file.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>The action that should be performed.</returns>
        private NIMessageBoxResult ShowFileOverwriteDialog(NIPath filePath)
        {
            var filename = LongPath.GetFileName(filePath.ToCurrentPlatformPath());

            var options = new MessageBoxShowOptions()
            {
                Caption = LocalizedStrings.FileOverwriteDialog_Title,
                MessageBoxText = string.Format(CultureInfo.CurrentCulture, LocalizedStrings.FileOverwriteDialog_Message, filename),
                Icon = NIMessageBoxImage.Exclamation,
                Button = NIMessageBoxButton.YesNo,
                YesButtonText = Core.Resources.LocalizedStrings.CommonStrings_Yes,
                NoButtonText = Core.Resources.LocalizedStrings.CommonStrings_No
            };

            return new NIMessageBox(options).Show();
        }

        /// <summary>
        /// Get the error message that informs the user why the dialog cannot be closed.
        /// </summary>
        /// <param name="result">The result of the path validation.</param>
        /// <returns>A string explaining why the dialog cannot be closed.</returns>
        private string GetFilePathErrorMessage(SystemFileOperationPathStatus result)
        {
            // Valid and any unknown status return an empty string, which ValidateFilePath reads as
            // no error.
            switch (result)
            {
                case SystemFileOperationPathStatus.InvalidCharacters:
                    {
                        string invalidCharacters = GetPrintableInvalidCharacters();
                        return string.Format(CultureInfo.CurrentCulture, LocalizedStrings.SystemFileOperationDialog_InvalidCharacters, invalidCharacters);
                    }

                case SystemFileOperationPathStatus.InvalidFileName:
                    return LocalizedStrings.SystemFileOperationDialog_InvalidFileName;
                case SystemFileOperationPathStatus.PathTooLong:
                    return LocalizedStrings.SystemFileOperationDialog_PathTooLong;
                case SystemFileOperationPathStatus.DirectoryMissing:
                    return LocalizedStrings.SystemFileOperationDialog_DirectoryDoesNotExist;
                case SystemFileOperationPathStatus.FileMissing:
                    return LocalizedStrings.SystemFileOperationDialog_FileDoesNotExist;
                case SystemFileOperationPathStatus.Valid:
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Gets the printable invalid characters that cannot be in a file path.
        /// </summary>
        /// <returns>A list of printable characters that cannot be in a file path.</returns>
        private string GetPrintableInvalidCharacters()
        {
            // Control characters are dropped so the message only lists characters the user can
            // see.
            var filter = LongPath.GetInvalidFileNameChars().Where(c => !char.IsControl(c));
            return new string(filter.ToArray());
        }
    }
}
