/*
 * Defines a Tools-menu command that opens a technical support report archive as a temporary remote
 * system. OnViewReport asks the user for a single .zip file and starts OpenReportAsync without
 * waiting for it. OpenReportAsync builds a file-backed system from the report, registers it with
 * the remote system state coordinator, and then selects it in the live system definition.
 * UserVisibleException errors from those steps are shown in a message box.
 */
using System;
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.Controls.Shell;
using NationalInstruments.Core;
using NationalInstruments.Core.IO;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.Shell;
using NationalInstruments.PackageManagement;
using NationalInstruments.SourceModel.Envoys;
using NationalInstruments.SystemConfiguration;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemDiagram.SourceModel;
using NationalInstruments.Remote.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Software;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Provides commands for the tools menu provided by Remote Target Software.
    /// </summary>
    public static class ToolsMenuCommands
    {
        /// <summary>
        /// Command for viewing a tech support report.
        /// </summary>
        public static readonly ICommandEx ViewTechnicalSupportReport = new ShellRelayCommand(OnViewReport)
        {
            LabelTitle = LocalizedStrings.ViewTechnicalSupportReport_Label,
            UniqueId = ContextHelpHelper.CreateCommandHelpId(nameof(ToolsMenuCommands), nameof(ViewTechnicalSupportReport))
        };
        private static void OnViewReport(ICommandParameter parameter, ICompositionHost host, DocumentEditSite site)
        {
            var header = LocalizedStrings.TechnicalReportFiles;

            var selectPathDialog = new LongPathOpenFileDialog
            {
                Filter = StringUtilities.MakeFileNameFilter(header,".zip") ,
                Multiselect = false
            };
       
            // ShowDialog returns a nullable bool, and only an explicit true continues; cancelling
            // does nothing.
            if (selectPathDialog.ShowDialog(site.RootVisual.Window) == true)
            {
                // The command handler returns before loading finishes; inside OpenReportAsync only
                // UserVisibleException is handled.
                AsyncHelpers.IgnoreAwait(OpenReportAsync(selectPathDialog.FileName, host));
            }
        }

        private static async Task OpenReportAsync(string reportPath, ICompositionHost host)
        {
            // Services are resolved before the try block, so failures here are not turned into a
            // message box.
            var sessionFactory = host.GetSharedExportedValue<ISystemConfigurationSessionFactory>();
            var systemCoordinator = host.GetSharedExportedValue<IRemoteSystemStateCoordinator>();
            var definition = LiveSystemUtilities.FindLiveSystemDefinition(host);

            try
            {
                // Create the System
                var ephemeralSystem = await FileBackedRemoteSystem.FromTechnicalSupportReportAsync(reportPath, sessionFactory);
                // Registration must come before selection, because selection finds the system by
                // its PersistentSystemId.
                systemCoordinator.RegisterEphemeralSystem(ephemeralSystem);

                await LiveSystemUtilities.EnsureSystemSelectedAsync(definition, ephemeralSystem.PersistentSystemId);
            }
            catch (UserVisibleException ex)
            {
                // Shows the error text with the command's label as the title.
                NIMessageBox.Show(ex.Message, LocalizedStrings.ViewTechnicalSupportReport_Label);
            }
        }
    }
}
