/*
 * Converts a bound value to ResultIfMatching or ResultIfNotMatching, depending on whether its text
 * equals, ignoring case, any '|'-separated name in the converter parameter. Converting back
 * returns Binding.DoNothing when the value is false. Otherwise it parses the parameter into the
 * target enum type.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using static System.Windows.DependencyProperty;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
    internal sealed class StringMatchConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (parameter is not string matchString || value is null)
                return UnsetValue;

            var valueType = value.GetType();
            // Enum values naming no defined member, such as a cast of an unlisted number, give
            // UnsetValue instead of being compared by their numeric text.
            if (valueType.IsEnum && !Enum.IsDefined(valueType, value))
                return UnsetValue;

            var valueString = value.ToString()!;

            // For example, parameter "Idle|Busy" with a value whose text is busy matches; "A||B"
            // also yields an empty segment, matching only empty text.
            return matchString.Split('|', StringSplitOptions.None).Any(x => x.Equals(valueString, StringComparison.OrdinalIgnoreCase))
                ? ResultIfMatching : ResultIfNotMatching;
        }

        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            // A false value leaves the source untouched; other values select the enum member named
            // by the parameter.
            if (value is false)
                return Binding.DoNothing;
            try
            {
                // A null or unknown name, or a non-enum target type, throws inside Parse and is
                // turned into UnsetValue below.
                return Enum.Parse(targetType, (parameter as string)!);
            }
            catch
            {
                return UnsetValue;
            }
        }

        public object ResultIfMatching { get; set; } = true;

        public object ResultIfNotMatching { get; set; } = false;
    }
}
