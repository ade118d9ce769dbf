/*
 * WPF binding converter that shows true as full opacity (1.0) and false as half (0.5). Converting
 * back always yields true.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace GalteNo.Converters
{
    public class BoolToOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((bool)value) ? 1.0 : 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return true;
        }
    }
}
