/*
 * Converter that turns a bound string into true when it equals the converter parameter, and turns
 * true back into the parameter string.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace BelvoRio.converter
{
    public class StringToBooleanConverter : IValueConverter
    {
        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Comparison is ordinal and case-sensitive, so "Mail" against "mail" gives false, and
            // a null value with a null parameter gives true.
            return string.Equals(value?.ToString(), parameter?.ToString(), StringComparison.Ordinal);
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if ((bool)value!)
            {
                return parameter!.ToString()!;
            }

            // Binding.DoNothing leaves the source untouched, so a target turning false never
            // overwrites the value that another target set.
            return Binding.DoNothing;

        }
    }
}
