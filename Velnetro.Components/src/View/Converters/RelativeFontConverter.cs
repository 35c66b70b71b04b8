/*
 * One-way converter that adds the ConverterParameter, parsed as a font size, to a bound double
 * font size.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Velnetro.Components.View.Converters
{
    public class RelativeFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (parameter != null)
            {
                if (value is double)
                {
                    double baseFontSize = (double)value;
                    // FontSizeConverter accepts units, so "-2" with a base of 12 gives 10, and
                    // "2pt" adds about 2.67 device-independent pixels.
                    double fontSizeOffset = (double)new FontSizeConverter().ConvertFrom(parameter.ToString());
                    return baseFontSize + fontSizeOffset;
                }
            }

            // A non-double value, or no parameter, passes through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
