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
        [Theory]
        [InlineData(nameof(LocalizedStrings.ErrorCode), 1)]
        [InlineData(nameof(LocalizedStrings.FileOverwriteDialog_Message), 1)]
        [InlineData(nameof(LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_Installed), 2)]
        [InlineData(nameof(LocalizedStrings.FormatDialog_DetailsBaseSystemImageCompatiblityWarningFormat_NotInstalled), 2)]
        [InlineData(nameof(LocalizedStrings.FormatDialog_DetailsLegacySoftwareWarning), 2)]
        [InlineData(nameof(LocalizedStrings.FormatDialog_SuccessDescription), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_CannotCloseApplicationFormat), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_DetailedRemovingSoftwareDescriptionFormat), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_LabViewNxgOption), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_EnvironmentSelectionPage_UpdatingProgrammingEnvironmentFormat), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_FeedHostError_MiscError), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_FeedVerificationProgressFormat), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_FilterCheckBoxText), 2)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_SoftwareUpdateFailed), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_SoftwareUpdateSucceeded), 1)]
        [InlineData(nameof(LocalizedStrings.InstallDialog_UpdatingSoftware), 1)]
        [InlineData(nameof(LocalizedStrings.ManageFeedsDialog_RemoveFeedConfirmationDialogText), 1)]
        [InlineData(nameof(LocalizedStrings.OfflineFeedPromptPage_DescriptionFormat), 1)]
        [InlineData(nameof(LocalizedStrings.ReviewPageWarningMessageFormat), 1)]
        [InlineData(nameof(LocalizedStrings.SetPasswordDialog_TitleWithHostnameAndIPAddress), 2)]
        [InlineData(nameof(LocalizedStrings.SetPasswordDialog_TitleWithOneAddress), 1)]
        [InlineData(nameof(LocalizedStrings.SystemFileOperationDialog_ErrorMessage), 1)]
        [InlineData(nameof(LocalizedStrings.SystemFileOperationDialog_InvalidCharacters), 1)]
        [InlineData(nameof(LocalizedStrings.TechnicalReportDialog_FailedToOpenTechnicalReport), 1)]
        public void FormatStringsShowTheCallersArguments(string name, int argumentCount)
        {
            var arguments = Enumerable.Range(0, argumentCount).Select(i => "<argument" + i + ">").ToArray();

            var text = string.Format(CultureInfo.InvariantCulture, LocalizedStrings.ResourceManager.GetString(name), arguments);

            Assert.All(arguments, argument => Assert.Contains(argument, text));
        }
    }
}
