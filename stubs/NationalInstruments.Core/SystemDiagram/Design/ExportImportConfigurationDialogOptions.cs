// Stand-in for the host's ExportImportConfigurationDialogOptions: the system and the diagram an import or export works on.
using NationalInstruments.SourceModel;

namespace NationalInstruments.SystemDiagram.Design
{
    public class ExportImportConfigurationDialogOptions
    {
        public ExportImportConfigurationDialogOptions(ConfigurationDialogSystem system, SystemDiagramFacade facade)
        {
            System = system;
            Facade = facade;
        }

        /// <summary>Gets the system, or null when the dialog is for this computer.</summary>
        public ConfigurationDialogSystem System { get; }

        /// <summary>Gets the diagram the system's controller is on.</summary>
        public SystemDiagramFacade Facade { get; }
    }

    /// <summary>The system an import or export dialog names.</summary>
    public class ConfigurationDialogSystem
    {
        public ConfigurationDialogSystem(string hostname)
        {
            Hostname = hostname;
        }

        public string Hostname { get; }
    }

    /// <summary>A system diagram, seen through its model tree.</summary>
    public class SystemDiagramFacade
    {
        public SystemDiagramFacade(ISystemModelContent rootTree)
        {
            RootTree = rootTree;
        }

        public ISystemModelContent RootTree { get; }
    }
}
