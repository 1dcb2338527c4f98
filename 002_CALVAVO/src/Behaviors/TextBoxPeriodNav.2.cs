using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Both the main-keyboard period and the numpad decimal key move focus to the next control. The
    /// key is handled, so a period is never typed into the box.
    /// </summary>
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

        void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.OemPeriod || e.Key == Key.Decimal)
            {
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                e.Handled = true;
            }
        }

    }
}
