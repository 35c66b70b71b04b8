/*
 * One-way WPF converter that maps a bound value to one of two configured objects.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velnetro.Components.View.Converters
{
	public class BooleanToObjectConverter : IValueConverter
	{
		public BooleanToObjectConverter()
		{
		}

		public BooleanToObjectConverter(object trueValue, object falseValue)
		{
			this.TrueValue = trueValue;
			this.FalseValue = falseValue;
		}

		public object TrueValue { get; set; }
		public object FalseValue { get; set; }

		/// <summary>
		/// A bool chooses directly; an int chooses TrueValue only when it is positive, so 0 and
		/// negative values give FalseValue. Any other non-null value, such as an empty string,
		/// gives TrueValue, and null gives FalseValue.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is bool)
			{
				return ((bool)value) ? this.TrueValue : this.FalseValue;
			}
			else if (value is int)
			{
				return ((int)value > 0) ? this.TrueValue : this.FalseValue;
			}

			return (value == null) ? this.FalseValue : this.TrueValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
