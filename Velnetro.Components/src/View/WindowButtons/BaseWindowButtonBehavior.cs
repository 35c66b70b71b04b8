/*
 * Base for behaviors that tie a button to a window. The constructor rejects a null for either and
 * keeps both, and Dispose simply calls OnDispose so subclasses can detach their handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Velnetro.Components.View.WindowButtons
{
	public abstract class BaseWindowButtonBehavior : IDisposable
	{
		public Window Window { get; }

		public ButtonBase Button { get; }

		protected abstract void OnDispose();

		protected BaseWindowButtonBehavior(Window window, ButtonBase button)
		{
			if (window == null)
				throw new ArgumentNullException(nameof(window));

			if (button == null)
				throw new ArgumentNullException(nameof(button));

			Window = window;
			Button = button;
		}

		public void Dispose()
		{
			OnDispose();
		}
	}
}
