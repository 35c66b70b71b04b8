/*
 * Attached SecondContent property holding any object, default null. Its accessors accept only a
 * Window, so code can set it only on windows.
 */
using System.Windows;

namespace Velnetro.Components.View
{
	public static class WindowAttachedProperties
	{
		public static readonly DependencyProperty SecondContentProperty =
			DependencyProperty.RegisterAttached(
			   "SecondContent",
			   typeof(object),
			   typeof(WindowAttachedProperties),
			null);

		public static void SetSecondContent(Window window, object value)
		{
			window.SetValue(SecondContentProperty, value);
		}

		public static object GetSecondContent(Window window)
		{
			return window.GetValue(SecondContentProperty);
		}
	}
}
