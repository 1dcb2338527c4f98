using CALVAVO.Language;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel.Dialogs
{
    /// <summary>
    /// Before a send: which items go with the configuration, the network settings and the
    /// passwords. An item the user may not change stays as it is. DidContinue tells whether to
    /// send when it closes.
    /// </summary>
    public class WriteConfigItemsSelectVM : DialogBase
    {
        private bool _sendNetwork;
        private bool _sendPassword;
        private StandardCommand _continueCommand;

        public WriteConfigItemsSelectVM(bool sendNetwork, bool canChangeNetwork, bool sendPassword, bool canChangePassword)
        {
            _sendNetwork = sendNetwork;
            _sendPassword = sendPassword;
            CanChangeNetwork = canChangeNetwork;
            CanChangePassword = canChangePassword;
            ShowPassword = true;
        }

        public bool CanChangeNetwork { get; private set; }

        public bool CanChangePassword { get; private set; }

        /// <summary>Whether the password item is shown at all.</summary>
        public bool ShowPassword { get; set; }

        public bool SendNetwork
        {
            get { return _sendNetwork; }
            set { Set(() => SendNetwork, ref _sendNetwork, value); }
        }

        public bool SendPassword
        {
            get { return _sendPassword; }
            set { Set(() => SendPassword, ref _sendPassword, value); }
        }

        public bool DidContinue { get; private set; }

        public StandardCommand ContinueCommand
        {
            get
            {
                if (_continueCommand == null)
                {
                    _continueCommand = new StandardCommand(() =>
                    {
                        DidContinue = true;
                        Close();
                    }) { Label = TextVM.FromTextKey(TextKey.BUTTON_CONTINUE) };
                }

                return _continueCommand;
            }
        }
    }
}
