/*
 * WPF value converter that negates a boolean in both directions, so one boolean property can drive
 * a binding as its opposite.
 */
using System;
using System.Windows.Data;


namespace SelvaDex.converter
{
    public class InverseBooleanConverter : System.Windows.Data.IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast needs a boxed bool: a null value throws NullReferenceException and any
            // other type throws InvalidCastException.
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }

}
