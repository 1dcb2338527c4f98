using System.Windows;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    /// <summary>
    /// Warns that the controller cannot take CVE/LVE, which are turned off in the configuration
    /// to be sent. Continue answers SAVE (the change is accepted and the send goes on); Cancel
    /// answers CANCEL, the only answer the caller tests.
    /// </summary>
    public partial class ChangeCveLve : Window
    {
        /// <summary>
        /// Closing the dialog without a button click counts as CANCEL.
        /// </summary>
        public ChangeCveLve()
        {
            InitializeComponent();
            ReturnResult = SaveCancelResult.CANCEL;
        }

        public SaveCancelResult ReturnResult { get; set; }

        private void ButtonContinue_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.SAVE;
            Close();
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            ReturnResult = SaveCancelResult.CANCEL;
            Close();
        }
    }
}
