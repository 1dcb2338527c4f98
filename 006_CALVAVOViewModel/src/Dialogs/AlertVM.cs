using System.Windows.Input;
using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// A message with an OK button.
    /// </summary>
    public class AlertVM : DialogBase
    {
        private TextVM _headerText;
        private bool _showWarningIcon;
        private StandardCommand _okCommand;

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

        /// <summary>
        /// Closes the alert.
        /// </summary>
        public StandardCommand OkCommand
        {
            get
            {
                if (_okCommand == null)
                {
                    _okCommand = new StandardCommand(Close) { Label = TextVM.FromTextKey(TextKey.OkayButton) };
                }

                return _okCommand;
            }
        }

        public override ICommand CancelCloseCommand
        {
            get { return OkCommand; }
        }
    }
}
