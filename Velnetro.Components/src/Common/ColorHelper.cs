/*
 * Converts WPF colors to and from text. Output is always uppercase #AARRGGBB; parsing accepts
 * anything ColorConverter understands and falls back to Transparent on blank or invalid input.
 */
using System;
using System.Windows.Media;

namespace Velnetro.Components.Common
{
    public static class ColorHelper
    {
        public static string ToString(Color color)
        {
           // For example, alpha 255, red 0, green 128, blue 255 gives "#FF0080FF".
           return String.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        public static bool TryToColor(string str, out Color color)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(str))
                {
                    color = (Color)ColorConverter.ConvertFromString(str);
                    return true;
                }
            }
            catch
            {
            }

            color = Colors.Transparent;
            return false;
        }

    }

}
