using System.Windows;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    /// <summary>
    /// A question window whose buttons answer SAVE, DONT_SAVE or CANCEL in ReturnResult.
    /// Closing the dialog without a button click counts as CANCEL.
    /// </summary>
    public abstract class SaveCancelWindow : Window
    {
        protected SaveCancelWindow()
        {
            ReturnResult = SaveCancelResult.CANCEL;
        }

        public SaveCancelResult ReturnResult { get; set; }

        protected void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.SAVE;
            Close();
        }

        protected void ButtonDontSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.DONT_SAVE;
            Close();
        }

        protected void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.CANCEL;
            Close();
        }
    }
}
