using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace NationalInstruments.Remote.SystemManagement.Software.View
{
	[ValueConversion(typeof(int), typeof(Visibility))]
	internal sealed class IntMatchConverter : IValueConverter
	{
		/// <summary>
		/// The result to return if the source is equal to the specified value
		/// </summary>
		public object ResultIfMatching { get; set; } = true;
	
		/// <summary>
		/// The result to return if the source is not equal to the specified value
		/// </summary>
		public object ResultIfNotMatching { get; set; } = false;

		/// <summary>
		/// The int to test for if it a parameter isn't provided.
		/// </summary>
		public int ComparisonValue { get; set; }

		/// <summary>
		/// Returns ResultIfMatching if the value matches the parameter, otherwise ResultIfNotMatching
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A parameter that parses as an int takes precedence over ComparisonValue; a null or
			// non-numeric parameter falls back to it. For example, a parameter of "2" compares
			// against 2 even if ComparisonValue is 5.
			var comparisonValue = int.TryParse(parameter?.ToString(), out var parsedValue) ? parsedValue : ComparisonValue;
			// A value that is null or not an int counts as 0, so it matches when the comparison
			// value is 0.
			return (value as int?).GetValueOrDefault() == comparisonValue ? ResultIfMatching : ResultIfNotMatching;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
