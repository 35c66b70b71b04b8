/*
 * Makes a button close its window. A plain Button gets IsCancel so Escape clicks it, and Click
 * calls Close. Dispose removes the handler; the new delegate still matches the subscribed one
 * because it has the same target and method.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Velnetro.Components.View.WindowButtons
{
	public class CancelButtonBehavior : BaseWindowButtonBehavior
	{
		public CancelButtonBehavior(Window window, ButtonBase button)
			: base(window, button)
		{
			var buttonInterface = Button as Button;
			if (buttonInterface != null)
				buttonInterface.IsCancel = true;

			Button.Click += new RoutedEventHandler(OnClick);
		}

		protected override void OnDispose()
		{
			Button.Click -= new RoutedEventHandler(OnClick);
		}

		private void OnClick(object sender, RoutedEventArgs e)
		{
			Window.Close();
		}
	}
}
