using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;

using NationalInstruments.Composition;
using NationalInstruments.SystemDiagram.Design;
using NationalInstruments.SystemManagement;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
	/// <summary>
	/// Provides the dialog and view model used to export the configuration of a remote system.
	/// </summary>
	[Export(typeof(RemoteSystemDialogPresenterFactory<ExportConfigurationViewModel>))]
	[PartCreationPolicy(CreationPolicy.Shared)]
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification="This class is instantiated through MEF.")]
	sealed class ExportConfigurationDialogFactory : RemoteSystemDialogPresenterFactory<ExportConfigurationViewModel>
	{
		/// <summary>
		/// MEF calls this constructor when it creates the shared part; the class is not meant to be
		/// instantiated anywhere else.
		/// </summary>
		[ImportingConstructor]
		internal ExportConfigurationDialogFactory(ICompositionHost host)
			: base(host)
		{
		}

		/// <summary>
		/// Creates a SystemFileOperationDialog.
		/// </summary>
		/// <param name="viewModel">The ExportConfigurationViewModel to be set as the Dialogs DataContext.</param>
		/// <returns>A new SystemFileOperationDialog.</returns>
		protected override Core.BaseWindow CreateDialog(ExportConfigurationViewModel viewModel)
		{
			// The same SystemFileOperationDialog serves both export and import, and the view model
			// decides which operation it performs.
			return new SystemFileOperationDialog(viewModel);
		}

		/// <summary>
		/// Creates an import/export view model.
		/// </summary>
		/// <param name="accessInformation">Remote access information.</param>
		/// <param name="options">Additional IQueryService used to specify the export configuration command.</param>
		/// <returns>A view model.</returns>
		protected override async Task<ExportConfigurationViewModel> CreateStateProviderAsync(IRemoteSystemAccessInformation accessInformation, Core.IQueryService options)
		{
			// First() throws if the caller's query service supplies no
			// ExportImportConfigurationDialogOptions, so callers must always provide one; if
			// several are supplied, only the first is used.
			var exportImportConfigurationDialogOptions = options.QueryService<ExportImportConfigurationDialogOptions>().First();

			var viewModel = new ExportConfigurationViewModel(accessInformation, exportImportConfigurationDialogOptions);

			// The view model is initialized before it is returned, so the dialog created from it
			// receives a state that is already populated.
			await viewModel.InitializeAsync();

			return viewModel;
		}
	}
}
