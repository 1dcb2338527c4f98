using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// A message with an OK button.
    /// </summary>
    public class AlertVM : OkDialogBase
    {
        private TextVM _headerText;
        private bool _showWarningIcon;

        public AlertVM(TextVM messageText)
        {
            MessageText = messageText;
        }

        public TextVM MessageText { get; private set; }

        /// <summary>
        /// The title over the message; null for none.
        /// </summary>
        public TextVM HeaderText
        {
            get { return _headerText; }
            set { Set(() => HeaderText, ref _headerText, value); }
        }

        public bool ShowWarningIcon
        {
            get { return _showWarningIcon; }
            set { Set(() => ShowWarningIcon, ref _showWarningIcon, value); }
        }
    }
}
