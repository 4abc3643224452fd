// Stand-in for the host's command groups and commands of the system diagram's configuration pane.
using System.Xml.Linq;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemDiagram.Design
{
    public static class SystemDocumentCommands
    {
        /// <summary>The user's comments on a system.</summary>
        public static readonly DynamicPropertySymbol<string> UserComments =
            DynamicPropertySymbol.CreateBuilder<string>(nameof(UserComments), XNamespace.Get("http://schemas.example/SystemDiagram")).ToSymbol();

        /// <summary>Adds the system's user comments to the configuration pane.</summary>
        public static void AddSystemUserCommentsConfigurationContent(ICommandPresentationContext context, ISystemModelContent content)
        {
            content.TryGetValue(UserComments, out var comments);
            context.Add(new TextCommandBuilder().WithLabelTitle("Comments").WithUniqueId(nameof(SystemDocumentCommands), nameof(UserComments)).WithText(comments ?? string.Empty).ToCommand(),
                StaticTextFactory.ForConfigurationPane);
        }
    }

    public static class DeviceDetailsCommands
    {
        public static readonly ICommandEx Group = new ShellRelayCommand { LabelTitle = "Device details", UniqueId = "DeviceDetailsCommands.Group" };

        public static readonly ICommandEx MainSubgroup = new ShellRelayCommand { LabelTitle = string.Empty, UniqueId = "DeviceDetailsCommands.MainSubgroup" };

        /// <summary>Opens the host's date and time dialog.</summary>
        public static readonly ICommandEx DateTimeDialog = new ShellRelayCommand { LabelTitle = "Date and time...", UniqueId = "DeviceDetailsCommands.DateTimeDialog" };
    }

    public static class AdvancedCommands
    {
        public static readonly ICommandEx Group = new ShellRelayCommand { LabelTitle = "Advanced", UniqueId = "AdvancedCommands.Group" };
    }

    public static class IdentityCommands
    {
        public static readonly ICommandEx Group = new ShellRelayCommand { LabelTitle = "Identity", UniqueId = "IdentityCommands.Group" };
    }

    /// <summary>The host's configuration pane content of a system controller.</summary>
    public class SystemControllerCommandContentService : CommandContentService
    {
        public static readonly CommandPresenterFactory MultiLineTextWithMarginLayout = new CommandPresenterFactory("multi-line text");
    }
}
