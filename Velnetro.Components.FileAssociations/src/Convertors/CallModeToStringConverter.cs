/*
 * Maps a CallMode value to its localized text from Strings.CallMode for one-way WPF bindings;
 * ConvertBack throws NotSupportedException, so a two-way binding fails.
 */
using Velnetro.Components.FileAssociations.Model;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Velnetro.Components.FileAssociations.Convertors
{
  class CallModeToStringConverter : IValueConverter
  {

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      switch (value)
      {
        case CallMode s:
          {
            switch (s)
            {
              case CallMode.CallSystemDefault: return Strings.CallMode.CallSystemDefault;
              case CallMode.AlwaysAsk: return Strings.CallMode.AlwaysAsk;
              case CallMode.CallFirstConfigured: return Strings.CallMode.CallFirstConfigured;
            }
            // A CallMode value outside the three handled cases shows as an empty string.
            return "";
          }
      }
      // Null or any value that is not a CallMode also yields an empty string.
      return "";
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
