/*
 * Exported command content that puts the set-password command, shown with a fix-it icon, in the
 * messages pane under the warning about a target with a blank password.
 */
using System.Windows.Media;

using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Skyline;
using NationalInstruments.Shell;
using NationalInstruments.SystemDiagram.Design;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    [ExportPushCommandContent]
    internal sealed class MessagesPaneManageSoftwareCommandProvider : PushCommandContent
    {
        /// <summary>
        /// The image and command are built once when the type loads and are reused on every call to
        /// CreateApplicationContent.
        /// </summary>
        private static readonly ImageSource _fixItImage = (ImageSource)ResourceHelpers.LoadImage(typeof(PlatformFrameworkResourceKey), "Shell/Resources/FixIt_16x16.png");
        private static readonly ICommandEx _setPasswordCommand = RemoteSystemManagementCommands.SetPassword.SetSmallImageSource(_fixItImage);

        public override void CreateApplicationContent(ICommandPresentationContext context)
        {
            // The nested using scopes close the group and then the pane content, so the command is
            // registered only inside the group for that warning.
            using (context.AddMessagesPaneContent())
            using (context.AddGroupForMessage(RemoteSystemErrorProvider.TargetHasBlankPasswordWarning))
            {
                context.Add(_setPasswordCommand);
            }
        }
    }
}
