using System.Globalization;
using System.Linq;
using System.Reflection;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Restricted.Remote.Resources;
using Xunit;

namespace NationalInstruments.Remote.SystemManagement.Tests
{
    public class StringTableTests
    {
        [Fact]
        public void EveryStringResolvesToText()
        {
            var missing = typeof(LocalizedStrings).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && string.IsNullOrEmpty((string)p.GetValue(null)))
                .Select(p => p.Name);
            Assert.Empty(missing);

            var errorDescriptions = new RemoteSystemErrorProvider().Descriptions;
            Assert.False(string.IsNullOrEmpty(errorDescriptions.GetString("TargetHasBlankPasswordWarning")));
            Assert.False(string.IsNullOrEmpty(errorDescriptions.GetString("SafeModeWarning")));
        }

        /// <summary>Each format string shows every argument its callers pass, and asks for no more.</summary>
        [Fact]
        public void FormatStringsShowTheCallersArguments()
        {
            var twoArguments = new[]
            {
                nameof(LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_Installed),
                nameof(LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_NotInstalled),
                nameof(LocalizedStrings.FormatDialog_DetailsLegacySoftwareWarning),
                nameof(LocalizedStrings.InstallDialog_FilterCheckBoxText),
                nameof(LocalizedStrings.SetPasswordDialog_TitleWithHostnameAndIPAddress),
            };
            var oneArgument = new[]
            {
                nameof(LocalizedStrings.ErrorCode),
                nameof(LocalizedStrings.FileOverwriteDialog_Message),
                nameof(LocalizedStrings.FormatDialog_SuccessDescription),
                nameof(LocalizedStrings.InstallDialog_CannotCloseApplicationFormat),
                nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_DetailedRemovingSoftwareDescriptionFormat),
                nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_LabViewNxgOption),
                nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_UpdatingProgrammingEnvironmentFormat),
                nameof(LocalizedStrings.InstallDialog_FeedHostError_MiscError),
                nameof(LocalizedStrings.InstallDialog_FeedVerificationProgressFormat),
                nameof(LocalizedStrings.InstallDialog_SoftwareUpdateFailed),
                nameof(LocalizedStrings.InstallDialog_SoftwareUpdateSucceeded),
                nameof(LocalizedStrings.InstallDialog_UpdatingSoftware),
                nameof(LocalizedStrings.ManageFeedsDialog_RemoveFeedConfirmationDialogText),
                nameof(LocalizedStrings.OfflineFeedPromptPage_DescriptionFormat),
                nameof(LocalizedStrings.ReviewPageWarningMessageFormat),
                nameof(LocalizedStrings.SetPasswordDialog_TitleWithOneAddress),
                nameof(LocalizedStrings.SystemFileOperationDialog_ErrorMessage),
                nameof(LocalizedStrings.SystemFileOperationDialog_InvalidCharacters),
                nameof(LocalizedStrings.TechnicalReportDialog_FailedToOpenTechnicalReport),
            };

            foreach (var name in oneArgument.Concat(twoArguments))
            {
                var arguments = new[] { "<first>", "<second>" }.Take(twoArguments.Contains(name) ? 2 : 1).ToArray();
                var text = string.Format(CultureInfo.InvariantCulture, LocalizedStrings.ResourceManager.GetString(name), arguments);
                Assert.All(arguments, argument => Assert.Contains(argument, text));
            }
        }
    }
}
