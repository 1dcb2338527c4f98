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
            ReturnResult = SaveCancelResult.DontSave;
        }

        public SaveCancelResult ReturnResult { get; set; }

        private void ButtonSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.Save;
            Close();
        }

        private void ButtonDontSave_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.DontSave;
            Close();
        }
    }
}
