using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NationalInstruments.Remote.SystemManagement.Software.ViewModel;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    /// <summary>
    /// Converts the state of the create session workflow to the correct template to apply.
    /// </summary>
    internal sealed class CreateSessionPaneTemplateConverter : IValueConverter
    {
        /// <summary>
        /// DataTemplate to return when the connecting to <see cref="CreateSessionState.Connecting"/>
        /// </summary>
        public DataTemplate ProgressTemplate { get; set; }

        /// <summary>
        /// DataTemplate to return when the workflow <see cref="CreateSessionState.PasswordRequired"/>
        /// </summary>
        public DataTemplate PasswordTemplate { get; set; }

        /// <summary>
        /// DataTemplate to return when the workflow <see cref="CreateSessionState.Error"/>
        /// </summary>
        public DataTemplate ErrorTemplate { get; set; }

        /// <inheritdoc />
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Casts directly, so a value that is not a CreateSessionState throws
            // InvalidCastException.
            switch ((CreateSessionState)value)
            {
                case CreateSessionState.Connecting:
                // Confirming a password shows progress just like the initial connection.
                case CreateSessionState.ConfirmingPassword:
                    return ProgressTemplate;
                case CreateSessionState.PasswordRequired:
                // An incorrect password shows the same entry template again so the user can retry.
                case CreateSessionState.IncorrectPassword:
                    return PasswordTemplate;
                case CreateSessionState.Error:
                    return ErrorTemplate;
            }
            // Any state not listed, or a template left unset, gives null and shows no template.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
