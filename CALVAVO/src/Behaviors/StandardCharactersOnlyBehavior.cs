/*
 * Restricts a TextBox to characters with codes 32 through 255 and checks both typed input and
 * pasted text. Typed text containing any other character is swallowed by marking the event
 * handled, and a paste is cancelled as a whole.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    public class StandardCharactersOnlyBehavior : Behavior<TextBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewTextInput += OnPreviewTextInput;
            DataObject.AddPastingHandler(AssociatedObject, OnPaste);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.PreviewTextInput -= OnPreviewTextInput;
            DataObject.RemovePastingHandler(AssociatedObject, OnPaste);
        }

        private void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if(e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                string pastedText = System.Convert.ToString(e.DataObject.GetData(DataFormats.UnicodeText));

                // One out-of-range character rejects the entire paste rather than being stripped;
                // for example, text containing a tab (9), a newline (10) or '€' (8364) is not
                // pasted at all.
                if (pastedText.ToCharArray().Any(c => c < 32 || c > 255))
                {
                    e.CancelCommand();
                    return;
                }
            }
            else
            {
                // A paste that offers no Unicode text format is cancelled outright.
                e.CancelCommand();
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.ToCharArray().Any(c => c < 32 || c > 255))
            {
                e.Handled = true;
            }
        }
    }
}
