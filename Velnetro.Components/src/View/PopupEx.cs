/*
 * Popup that moves keyboard focus into its Child when it opens and closes itself when Escape is
 * pressed while it is open.
 */
using System;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Velnetro.Components.View
{
	public class PopupEx : Popup
	{
		public PopupEx()
		{
			Opened += PopupEx_Opened;
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			if (IsOpen && e.Key == Key.Escape)
				IsOpen = false;

			base.OnPreviewKeyDown(e);
		}

		void PopupEx_Opened(object sender, EventArgs e)
		{
			Child.Focusable = true;
			Keyboard.Focus(Child);
		}
	}
}
