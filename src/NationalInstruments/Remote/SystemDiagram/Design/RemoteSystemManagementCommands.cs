using System.Linq;
using System.Threading.Tasks;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.SourceModel;
using NationalInstruments.SystemApi.SystemManagement;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Commands on a remote system that the configuration and messages panes offer for the selected
    /// content; each acts on the system controller the selection is or is in.
    /// </summary>
    internal static class RemoteSystemManagementCommands
    {
        private const string Domain = "RemoteSystemManagementCommands";

        /// <summary>
        /// Opens the set-password dialog for the target. It is offered for a target with a blank
        /// password, so the dialog logs in with that and does not ask for an old password.
        /// </summary>
        public static readonly ICommandEx SetPassword = new ContentActionCommandBuilder()
            .WithLabelTitle("Set Password...")
            .WithUniqueId(Domain, nameof(SetPassword))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithCommandAction((controller, site) => SetPasswordAsync(controller).IgnoreAwait(nameof(SetPassword)))
            .AsDisabledWhenOperationInProgress()
            .ToCommand();

        /// <summary>
        /// Restarts the target through its discovery back end and shows the progress and result.
        /// </summary>
        public static readonly ICommandEx RestartSystem = new ContentActionCommandBuilder()
            .WithLabelTitle("Restart")
            .WithUniqueId(Domain, nameof(RestartSystem))
            .WithContentSelector(DiagramDiscoveryUtilities.FindMatchingDiscoverySystemController)
            .WithCommandAction((controller, site) => RestartSystemAsync(controller, site).IgnoreAwait(nameof(RestartSystem)))
            .AsDisabledWhenOperationInProgress()
            .ToCommand();

        /// <summary>
        /// Launches the set-password dialog for the system of the controller content.
        /// </summary>
        internal static Task<MultistageDialogOperation> SetPasswordAsync(ISystemModelContent controller)
        {
            var persistentSystemId = DiscoveryUtilities.GetPersistentSystemIdForContent(controller);
            // The target is reached by its name, then by the addresses the controller reports.
            var addresses = new[] { DiagramDiscoveryUtilities.GetDiscoveryContentHardwareAlias(controller) }
                .Concat(DiscoveryUtilities.GetNetworkInterfaceAddresses(controller).Select(a => a.ToString()));
            var accessInformation = new SimpleRemoteSystemAccessInformation(addresses, string.Empty, string.Empty, new RegisteredSystemAccessIdentifier(persistentSystemId));
            var launcher = controller.Curator.Host.GetSharedExportedValue<IRemoteSystemDialogLauncher>();
            return launcher.LaunchSetPasswordDialogAsync(accessInformation, new SetPasswordDialogOptions { IncludeOldPassword = false });
        }

        /// <summary>
        /// Restarts the system of the controller content, as its discovery back end restarts it.
        /// </summary>
        internal static Task RestartSystemAsync(ISystemModelContent controller, DocumentEditSite site)
        {
            var persistentSystemId = DiscoveryUtilities.GetPersistentSystemIdForContent(controller);
            var discoveryManager = controller.Curator.Host.GetSharedExportedValue<IDiscoveryManager>();
            var backEnd = discoveryManager.QueryBackEndService<SystemApiDiscoveryBackEndBase>(persistentSystemId).First();
            return SystemDiagramCommandHelpers.ShowProgressAndResultWithRestartIfNeededAsync(
                controller,
                DiagramDiscoveryUtilities.GetDiscoveryContentHardwareAlias(controller),
                backEnd.ExecuteRestartAsync(backEnd.SystemResource),
                site);
        }
    }
}
