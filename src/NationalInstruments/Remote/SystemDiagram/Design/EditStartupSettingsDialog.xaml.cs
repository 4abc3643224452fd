/*
 * Code-behind for a modal dialog that binds to the view model it is given. OK closes it with
 * DialogResult true and Cancel closes it with false, so the caller reads which button was pressed
 * from ShowDialog.
 */
using System.Windows;

namespace NationalInstruments.Remote.SystemDiagram.Design
{
    /// <summary>
    /// Interaction logic for EditStartupSettingsDialog.xaml
    /// </summary>
    internal partial class EditStartupSettingsDialog
    {
        public EditStartupSettingsDialog(EditStartupSettingsViewModel viewModel)
        {
            // DataContext is set before InitializeComponent, so bindings created while the markup
            // loads already resolve against the view model.
            DataContext = viewModel;
            InitializeComponent();
        }

        private void Ok_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancel_OnClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
