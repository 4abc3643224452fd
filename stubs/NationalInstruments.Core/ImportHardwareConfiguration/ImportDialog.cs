// Stand-in for the host's import dialog: a console stand-in that prints what the import logged.
using System;
using NationalInstruments.ImportHardwareConfiguration.ViewModel;

namespace NationalInstruments.ImportHardwareConfiguration
{
    public class ImportDialog
    {
        private readonly ImportDialogViewModel _viewModel;

        public ImportDialog(ImportDialogViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        public bool? ShowModal()
        {
            Console.WriteLine($"[import dialog] {_viewModel.Options.ImportFilePath}");
            _viewModel.Logger.Lines.ForEach(line => Console.WriteLine("[import dialog]   " + line));
            return true;
        }
    }
}
