/*
 * Static helpers that open a MessageBoxWindow as a modal dialog and return the result of the
 * button that closed it. Each overload creates a fresh MessageBoxWindow, either directly or by
 * calling another overload, and forwards its arguments to ShowModal or EditModal. Overloads that
 * take no default result get one from GetDefaultResult. Overloads that take no icon pass
 * MessageBoxImage.None. Overloads with a Window set it as the dialog's owner. Null or whitespace
 * button texts fall back to the window's built-in labels.
 */
using System.Windows;

namespace Velnetro.Components.View
{
	public static class MessageBoxEx
	{
		/// <summary>
		/// The window validates defaultResult against the chosen buttons and throws
		/// InvalidEnumArgumentException on a mismatch, for example Yes with OKCancel; None is
		/// accepted for every button set.
		/// </summary>
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			return messageBoxWindow.ShowModal(messageBoxText, caption, button, icon, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		/// <summary>
		/// The default comes from GetDefaultResult, so OKCancel focuses OK and YesNoCancel focuses
		/// Yes.
		/// </summary>
		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(messageBoxText, caption, button, icon, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(messageBoxText, caption, button, MessageBoxImage.None, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		/// <summary>
		/// Shows a single OK button with no icon; buttonOK only replaces that button's caption.
		/// </summary>
		public static MessageBoxResult Show(string messageBoxText, string caption, string buttonOK = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var button = MessageBoxButton.OK;
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(messageBoxText, caption, button, MessageBoxImage.None, defaultResult, buttonOK);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			return messageBoxWindow.ShowModal(owner, messageBoxText, caption, button, icon, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(owner, messageBoxText, caption, button, icon, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, MessageBoxButton button, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(owner, messageBoxText, caption, button, MessageBoxImage.None, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		public static MessageBoxResult Show(Window owner, string messageBoxText, string caption, string buttonOK = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			var button = MessageBoxButton.OK;
			var defaultResult = GetDefaultResult(button);

			return messageBoxWindow.ShowModal(owner, messageBoxText, caption, button, MessageBoxImage.None, defaultResult, buttonOK);
		}

		/// <summary>
		/// okText and cancelText go positionally into buttonOK and buttonCancel of the
		/// four-argument Show overload. The result is OK or Cancel, and closing the window without
		/// clicking a button also yields Cancel.
		/// </summary>
		public static MessageBoxResult Question(string messageBoxText, string caption, string okText = null, string cancelText = null)
		{
			return Show(messageBoxText, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question, okText, cancelText);
		}

		public static MessageBoxResult Question(Window owner, string messageBoxText, string caption, string okText = null, string cancelText = null)
		{
			return Show(owner, messageBoxText, caption, MessageBoxButton.OKCancel, MessageBoxImage.Question, okText, cancelText);
		}

		/// <summary>
		/// The Exclamation icon also makes the window play the exclamation system sound when it
		/// loads.
		/// </summary>
		public static MessageBoxResult Warning(string messageBoxText, string caption, string okText = null, string cancelText = null)
		{
			return Show(messageBoxText, caption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, okText, cancelText);
		}

		public static MessageBoxResult Warning(Window owner, string messageBoxText, string caption, string okText = null, string cancelText = null)
		{
			return Show(owner, messageBoxText, caption, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, okText, cancelText);
		}

		/// <summary>
		/// Asterisk selects the information icon and sound, with OK as the only button.
		/// </summary>
		public static MessageBoxResult Info(string messageBoxText, string caption, string okText = null)
		{
			return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk, okText);
		}

		public static MessageBoxResult Info(Window owner, string messageBoxText, string caption, string okText = null)
		{
			return Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Asterisk, okText);
		}

		/// <summary>
		/// Hand selects the error icon and the hand system sound.
		/// </summary>
		public static MessageBoxResult Error(string messageBoxText, string caption, string okText = null)
		{
			return Show(messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Hand, okText);
		}

		public static MessageBoxResult Error(Window owner, string messageBoxText, string caption, string okText = null)
		{
			return Show(owner, messageBoxText, caption, MessageBoxButton.OK, MessageBoxImage.Hand, okText);
		}

		/// <summary>
		/// Opens a single-line input box 350 units wide with OK as the default button. editedText
		/// is read from the box after the dialog closes, whichever button was pressed, so callers
		/// must check the returned result before using it.
		/// </summary>
		public static MessageBoxResult Edit(string label, string caption, string inputText, out string editedText, string okText = null, string cancelText = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			return messageBoxWindow.EditModal(label, caption, MessageBoxButton.OKCancel, MessageBoxImage.None, MessageBoxResult.OK, inputText, out editedText, MessageBoxInputType.SingleLine, buttonOK: okText, buttonCancel: cancelText);
		}

		/// <summary>
		/// Same as Edit, but the input box shows InputLinesCount lines, accepts Return and wraps
		/// text.
		/// </summary>
		public static MessageBoxResult EditMultiline(string label, string caption, string inputText, out string editedText, string okText = null, string cancelText = null)
		{
			var messageBoxWindow = new MessageBoxWindow();
			return messageBoxWindow.EditModal(label, caption, MessageBoxButton.OKCancel, MessageBoxImage.None, MessageBoxResult.OK, inputText, out editedText, MessageBoxInputType.MultiLine, buttonOK: okText, buttonCancel: cancelText);
		}

		#region Help methods
		/// <summary>
		/// Maps OK and OKCancel to OK, and YesNo and YesNoCancel to Yes. Any other value stays
		/// None, and the window later rejects it with NotSupportedException.
		/// </summary>
		private static MessageBoxResult GetDefaultResult(MessageBoxButton button)
		{
			var result = MessageBoxResult.None;

			if (button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel)
				result = MessageBoxResult.OK;
			else if (button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel)
				result = MessageBoxResult.Yes;

			return result;
		}
		#endregion
	}
}
