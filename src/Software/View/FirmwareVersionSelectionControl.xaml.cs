/*
 * Adds the bound view model's file filter to the shell path selector the first time the selector
 * gets focus, and keeps a per-instance flag so the filter is added only once.
 */
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
	/// <summary>
	/// Interaction logic for FirmwareVersionSelectionControl.xaml
	/// </summary>
	internal partial class FirmwareVersionSelectionControl : Control
	{
		private bool _pathSelectorInitialized = false;

		public FirmwareVersionSelectionControl()
		{
			InitializeComponent();
		}
		private void PathSelector_GotFocus(object sender, RoutedEventArgs e)
		{
			// Without this guard, each focus event would add the same filter to the selector
			// again.
			if (!_pathSelectorInitialized)
			{
				var pathSelector = (Controls.Shell.ShellPathSelector)sender;
				var viewModel = (FirmwareUpdateCommonViewModel)pathSelector.DataContext;
				pathSelector.Filters.Add(viewModel.FileFilter);
				_pathSelectorInitialized = true;
			}
		}
	}
}
