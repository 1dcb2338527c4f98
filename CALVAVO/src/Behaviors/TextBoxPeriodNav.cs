/*
 * Turns the period key, on either the main keyboard or the numeric keypad, into a move of keyboard
 * focus to the next control. Marking the key handled in the preview stage keeps the period from
 * ever being typed into the TextBox.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    public class TextBoxPeriodNav : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }
    }
}
