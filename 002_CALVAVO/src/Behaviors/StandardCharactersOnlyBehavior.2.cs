using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Accepts only characters 0x20 to 0xFF inclusive. Tab, line breaks and anything above 0xFF are
    /// rejected.
    /// </summary>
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
            if (e.DataObject.GetDataPresent(DataFormats.UnicodeText))
            {
                var text = Convert.ToString(e.DataObject.GetData(DataFormats.UnicodeText));
                // One disallowed character cancels the whole paste rather than filtering it.
                if (text.ToCharArray().Any(c => c < 0x20 || c > 0xFF))
                {
                    e.CancelCommand();
                }
            }
            else
            {
                // A paste with no Unicode text is always cancelled.
                e.CancelCommand();
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (e.Text.ToCharArray().Any(c => c < 0x20 || c > 0xFF))
            {
                e.Handled = true;
            }
        }
    }
}
