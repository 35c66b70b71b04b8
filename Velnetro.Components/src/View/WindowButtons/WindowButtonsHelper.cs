/*
 * Extension helpers for windows that use WindowButtons: they set the Ok button's content and
 * convert '&' access-key markers in strings to WPF's underscore form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Velnetro.Components.View.WindowButtons
{
    public static class WindowButtonsHelper
    {
        public static void SetOkContent(this Window window, object content)
        {
            ButtonBase buttonBase = window.GetButtons()?.Ok;
            if (buttonBase == null)
            {
                // Throws when the window has no registered Ok button.
                throw new ArgumentNullException("IWindowButtons.Ok is null");
            }


            if (content is string str)
            {
                // AccessText makes the character after '_' the access key, so "&Save" becomes
                // "_Save" and responds to Alt+S.
                content = new AccessText() {Text = ReplaceAccelerator(str)};
            }

            buttonBase.Content = content;
        }

        public static string ReplaceAccelerator(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            // Every '&' is replaced, so "A&&B" becomes "A__B", which AccessText shows as "A_B".
            return text.Replace("&", "_");
        }
    }
}
