using System.Windows;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    /// <summary>
    /// Asks whether to save the changes before they are lost: Save, Don't save or Cancel.
    /// </summary>
    public partial class SaveCancel : Window
    {
        /// <summary>
        /// Closing the dialog without a button click counts as CANCEL.
        /// </summary>
        public SaveCancel()
        {
            InitializeComponent();
            ReturnResult = SaveCancelResult.CANCEL;
        }

        public SaveCancelResult ReturnResult { get; set; }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.SAVE;
            Close();
        }

        private void ButtonDontSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.DONT_SAVE;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.CANCEL;
            Close();
        }
    }
}
