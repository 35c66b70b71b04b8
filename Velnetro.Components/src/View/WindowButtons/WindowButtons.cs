/*
 * Attached properties that let a button declare itself its window's Ok, Cancel or Back button.
 * Setting Type finds the enclosing Window, waiting for Loaded if there is none yet, creates one
 * WindowButtonsState per window on first use, and lets that state attach the matching behavior
 * object to the button. The state is stored in a read-only attached property on the window and
 * read back as IWindowButtons through GetButtons.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using Velnetro.Components.Common;

namespace Velnetro.Components.View.WindowButtons
{
    public static class WindowButtons
    {
        /// <summary>
        /// The default is Unkwnown, which WindowButtonsState.Set ignores. The callback runs only
        /// when the value changes, so setting the same type again does nothing.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.RegisterAttached("Type",
            typeof (WindowButtonType),
            typeof (WindowButtons),
            new PropertyMetadata(WindowButtonType.Unkwnown, TypeChangedCallback));

        /// <summary>
        /// Registered under the name "Buttons"; writes go through this key, while GetButtons reads
        /// through key.DependencyProperty.
        /// </summary>
        public static readonly DependencyPropertyKey OkButtonProperty =
            DependencyProperty.RegisterAttachedReadOnly("Buttons",
                typeof (IWindowButtons),
                typeof (WindowButtons),
                new PropertyMetadata(null));


        public interface IWindowButtons
        {
            ButtonBase Ok { get; }
            ButtonBase Cancel { get; }
            ButtonBase Back { get; }
        }

        public static void SetType(ButtonBase element, WindowButtonType value)
        {
            element.SetValue(TypeProperty, value);
        }

        [AttachedPropertyBrowsableForChildren(IncludeDescendants = false)]
        public static WindowButtonType GetType(ButtonBase element)
        {
            return (WindowButtonType) element.GetValue(TypeProperty);
        }

        private static void SetButtons(Window window, IWindowButtons value)
        {
            window.SetValue(OkButtonProperty, value);
        }

        [AttachedPropertyBrowsableForChildren(IncludeDescendants = false)]
        public static IWindowButtons GetButtons(this Window window)
        {
            // Returns null until a typed button has registered in this window.
            return (IWindowButtons) window.GetValue(OkButtonProperty.DependencyProperty);
        }

        private static void TypeChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var type = (WindowButtonType) e.NewValue;
            var button = (ButtonBase) d;
            Window window = button.GetParent<Window>();
            if (window != null)
            {
                // All typed buttons in one window share this one state object.
                var state = (WindowButtonsState) window.GetButtons();
                if (state == null)
                {
                    state = new WindowButtonsState();
                    SetButtons(window, state);
                }
                state.Set(type, button, window);
            }
            else
            {
                // In markup the type is set before the button is in its window, so the type it
                // has then is applied once the button is loaded.
                RoutedEventHandler loaded = null;
                // The handler removes itself, so it runs once. It passes the button's current
                // type, so a change made before loading wins; if the button still has no window,
                // the callback subscribes again.
                loaded = (sender, args) =>
                {
                    button.Loaded -= loaded;
                    TypeChangedCallback(button, new DependencyPropertyChangedEventArgs(TypeProperty, type, GetType(button)));
                };
                button.Loaded += loaded;
            }
        }

        private class WindowButtonsState : IWindowButtons
        {
            private OkButtonBehavior _okBehavior;
            private CancelButtonBehavior _cancelBehavior;
            private BackButtonBehavior _backButtonBehavior;

            /// <summary>
            /// The previous behavior of the same type is disposed first, so each window holds at
            /// most one per type, and a second Ok button replaces the first.
            /// </summary>
            public void Set(WindowButtonType type, ButtonBase button, Window window)
            {
                switch (type)
                {
                    default:
                        break;
                    case WindowButtonType.Ok:
                        _okBehavior?.Dispose();
                        _okBehavior = null;
                        _okBehavior = new OkButtonBehavior(window, button);
                        break;
                    case WindowButtonType.Cancel:
                        _cancelBehavior?.Dispose();
                        _cancelBehavior = null;
                        _cancelBehavior = new CancelButtonBehavior(window, button);
                        break;
                    case WindowButtonType.Back:
                        _backButtonBehavior?.Dispose();
                        _backButtonBehavior = null;
                        _backButtonBehavior = new BackButtonBehavior(window, button);
                        break;
                }
            }

            /// <summary>
            /// Each button is read from its behavior and is null when no button of that type has
            /// registered.
            /// </summary>
            ButtonBase IWindowButtons.Ok => _okBehavior?.Button;
            ButtonBase IWindowButtons.Cancel => _cancelBehavior?.Button;
            ButtonBase IWindowButtons.Back => _backButtonBehavior?.Button;
        }
    }
}
