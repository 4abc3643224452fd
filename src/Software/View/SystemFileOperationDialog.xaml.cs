using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using NationalInstruments.Core;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// The dialog of a file operation on a system (technical report, import or export of a
    /// configuration): the user picks a path and begins; progress, the error and the footer show
    /// below, and the dialog closes only while no operation runs.
    /// </summary>
    internal partial class SystemFileOperationDialog : BaseWindow
    {
        public SystemFileOperationDialog(SystemFileOperationViewModelBase viewModel)
        {
            DataContext = ViewModel = viewModel;
            InitializeComponent();
            PathSelector.Filters.Add(viewModel.FileDialogFilter);
        }

        internal SystemFileOperationViewModelBase ViewModel { get; }

        /// <inheritdoc />
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            e.Cancel |= !ViewModel.CanClose;
        }

        /// <inheritdoc />
        protected override void OnClosed(EventArgs e)
        {
            ViewModel.OnDialogClosed();
            base.OnClosed(e);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            PathSelector.Browse();
        }

        private void BeginButton_Click(object sender, RoutedEventArgs e)
        {
            BeginOperationAsync().IgnoreAwait(nameof(BeginButton_Click));
        }

        private async Task BeginOperationAsync()
        {
            // The path is checked, and an existing file confirmed, before the operation begins.
            if (ViewModel.ValidateFilePath(ViewModel.FilePath))
            {
                await ViewModel.PerformSystemOperationAsync();
            }
        }
    }
}
