/*
 * Selects all of a TextBox's text when it gains keyboard focus or is double-clicked. The first
 * mouse click into an unfocused box only focuses it. Without the mouse-down step, that click would
 * go on to place the caret and clear the selection that the focus handler had just made.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;

namespace CALVAVO.Behaviors
{
    public class SelectAllTextOnFocusBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.GotKeyboardFocus           += AssociatedObject_GotKeyboardFocus;
            AssociatedObject.MouseDoubleClick           += AssociatedObject_MouseDoubleClick;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
            AssociatedObject.GotKeyboardFocus -= AssociatedObject_GotKeyboardFocus;
            AssociatedObject.MouseDoubleClick -= AssociatedObject_MouseDoubleClick;
        }

        private void AssociatedObject_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        void AssociatedObject_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            AssociatedObject.SelectAll();
        }

        void AssociatedObject_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click may originate in an inner part of the TextBox template, so the loop climbs
            // the visual tree until it reaches a TextBox or runs out of parents. A source that is
            // not a UIElement starts the walk at null, and the click is then left alone.
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                // Once the box has focus, clicks pass through normally so the caret can be placed,
                // and a double-click selects everything again through MouseDoubleClick.
                if (!textBox.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focussed, give it the focus and
                    // stop further processing of this click event.
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }
    }
}
