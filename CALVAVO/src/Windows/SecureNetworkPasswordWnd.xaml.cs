using System.Windows;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    /// <summary>
    /// Warns that the network password is not secured before the configuration is written:
    /// continue anyway, set the password first (FIX), or cancel.
    /// </summary>
    public partial class SecureNetworkPasswordWnd : Window
    {
        /// <summary>
        /// Closing the dialog without a button click counts as CANCEL.
        /// </summary>
        public SecureNetworkPasswordWnd()
        {
            InitializeComponent();
            ReturnResult = ContinueFixCancelResult.CANCEL;
        }

        public ContinueFixCancelResult ReturnResult { get; set; }

        private void ButtonContinue_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = ContinueFixCancelResult.CONTINUE;
            Close();
        }

        private void ButtonFix_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = ContinueFixCancelResult.FIX;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = ContinueFixCancelResult.CANCEL;
            Close();
        }
    }
}
