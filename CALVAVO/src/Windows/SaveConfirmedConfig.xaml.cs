/*
 * Records which button the user clicked in ReturnResult and closes the window, so whoever opened
 * it reads ReturnResult once it has closed.
 */
using System.Windows;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    public partial class SaveConfirmedConfig : Window
    {
        /// <summary>
        /// Closing the dialog without a button click counts as DontSave.
        /// </summary>
        public SaveConfirmedConfig()
        {
            InitializeComponent();
            ReturnResult = SaveCancelResult.DONT_SAVE;
        }

        public SaveCancelResult ReturnResult { get; set; }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.SAVE;
            // ReturnResult is set before Close, so the choice is already stored when the window
            // closes.
            Close();
        }

        private void ButtonDontSave_Click(object sender, RoutedEventArgs e)
        {
            // Set explicitly because the public setter may have changed the default.
            ReturnResult = SaveCancelResult.DONT_SAVE;
            Close();
        }
    }
}
