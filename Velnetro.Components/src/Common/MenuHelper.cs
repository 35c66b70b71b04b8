/*
 * Doubles every underscore so that WPF menu text shows it literally instead of treating it as an
 * access-key marker.
 */
using System;
using System.Text;

namespace Velnetro.Components.Common
{
    public static class MenuHelper
    {
        public static string EscapeAccelerateChar(string str)
        {
            StringBuilder sb;
            if (TryEscapeAccelerateChar(str, out sb))
            {
                return sb.ToString();
            }

            return str;
        }

        public static bool TryEscapeAccelerateChar(string str, out StringBuilder sb)
        {
            // Blank text or text without '_' yields false and a null builder; EscapeAccelerateChar
            // then returns the input unchanged.
            if (string.IsNullOrWhiteSpace(str))
            {
                sb = null;
                return false;
            }

            if(str.IndexOf('_') < 0)
            {
                sb = null;
                return false;
            }

            sb = new StringBuilder(str);
            // Walking backwards means an insertion only shifts characters already checked, so
            // str[i] still matches sb at i. For example, "a_b_c" becomes "a__b__c".
            for(var i = sb.Length - 1; i >= 0; i--)
            {
                if (str[i] == '_')
                {
                    sb.Insert(i, '_');
                }
            }

            return true;

        }

    }

}
