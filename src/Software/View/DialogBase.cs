using System;
using System.Windows;
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.Core;
using NationalInstruments.SystemConfiguration;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Base for these dialogs, which by default report SystemConfigurationException errors in a
    /// message box.
    /// </summary>
    internal class DialogBase : BaseWindow
    {
        /// <summary>
        /// Gets and sets the title for the error handler.
        /// </summary>
        protected string ErrorHandlerTitle { get; set; } = LocalizedStrings.ErrorMessageBoxTitle;

        public DialogBase()
        {
            // The default handler can be replaced, for example to suppress or redirect message
            // boxes.
            ErrorHandler = ShowErrorMessage;
        }

        /// <inheritdoc/>
        protected override void InitializeSize()
        {
            // The size stays manual, so the window does not resize itself to fit its content.
            SizeToContent = SizeToContent.Manual;
        }

        /// <summary>
        /// Handles the error message.
        /// </summary>
        internal Action<string, SystemConfigurationException> ErrorHandler { get; set; }

        /// <summary>
        /// Formats the error message details based on the given SystemConfigurationException.
        /// </summary>
        /// <param name="e">The SystemConfigurationException to format the error message details from.</param>
        /// <returns>The formatted error message text.</returns>
        protected virtual string FormatExceptionDetails(SystemConfigurationException e)
        {
            return e.FormatUserVisibleMessage();
        }

        /// <summary>
        /// Shows a message box with the given error message.
        /// </summary>
        /// <param name="errorText">The text to show in the error message.</param>
        /// <param name="e">The SystemConfigurationException containing the details to show.</param>
        protected void ShowErrorMessage(string errorText, SystemConfigurationException e)
        {
            // The caller's text comes first, then a blank line, then the exception details.
            var messageText = errorText + "\n\n" + FormatExceptionDetails(e);
            // Passing this as owner makes the message box modal over the dialog.
            MessageBox.Show(this, messageText, ErrorHandlerTitle);
        }
    }
}
