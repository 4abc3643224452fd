/*
 * Builds the configuration pane for a remote controller and lets the user edit and deploy its
 * startup flags. The pane shows user comments, IP addresses, read-only startup flag checkboxes,
 * device details and a restart command. Each of these is driven by the discovery content that
 * matches the selected system controller. The Edit Startup Settings command opens a modal dialog
 * over a shared view model. On confirmation it builds a change descriptor with only the flags that
 * differ from the controller's current values, and deploys it in the background with progress and
 * result display.
 */
using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Design;
using NationalInstruments.Restricted.Remote;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using static NationalInstruments.Remote.SystemManagement.RemoteSystemControllerSymbols;
using Resources = NationalInstruments.Restricted.Remote.Resources;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Provides command content for a remote controller system.
    /// </summary>
    public class RemoteControllerCommandContentService : CommandContentService
    {
        /// <summary>
        /// Header for the IP address subgroup. Its label is empty, so each address line supplies
        /// its own label.
        /// </summary>
        public static readonly ICommandEx IpAddressHeader = new Controls.Shell.ShellRelayCommand
        {
            LabelTitle = string.Empty,
            UniqueId = ContextHelpHelper.CreateCommandHelpId(Domain, nameof(IpAddressHeader)),
            Weight = 0.16
        };

        /// <summary>
        /// Group holding the edit command and the read-only flag checkboxes. Its weight comes from
        /// a const, so it is set before these static initializers run, whatever their order in the
        /// class.
        /// </summary>
        public static readonly ICommandEx StartupSettingsGroup = new Controls.Shell.ShellRelayCommand
        {
            LabelTitle = Resources.LocalizedStrings.StartupSettingsGroupLabel,
            UniqueId = ContextHelpHelper.CreateCommandHelpId(Domain, nameof(StartupSettingsGroup)),
            Weight = StartupSettingsGroupWeight
        };

        /// <summary>
        /// The content selector resolves the discovery controller that OnEditStartupSettings
        /// receives. The command is disabled while another operation runs on that content.
        /// </summary>
        internal static readonly ICommandEx EditStartupSettings = new ContentActionCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.EditStartupSettingsLabel)
            .WithUniqueId(Domain, nameof(EditStartupSettings))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithCommandAction(OnEditStartupSettings)
            .AsDisabledWhenOperationInProgress()
            .ToCommand();

        /// <summary>
        /// The flag checkboxes only display symbol values; changes go through the Edit Startup
        /// Settings dialog. A checkbox is hidden when the controller does not report its symbol.
        /// </summary>
        internal static readonly ICommandEx ForceSafeMode = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.ForceSafeModeLabel)
            .WithUniqueId(Domain, nameof(ForceSafeMode))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(UserDirectedSafeMode)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        internal static readonly ICommandEx EnableConsoleOut = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.EnableConsoleOutLabel)
            .WithUniqueId(Domain, nameof(EnableConsoleOut))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(RemoteSystemControllerSymbols.EnableConsoleOut)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        internal static readonly ICommandEx DisableRTStartupApp = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.DisableRTStartupAppLabel)
            .WithUniqueId(Domain, nameof(DisableRTStartupApp))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(RemoteSystemControllerSymbols.DisableRTStartupApp)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        internal static readonly ICommandEx DisableFpgaStartupApp = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.DisableFpgaStartupAppLabel)
            .WithUniqueId(Domain, nameof(DisableFpgaStartupApp))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(RemoteSystemControllerSymbols.DisableFpgaStartupApp)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        /// <summary>
        /// Shows the LabVIEWProjectAccess symbol, which is also the symbol
        /// DeployStartupSettingsAsync writes for the view model's LabVIEWProjectAccess value.
        /// </summary>
        internal static readonly ICommandEx LVRemoteDevelopmentEnable = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.LabVIEWProjectAccessLabel)
            .WithUniqueId(Domain, nameof(LabVIEWProjectAccess))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(LabVIEWProjectAccess)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        internal static readonly ICommandEx EnableEmbeddedUI = new CheckableCommandBuilder()
            .WithLabelTitle(Resources.LocalizedStrings.EnableEmbeddedUILabel)
            .WithUniqueId(Domain, nameof(EnableEmbeddedUI))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithReadOnlySymbol(RemoteSystemControllerSymbols.EnableEmbeddedUI)
            .AsHiddenWhenValueNotFound()
            .ToCommand();

        private const double StartupSettingsGroupWeight = 0.121;
        /// <summary>
        /// Prefix for every unique id in this class, including the per-index IP address ids.
        /// </summary>
        private const string Domain = "RemoteControllerCommands";

        /// <inheritdoc/>
        protected override void CreateConfigurationPaneCommandContentCore(ICommandPresentationContext context, ISystemModelContent content)
        {
            // Commands added inside this scope land in the configuration pane. Groups nest by
            // their using scopes, so a command joins the innermost open group.
            using (context.AddConfigurationPaneContent())
            {
                // If the content is a diagram then find the first system controller.
                var systemController = content.SelfAndDescendantContent.FirstOrDefault(DiscoveryUtilities.IsSystemController) ?? content;
                // User comments attach to the design-side controller. The later commands use its
                // discovery counterpart.
                SystemDocumentCommands.AddSystemUserCommentsConfigurationContent(context, systemController);
                // Falls back to the design-side controller when no matching discovery content is
                // found.
                var discoveryController = DiagramDiscoveryUtilities.GetMatchingDiscoveryContentOrSelf(systemController);

                AddIdentityIpAddressCommands(context, discoveryController);

                using (context.AddGroup(StartupSettingsGroup))
                {
                    context.Add(EditStartupSettings);
                    context.Add(ForceSafeMode, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                    context.Add(EnableConsoleOut, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                    context.Add(DisableRTStartupApp, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                    context.Add(DisableFpgaStartupApp, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                    context.Add(LVRemoteDevelopmentEnable, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                    context.Add(EnableEmbeddedUI, ReadOnlyCheckBoxFactory.ForConfigurationPane);
                }

                // The main subgroup opens inside the collapsed device details group, so the
                // date/time dialog command sits in both.
                using (context.AddGroup(DeviceDetailsCommands.Group, CategoryLayoutFactory.ForConfigurationPaneCollapsedWithoutMargin))
                using (context.AddGroup(DeviceDetailsCommands.MainSubgroup, WrapPanelLayoutFactory.ForConfigurationPaneWithoutExpander))
                {
                    context.Add(DeviceDetailsCommands.DateTimeDialog);
                }

                using (context.AddGroup(AdvancedCommands.Group))
                {
                    context.Add(RemoteSystemManagementCommands.RestartSystem);
                }
            }
        }

        /// <summary>
        /// Adds one static text line per network interface address. When the content has no
        /// addresses, no identity group or header is added at all.
        /// </summary>
        private void AddIdentityIpAddressCommands(ICommandPresentationContext context, ISystemModelContent content)
        {
            var ipAddresses = DiscoveryUtilities.GetNetworkInterfaceAddresses(content);

            if (ipAddresses.Any())
            {
                using (context.AddGroup(IdentityCommands.Group, CategoryLayoutFactory.ForConfigurationPane))
                using (context.AddGroup(IpAddressHeader, SystemControllerCommandContentService.MultiLineTextWithMarginLayout))
                {
                    // Pairs each address with its position so only the first line carries the
                    // label. For example, two addresses give "IpAddress0" labelled with the IP
                    // address title and "IpAddress1" with an empty label.
                    foreach (var (ipAddress, i) in ipAddresses.Select((x, i) => (x, i)))
                    {
                        var command = BuildIpAddressCommand(i == 0 ? Resources.LocalizedStrings.IpAddressLabelTitle : string.Empty, ipAddress.ToString(), i);
                        context.Add(command, StaticTextFactory.ForConfigurationPane);
                    }
                }
            }
        }

        /// <summary>
        /// Every address line gets the same weight. The index in the unique id keeps each line's id
        /// distinct within the domain.
        /// </summary>
        internal static ICommandEx BuildIpAddressCommand(string labelTitle, string value, int index)
        {
            return new TextCommandBuilder()
               .WithLabelTitle(labelTitle)
               .WithUniqueId(Domain, "IpAddress" + index)
               .WithText(value)
               .WithWeight(0.18000000000000002)
               .ToCommand();
        }

        /// <summary>
        /// The dialog and the deployment share one view model, so the values the user edits are the
        /// ones deployed. A null site leaves the dialog without an owner window.
        /// </summary>
        private static void OnEditStartupSettings(ISystemModelContent discoveryController, DocumentEditSite? site)
        {
            var viewModel = new EditStartupSettingsViewModel(
                discoveryController);

            var dialog = new EditStartupSettingsDialog(viewModel);
            dialog.ShowModal(site?.RootVisual.Window);
            // A null or false result (cancel or close) deploys nothing.
            if (dialog.DialogResult.HasValue && dialog.DialogResult.Value)
            {
                // The deployment runs without being awaited. Progress and errors are reported by
                // the helper that DeployChangesAsync returns, not by this handler.
                DeployStartupSettingsAsync(discoveryController, viewModel, site).IgnoreAwait();
            }
        }

        /// <summary>
        /// Deploys the flags the dialog changed to the controller.
        /// </summary>
        internal static Task DeployStartupSettingsAsync(ISystemModelContent discoveryController, EditStartupSettingsViewModel viewModel, DocumentEditSite? site)
        {
            // Request mode applies the change set to the controller as soon as it is deployed
            // rather than staging it.
            var builder = ResourceChangeDescriptor.CreateBuilder()
                .WithContent(discoveryController)
                .WithMode(ResourceChangeMode.Request);

            // Each flag is added only when the user set it and it differs from the controller's
            // current value. If nothing changed, the descriptor carries no symbol changes.
            AddSymbolValueChangeIfNeeded(builder, discoveryController, UserDirectedSafeMode, viewModel.ForceSafeMode);
            AddSymbolValueChangeIfNeeded(builder, discoveryController, RemoteSystemControllerSymbols.EnableConsoleOut, viewModel.EnableConsoleOut);
            AddSymbolValueChangeIfNeeded(builder, discoveryController, RemoteSystemControllerSymbols.DisableRTStartupApp, viewModel.DisableRTStartupApp);
            AddSymbolValueChangeIfNeeded(builder, discoveryController, RemoteSystemControllerSymbols.DisableFpgaStartupApp, viewModel.DisableFpgaStartupApp);
            AddSymbolValueChangeIfNeeded(builder, discoveryController, RemoteSystemControllerSymbols.LabVIEWProjectAccess, viewModel.LabVIEWProjectAccess);
            AddSymbolValueChangeIfNeeded(builder, discoveryController, RemoteSystemControllerSymbols.EnableEmbeddedUI, viewModel.EnableEmbeddedUI);

            return DeployChangesAsync(builder.Build(), site);
        }

        /// <summary>
        /// A null value means the flag was left untouched. A symbol the content does not report is
        /// skipped. For example, old true and new false records true to false, while old true and
        /// new true records nothing.
        /// </summary>
        private static void AddSymbolValueChangeIfNeeded(ResourceChangeDescriptorBuilder builder, ISystemModelContent discoveryContent, DynamicPropertySymbol<bool> symbol, bool? value)
        {
            if (!value.HasValue)
            {
                return;
            }

            if (discoveryContent.TryGetValue<bool>(symbol, out var oldValue)
                && value != oldValue)
            {
                // The old value is recorded with the new one, so the change describes the
                // transition rather than just the target value.
                builder.WithSymbolValueChange(symbol, oldValue, value);
            }
        }

        /// <summary>
        /// Resolves the target system and its shown name from the descriptor's content, then hands
        /// the deployment task to the progress helper.
        /// </summary>
        private static Task DeployChangesAsync(ResourceChangeDescriptor descriptor, DocumentEditSite? site)
        {
            var content = descriptor.Content;
            // The persistent system id tells the deployment manager which controller receives the
            // change set.
            var persistentId = DiscoveryUtilities.GetPersistentSystemIdForContent(content);
            // The hardware alias is used only as the display name in progress and result messages.
            var displayName = DiagramDiscoveryUtilities.GetDiscoveryContentHardwareAlias(content);
            // The deployment manager is looked up from the shared exports of the content's host.
            var deploymentManager = content.Curator.Host.GetSharedExportedValue<IDeploymentManager>();
            // ResourceDependencyMode.Move is passed for every startup-flag change set built by
            // DeployStartupSettingsAsync.
            var deploymentResultTask = deploymentManager.DeployResourceChangesAsync(persistentId, descriptor, ResourceDependencyMode.Move);

            // The returned task covers progress display and the result, including a restart when
            // the deployment result calls for one.
            return SystemDiagramCommandHelpers.ShowProgressAndResultWithRestartIfNeededAsync(content, displayName, deploymentResultTask, site);
        }
    }
}
