/*
 * A templated WPF dialog that shows a message, an optional icon, an optional single- or multi-line
 * input box and a row of generated buttons, and reports which button closed it. Every public entry
 * point ends in the label-first EditModal overload. That overload validates the default result,
 * sizes the window, registers a Loaded handler that fills the template parts, builds the buttons
 * and sets focus, and then blocks in ShowDialog. A button click stores its result in
 * _messageBoxResult and closes the window; closing without a click yields Cancel. For YesNo the
 * system menu is removed, and OnClosing refuses to close until a button handler clears
 * _disableClosing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shell;
using Velnetro.Components.Win32;
using static Velnetro.Components.Win32.Shell32;
using Screen = System.Windows.Forms.Screen;
using Cursor = System.Windows.Forms.Cursor;
using Image = System.Windows.Controls.Image;

namespace Velnetro.Components.View
{
	[TemplatePart(Name = "PART_Image", Type = typeof (Image))]
	[TemplatePart(Name = "PART_Message", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_Input", Type = typeof(TextBox))]
	[TemplatePart(Name = "PART_ButtonsPanel", Type = typeof(StackPanel))]
	public class MessageBoxWindow : BaseSystemWindow
	{
		#region Dependency properties
		/// <summary>
		/// Default 470, applied as the maximum width of the message text box in the Loaded handler;
		/// it is an absolute width, not a fraction of the screen.
		/// </summary>
		public static readonly DependencyProperty MaxScreenWidthProperty =
			DependencyProperty.Register("MaxScreenWidth", typeof(double), typeof(MessageBoxWindow), new PropertyMetadata(470d));

		/// <summary>
		/// Fraction of the working-area height of the screen under the mouse pointer, default 0.75.
		/// A 1040-pixel working area gives a MaxHeight of 780. It is not applied to multi-line
		/// edits.
		/// </summary>
		public static readonly DependencyProperty MaxScreenHeightProperty =
			DependencyProperty.Register("MaxScreenHeight", typeof(double), typeof(MessageBoxWindow), new PropertyMetadata(0.75d));

		/// <summary>
		/// Visible line count of the multi-line input box, default 5; the LocationChanged handler
		/// also divides by it to get the height of one line.
		/// </summary>
		public static readonly DependencyProperty InputLinesCountProperty =
			DependencyProperty.Register("InputLinesCount", typeof(int), typeof(MessageBoxWindow), new PropertyMetadata(5));
		#endregion Dependency properties
		#region Properties
		public double MaxScreenWidth
		{
			get
			{
				return (double) GetValue(MaxScreenWidthProperty);
			}
			set
			{
				SetValue(MaxScreenWidthProperty, value);
			}
		}

		public double MaxScreenHeight
		{
			get
			{
				return (double) GetValue(MaxScreenHeightProperty);
			}
			set
			{
				SetValue(MaxScreenHeightProperty, value);
			}
		}

		public int InputLinesCount
		{
			get
			{
				return (int) GetValue(InputLinesCountProperty);
			}
			set
			{
				SetValue(InputLinesCountProperty, value);
			}
		}

		/// <summary>
		/// Bound one-way to each generated button, so changing this style later restyles buttons
		/// that already exist.
		/// </summary>
		public static readonly DependencyProperty ButtonsStyleProperty =
			DependencyProperty.Register("ButtonsStyle", typeof(Style), typeof(MessageBoxWindow), new FrameworkPropertyMetadata());
		public Style ButtonsStyle
		{
			get
			{
				return (Style)GetValue(ButtonsStyleProperty);
			}
			set
			{
				SetValue(ButtonsStyleProperty, value);
			}
		}
		#endregion Properties
		#region Code
		/// <summary>
		/// Stays null until a button is clicked; EditModal turns a null into Cancel after
		/// ShowDialog returns.
		/// </summary>
		private MessageBoxResult? _messageBoxResult;
		/// <summary>
		/// Set only for YesNo dialogs, in the Loaded handler; each button click clears it before
		/// calling Close.
		/// </summary>
		private bool _disableClosing;
		#endregion Code
		#region Constructors
		/// <summary>
		/// Makes the window look up a style keyed by its own type, which must supply the PART_
		/// elements that the Loaded handler casts and uses without null checks.
		/// </summary>
		static MessageBoxWindow()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(MessageBoxWindow), new FrameworkPropertyMetadata(typeof(MessageBoxWindow)));
		}
		#endregion Constructors

		#region Public methods
		public MessageBoxResult ShowModal(Window owner, string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			Owner = owner;
			return ShowModal(messageBoxText, caption, buttons, icon, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		/// <summary>
		/// A plain message uses the edit path with MessageBoxInputType.None, so the message travels
		/// as labelText, and the edited text is discarded.
		/// </summary>
		public MessageBoxResult ShowModal(string messageBoxText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			string editedText;
			return EditModal(messageBoxText, caption, buttons, icon, defaultResult, null, out editedText, MessageBoxInputType.None, buttonOK: buttonOK, buttonCancel: buttonCancel, buttonYes: buttonYes, buttonNo: buttonNo);
		}

		public MessageBoxResult EditModal(Window owner, string labelText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, string inputText, out string editedText, MessageBoxInputType inputType = MessageBoxInputType.SingleLine, int maxLength = int.MaxValue, int editModeWidth = 350, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			Owner = owner;
			return EditModal(labelText, caption, buttons, icon, defaultResult, inputText, out editedText, inputType, maxLength, editModeWidth, buttonOK, buttonCancel, buttonYes, buttonNo);
		}

		public MessageBoxResult EditModal(string labelText, string caption, MessageBoxButton buttons, MessageBoxImage icon, MessageBoxResult defaultResult, string inputText, out string editedText, MessageBoxInputType inputType = MessageBoxInputType.SingleLine, int maxLength = int.MaxValue, int editModeWidth = 350, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			#region Parameters
			// Runs before anything is shown, so an invalid button set or default result throws
			// without opening a window.
			ValidateButtons(buttons, defaultResult);

			Title = caption;

			if (inputType != MessageBoxInputType.None)
			{
				// Both edit modes pin the width so the input box does not resize the window as the
				// user types.
				MinWidth = editModeWidth;
				MaxWidth = editModeWidth;
			}

			// Multi-line edits get no MaxHeight here; their height is bounded by the MaxLines
			// recalculation in LocationChanged instead.
			if (inputType != MessageBoxInputType.MultiLine)
			{
				// WinForms Screen and Cursor pick the monitor that holds the mouse pointer, not
				// the owner's monitor.
				var screen = Screen.FromPoint(System.Windows.Forms.Cursor.Position);
				MaxHeight = screen.WorkingArea.Height * MaxScreenHeight;
			}

			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			#endregion Parameters
			#region Initialize UI
			// Both text boxes are captured by the closures below and stay null if Loaded never
			// runs, in which case editedText comes back null.
			TextBox txtInput = null;
			TextBox txtMessage = null;
			// Template parts exist only after the template is applied, so all UI setup waits for
			// Loaded.
			Loaded += (s, e) =>
			{
				ShowInTaskbar = false;

				// YesNo offers no cancel choice, so the title-bar close button is removed by
				// clearing WS_SYSMENU, and _disableClosing blocks other close requests. Escape
				// still works, because the No button is created with IsCancel.
				if (buttons == MessageBoxButton.YesNo)
				{
					//Hide close button
					_disableClosing = true;
					var hWnd = new WindowInteropHelper(this).Handle;
					var value = User32.GetWindowLong(hWnd, User32.GWL_STYLE);
					value = value & ~User32.WS_SYSMENU;
					User32.SetWindowLong(hWnd, User32.GWL_STYLE, value);
				}

				var image = GetTemplateChild("PART_Image") as Image;
				txtMessage = GetTemplateChild("PART_Message") as TextBox;
				txtInput = GetTemplateChild("PART_Input") as TextBox;
				var buttonsPanel = GetTemplateChild("PART_ButtonsPanel") as StackPanel;

				// Only null hides the message; an empty string leaves an empty but visible text
				// box.
				if (labelText == null)
					txtMessage.Visibility = Visibility.Collapsed;
				else
				{
					txtMessage.Text = labelText;
					txtMessage.MaxWidth = MaxScreenWidth;
				}

				txtInput.Text = inputText;

				// With no input box, extra vertical padding on the message gives the dialog some
				// height.
				if (inputType == MessageBoxInputType.None)
				{
					txtInput.Visibility = Visibility.Collapsed;
					txtMessage.Padding = new Thickness(0, 8, 0, 8);
				}
				else if (inputType == MessageBoxInputType.SingleLine)
				{
					txtInput.MinLines = 1;
					txtInput.MaxLines = 1;
				}
				else if (inputType == MessageBoxInputType.MultiLine)
				{
					// Starts at exactly InputLinesCount lines; the LocationChanged handler later
					// recalculates MaxLines once.
					txtInput.MinLines = InputLinesCount;
					txtInput.MaxLines = InputLinesCount;

					txtInput.AcceptsReturn = true;
					txtInput.TextWrapping = TextWrapping.Wrap;
					//In MultiLin edit, it wrapps the text and when it applies the scrollbar, it doesn't fit anymore
					txtInput.MaxWidth = ActualWidth;
				}

				txtInput.MaxLength = maxLength;
				txtInput.Text = inputText;

				CreateIconAndBeep(image, icon);
				CreateButtons(buttonsPanel, buttons, defaultResult, buttonOK, buttonCancel, buttonYes, buttonNo);

				// No button is marked default when defaultResult is None, so focus then falls back
				// to the first button.
				var defaultButton = buttonsPanel.Children.Cast<Button>().FirstOrDefault(b => b.IsDefault);

				if (inputType == MessageBoxInputType.None)
				{
					if (defaultButton != null)
						defaultButton.Focus();
					else
						buttonsPanel.Children.Cast<Button>().First().Focus();
				}
				else
				{
					// Selecting the whole prefilled text means the first keystroke replaces it.
					if (!string.IsNullOrEmpty(inputText))
					{
						txtInput.SelectionStart = 0;
						txtInput.SelectionLength = txtInput.Text.Length;
					}

					txtInput.Focus();
				}
			};
			#endregion Initialize UI
			#region Set MaxLines
			// Makes the LocationChanged recalculation run only the first time the window is
			// positioned.
			var loaded = false;
			if (inputType == MessageBoxInputType.MultiLine)
			{
				LocationChanged += (s, e) =>
				{
					if (loaded) return;

					//In MultiLin edit, it wrapps the text and when it applies the scrollbar, it doesn't fit anymore
					var bounds = RestoreBounds;

					// Line height is the box's current height divided by its line count. For
					// example, Top 200, Height 400, a 40-unit message and a 100-unit box with 5
					// lines give a line height of 20, and MaxLines becomes floor((200 + 200 - 40)
					// / 20) = 18.
					var lineHeight = txtInput.ActualHeight / InputLinesCount;
					txtInput.MaxLines = (int) Math.Floor((bounds.Top + (bounds.Height * 0.5) - txtMessage.ActualHeight) / lineHeight);

					loaded = true;
				};
			}
			#endregion
			// Blocks until the window closes; the text box and result fields are read only
			// afterwards.
			ShowDialog();
			editedText = txtInput == null ? null : txtInput.Text;
			return _messageBoxResult ?? MessageBoxResult.Cancel;
		}
		#endregion Public methods

		#region Overrides
		/// <summary>
		/// While _disableClosing is set, every close attempt is cancelled, including Alt+F4 and a
		/// Close call from code.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			e.Cancel = _disableClosing;
			base.OnClosing(e);
		}
		#endregion Overrides

		#region Help methods
		/// <summary>
		/// Null or whitespace captions fall back to Strings.Buttons, and custom captions are
		/// trimmed. The last button of each set gets IsCancel, so Escape activates it.
		/// </summary>
		private void CreateButtons(StackPanel buttonsPanel, MessageBoxButton buttons, MessageBoxResult defaultResult, string buttonOK = null, string buttonCancel = null, string buttonYes = null, string buttonNo = null)
		{
			//Ignores the alt key built in shortcuts (one of the underscore parameters)
			if (buttons == MessageBoxButton.OK)
			{
				// The lone OK button is both default and cancel, so Enter and Escape both return
				// OK.
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonOK) ? Strings.Buttons.OK : buttonOK.Trim(), true, true, MessageBoxResult.OK);
			}
			else if (buttons == MessageBoxButton.OKCancel)
			{
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonOK) ? Strings.Buttons.OK : buttonOK.Trim(), defaultResult == MessageBoxResult.OK, false, MessageBoxResult.OK);
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonCancel) ? Strings.Buttons.Cancel : buttonCancel.Trim(), defaultResult == MessageBoxResult.Cancel, true, MessageBoxResult.Cancel);
			}
			else if (buttons == MessageBoxButton.YesNo)
			{
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonYes) ? Strings.Buttons.Yes : buttonYes.Trim(), defaultResult == MessageBoxResult.Yes, false, MessageBoxResult.Yes);
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonNo) ? Strings.Buttons.No : buttonNo.Trim(), defaultResult == MessageBoxResult.No, true, MessageBoxResult.No);
			}
			else if (buttons == MessageBoxButton.YesNoCancel)
			{
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonYes) ? Strings.Buttons.Yes : buttonYes.Trim(), defaultResult == MessageBoxResult.Yes, false, MessageBoxResult.Yes);
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonNo) ? Strings.Buttons.No : buttonNo.Trim(), defaultResult == MessageBoxResult.No, false, MessageBoxResult.No);
				CreateButton(buttonsPanel, string.IsNullOrWhiteSpace(buttonCancel) ? Strings.Buttons.Cancel : buttonCancel.Trim(), defaultResult == MessageBoxResult.Cancel, true, MessageBoxResult.Cancel);
			}
		}

		/// <summary>
		/// None is in every list, so a dialog may have no default button.
		/// </summary>
		private void ValidateButtons(MessageBoxButton buttons, MessageBoxResult defaultResult)
		{
			if (!GetPossibleResults(buttons).Contains(defaultResult))
				throw new InvalidEnumArgumentException(Strings.Common.InvalidButtonsDefaultResult);
		}

		/// <summary>
		/// Any button value other than the four handled sets throws NotSupportedException.
		/// </summary>
		private MessageBoxResult[] GetPossibleResults(MessageBoxButton buttons)
		{
			if (buttons == MessageBoxButton.OK)
			{
				return new MessageBoxResult[]
				{
					MessageBoxResult.OK,
					MessageBoxResult.None
				};
			}
			else if (buttons == MessageBoxButton.OKCancel)
			{
				return new MessageBoxResult[]
				{
					MessageBoxResult.OK,
					MessageBoxResult.Cancel,
					MessageBoxResult.None
				};
			}
			else if (buttons == MessageBoxButton.YesNo)
			{
				return new MessageBoxResult[]
				{
					MessageBoxResult.Yes,
					MessageBoxResult.No,
					MessageBoxResult.None
				};
			}
			else if (buttons == MessageBoxButton.YesNoCancel)
			{
				return new MessageBoxResult[]
				{
					MessageBoxResult.Yes,
					MessageBoxResult.No,
					MessageBoxResult.Cancel,
					MessageBoxResult.None
				};
			}
			else
				throw new NotSupportedException(Strings.Common.UnsupportedButtons);
		}

		/// <summary>
		/// Replacing &amp; with _ lets captions use the WinForms access-key marker; for example,
		/// "&amp;Save" shows S as the Alt shortcut in AccessText.
		/// </summary>
		private void CreateButton(StackPanel buttonsPanel, string text, bool isDefault, bool isCancel, MessageBoxResult result)
		{
			var button = new Button
			{
				Content = new Border
				{
					Padding = new Thickness(8, 0, 8, 0),
					Child = new AccessText
					{
						Text = text.Replace("&", "_"),
						TextTrimming = TextTrimming.CharacterEllipsis
					}
				},
				IsDefault = isDefault,
				IsCancel = isCancel
			};

			// Binding the style instead of assigning it keeps generated buttons in step with later
			// changes to ButtonsStyle.
			button.SetBinding(StyleProperty, new Binding
			{
				Path = new PropertyPath(ButtonsStyleProperty),
				Source = this,
				Mode = BindingMode.OneWay
			});

			// Clears _disableClosing before Close so that OnClosing lets a YesNo dialog close.
			button.Click += (s, e) =>
			{
				_messageBoxResult = result;
				_disableClosing = false;
				Close();
			};

			//When losing focus, button doesn't keep IsDefault visually, so here it's handled
			button.GotKeyboardFocus += (s, e) =>
			{
				// Only the focused button stays default, so Enter activates whichever button has
				// keyboard focus.
				foreach (Button b in buttonsPanel.Children)
					b.IsDefault = false;

				button.IsDefault = true;
			};

			if (isDefault)
			{
				//It causes an exception when loading if we do not wait for the load of the window
				Loaded += (s, e) =>
				{
					Keyboard.Focus(button);
					button.Focus();
				};
			}

			buttonsPanel.Children.Add(button);
		}

		/// <summary>
		/// A null bitmap from Utils.GetMessageBoxIcon, for example for None, collapses the image
		/// and plays no sound.
		/// </summary>
		private void CreateIconAndBeep(Image image, MessageBoxImage icon)
		{
			var bitmap = Utils.GetMessageBoxIcon(icon);

			if (bitmap != null)
			{
				image.Source = bitmap;

				Beep(icon);
			}
			else
				image.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Several MessageBoxImage names share a value (Hand, Stop and Error; Exclamation and
		/// Warning; Asterisk and Information), so each group plays one sound, and None plays
		/// nothing.
		/// </summary>
		private static void Beep(MessageBoxImage icon)
		{
			if (icon == MessageBoxImage.Stop || icon == MessageBoxImage.Hand || icon == MessageBoxImage.Error)
				System.Media.SystemSounds.Hand.Play();
			else if (icon == MessageBoxImage.Warning || icon == MessageBoxImage.Exclamation)
				System.Media.SystemSounds.Exclamation.Play();
			else if (icon == MessageBoxImage.Information || icon == MessageBoxImage.Asterisk)
				System.Media.SystemSounds.Asterisk.Play();
			else if (icon == MessageBoxImage.Question)
				System.Media.SystemSounds.Question.Play();
		}
		#endregion Help methods
	}
}
