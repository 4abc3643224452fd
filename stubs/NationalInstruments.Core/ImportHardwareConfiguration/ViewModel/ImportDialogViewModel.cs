// Stand-in for the host's ImportDialogViewModel: imports a hardware configuration file into the system the back end serves.
using System.Threading.Tasks;
using NationalInstruments.Composition;
using NationalInstruments.SystemApi.SystemManagement;

namespace NationalInstruments.ImportHardwareConfiguration.ViewModel
{
    public class ImportDialogViewModel
    {
        private readonly HardwareManager _backEnd;

        public ImportDialogViewModel(ImportHardwareConfigurationOptions options, ImportLogger logger, ICompositionHost host, HardwareManager backEnd, bool isLVRT)
        {
            Options = options;
            Logger = logger;
            _backEnd = backEnd;
        }

        public ImportHardwareConfigurationOptions Options { get; }

        public ImportLogger Logger { get; }

        /// <summary>Reads the file and applies it to the system, then refreshes the hardware; throws when the file is not a configuration file.</summary>
        public async Task PerformInitialValidationOrImportAsync()
        {
            Logger.Lines.AddRange(await _backEnd.ImportConfigurationAsync(Options.ImportFilePath));
            if (Options.RefreshHardwareAction != null)
            {
                await Options.RefreshHardwareAction();
            }
        }
    }
}
