/*
 * Makes a button accept its window. A plain Button gets IsDefault so Enter clicks it, and Click
 * sets DialogResult to true, which closes a window opened with ShowDialog. Dispose detaches the
 * handler.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Velnetro.Components.View.WindowButtons
{
	public class OkButtonBehavior : BaseWindowButtonBehavior
	{
		public OkButtonBehavior(Window window, ButtonBase button)
			: base(window, button)
		{
			var buttonInterface = Button as Button;
			if (buttonInterface != null)
				buttonInterface.IsDefault = true;

			Button.Click += new RoutedEventHandler(OnClick);
		}

		protected override void OnDispose()
		{
			Button.Click -= new RoutedEventHandler(OnClick);
		}

		private void OnClick(object sender, RoutedEventArgs e)
		{
			Window.DialogResult = true;
		}
	}
}
