/*
 * Lists software feeds from its view model and lets the user add, edit or remove them. Feeds are
 * queried when the window loads, and a failed query reports the error and closes the dialog. Add
 * and edit reopen an AddEditSoftwareFeed prompt until the user cancels or the operation ends with
 * a code other than INVALID_ARG. Every feed change runs through
 * PerformFeedManagementOperationAsync, which shows errors and queries the list again when a feed
 * already exists or does not exist.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;

using NationalInstruments.Core;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;

using ViewModels = NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
	internal partial class ManageFeedsDialog : DialogBase
	{
		public ManageFeedsDialog(ViewModels.ManageFeedsDialogViewModel viewModel)
		{
			// The load handler reads the view model through DataContext, which the constructor
			// assigns before the window can load.
			Loaded += (_, __) => OnLoaded();
			InitializeComponent();
			DataContext = viewModel;
		}

		protected void OnLoaded()
		{
			AsyncHelpers.IgnoreAwait(QueryFeedsAsync());
		}

		/// <summary>
		/// Null if DataContext is not a ManageFeedsDialogViewModel.
		/// </summary>
		internal ViewModels.ManageFeedsDialogViewModel ViewModel
		{
			get { return DataContext as ViewModels.ManageFeedsDialogViewModel; }
		}

		protected override void InitializeSize()
		{ 
			SizeToContent = SizeToContent.Manual;
		}

		/// <summary>
		/// Maps two error codes to texts specific to this dialog, and any other code falls back to
		/// the base formatting.
		/// </summary>
		protected override string FormatExceptionDetails(SystemConfigurationException ex)
		{
			var exceptionCode = ex.ErrorCode;
			if (exceptionCode == ErrorCode.SOFTWARE_TOO_OLD)
			{
				return LocalizedStrings.ManageFeedsDialog_SoftwareTooOld;
			}
			else if (exceptionCode == ErrorCode.INVALID_ARG)
			{
				return LocalizedStrings.ManageFeedsDialog_InvalidArg;
			}
			else
			{
				return base.FormatExceptionDetails(ex);
			}
		}

		private async Task QueryFeedsAsync()
		{
			try
			{
				await ViewModel.QueryFeedsAsync();
			}
			catch (SystemConfigurationException ex)
			{
				ErrorHandler?.Invoke(LocalizedStrings.ManageFeedsDialog_QueryFailed, ex);
				Close();
			}
		}

		private void AddFeedButton_Click(object sender, RoutedEventArgs e)
		{
			AsyncHelpers.IgnoreAwait(PromptAddEditUntilValidOrCanceledAsync(null, true));
		}

		private void EditFeedButton_Click(object sender, RoutedEventArgs e)
		{
			// Expects the sender's DataContext to be a FeedViewModel, or the cast throws.
			var ctx = sender as FrameworkElement;
			var feedToEdit = (ViewModels.FeedViewModel)ctx.DataContext;
			AsyncHelpers.IgnoreAwait(PromptAddEditUntilValidOrCanceledAsync(feedToEdit, false));
		}

		private async Task PromptAddEditUntilValidOrCanceledAsync(ViewModels.FeedViewModel feedViewModel, bool isAdd)
		{
			// Null when adding. originalFeed stays fixed over retries, so an edit always targets
			// the original name, while currentFeed fills the next prompt with the user's last
			// entry.
			var originalFeed = feedViewModel?.Feed;
			var currentFeed = originalFeed;

			SoftwareFeed newFeed = null;
			bool? dialogResult;
			ErrorCode errorCode;
			do
			{
				var feedEditDialog = new AddEditSoftwareFeed(this, currentFeed, originalFeed);
				dialogResult = feedEditDialog.ShowDialog();
				// A false or null result means the prompt was not accepted, so the loop ends
				// without any change.
				if (!dialogResult.GetValueOrDefault(false))
				{
					break;
				}

				newFeed = feedEditDialog.SoftwareFeed;
				currentFeed = newFeed;
				// Any result other than INVALID_ARG, OK included, ends the loop, and INVALID_ARG
				// reopens the prompt.
				if (isAdd)
				{
					errorCode = await PerformFeedManagementOperationAsync(
						() => ViewModel.AddFeedAsync(newFeed));
				}
				else
				{
					errorCode = await PerformFeedManagementOperationAsync(
						() => ViewModel.ModifyFeedAsync(feedViewModel, originalFeed.Name, feedEditDialog.SoftwareFeed));
				}
			}
			while (errorCode == ErrorCode.INVALID_ARG);
		}

		private void RemoveFeedButton_Click(object sender, RoutedEventArgs e)
		{
			var ctx = sender as FrameworkElement;
			var feedToRemove = (ViewModels.FeedViewModel)ctx.DataContext;
			var confirmationResult = NIMessageBox.Show(
				this,
				string.Format(CultureInfo.CurrentCulture, LocalizedStrings.ManageFeedsDialog_RemoveFeedConfirmationDialogText, feedToRemove.Name),
				Title,
				NIMessageBoxButton.YesNo,
				MessageBoxImage.Warning);
			// Removal runs only after a Yes, and its returned error code is not used.
			if (confirmationResult == NIMessageBoxResult.Yes)
			{
				AsyncHelpers.IgnoreAwait(PerformFeedManagementOperationAsync(
					() => ViewModel.RemoveFeedAsync(feedToRemove)));
			}
		}

		/// <summary>
		/// Returns OK on success, or else the exception's code after showing it. Exceptions other
		/// than SystemConfigurationException are not caught here.
		/// </summary>
		private async Task<ErrorCode> PerformFeedManagementOperationAsync(Func<Task> operation)
		{
			var errorCode = ErrorCode.OK;
			try
			{
				await operation.Invoke();
			}
			catch (SystemConfigurationException ex)
			{
				errorCode = ex.ErrorCode;
				ShowErrorMessage(LocalizedStrings.ManageFeedsDialog_OperationFailed, ex);
				// For these two codes the shown list may not match the system, so the feeds are
				// queried again through the dispatcher.
				if (ex.ErrorCode == ErrorCode.FEED_ALREADY_EXISTS || ex.ErrorCode == ErrorCode.FEED_DOES_NOT_EXIST)
				{
					await Dispatcher.InvokeAsync(QueryFeedsAsync);
				}
			}

			return errorCode;
		}
	}
}
