/*
 * Turns a bound exception into its details text: the exception's message when it has one,
 * otherwise a formatted error code for a configuration exception. Converting back throws.
 */
using NationalInstruments.Restricted.Remote.Resources;
using NationalInstruments.SystemConfiguration;
using System;
using System.Globalization;
using System.Windows.Data;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class ExceptionToDetailsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string detailsText = (value as Exception)?.Message;
            // A SystemConfigurationException with an empty message falls back to the localized
            // error-code format filled with its numeric code; any other value without a message,
            // null included, yields null.
            if (string.IsNullOrEmpty(detailsText))
            {
                if (value is SystemConfigurationException sysconfigException)
                {
                    detailsText = string.Format(
                        CultureInfo.InvariantCulture, LocalizedStrings.ErrorCode, (int)sysconfigException.ErrorCode);
                }
            }
            return detailsText;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
