/*
 * Button behavior that only stores the window and button through its base; it attaches no
 * handlers, so disposing it does nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Velnetro.Common;

namespace Velnetro.Components.View.WindowButtons
{
	public class BackButtonBehavior : BaseWindowButtonBehavior
	{
		public BackButtonBehavior(Window window, ButtonBase button)
			: base(window, button)
		{
		}

		protected override void OnDispose()
		{
		}
	}
}
